/*
 * String constants for the Office add-in settings. Some are single-word identifiers, such as
 * OfficeAddIns, Outlook and Links, and others are sentence-like labels, such as Convert Internet
 * links. Because every member is const, the compiler copies each value into the assemblies that
 * use it. Changing a value therefore only takes effect in those assemblies after they are rebuilt.
 */
using System;

namespace Ops
{
    public class OfficeAddInConstants
    {
        /// <summary>
        /// Renaming any value changes the exact string that every user of the constant reads or
        /// writes, so data stored under the old string would no longer match.
        /// </summary>
        public const string OFFICEADDIN = "OfficeAddIns";
        public const string OUTLOOK = "Outlook";
        public const string LINKS = "Links";
        public const string STYLES = "Styles";
        public const string STYLES_DEFINITION = "StylesDef";
        public const string DOCUMENT = "Document";
        /// <summary>
        /// From here on, the values contain spaces and capital letters as written, and any
        /// comparison against them must use the same text.
        /// </summary>
        public const string CONVERT_LINKS = "Generate PDF Links";
        public const string CHANGE_EXT = "Change file extension to PDF";
        public const string CROSS_DOC_LINKS = "Convert cross-document links";
        public const string CROSS_REF_LINKS = "Convert cross-reference links";
        public const string WEB_LINKS = "Convert Internet links";
        public const string OPEN_IN_NEW_TAB = "Open file in new tab";
        public const string USE_RELATIVE_PATHS = "Use relative paths";
        public const string BOOKMARKS = "Bookmarks";
        public const string CONVERT_BOOKMARKS = "Convert bookmarks";
        public const string CONVERT_STYLES = "Convert styles";
        public const string ADVANCED = "Advanced";
        public const string ADD_DOC_INFO = "Add document information";
        public const string ADD_EMAIL_HEADER = "Add email header";
        public const string SHOW_PRINTERS_BUTTON = "Show Printer Buttons";
        public const string SELECTED_PRINTER = "Use novaPDF printer";
        public const string BUTTONS = "Buttons";
        public const string ADDIN_VERSION = "nvad01";
        public const string PRINTERS_REGISTRY = "Printers";
        public const string FILE_NAME = "OfficeAddinFile";
        public const string ATTACHMENTS_FILE_NAME = "OutlookAttachmentsFile";
        public const string EMBED_ATTACHMENTS = "Embed attachments";
    }
}
