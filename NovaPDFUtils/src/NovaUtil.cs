namespace NovaPDFUtils
{
    /// <summary>
    /// Types the suite's parts share (the profile manager's own NovaUtil adds the service calls).
    /// No WPF type is used here, so the nested types also load where WPF does not run.
    /// </summary>
    public class NovaUtil
    {
        public enum EditionType
        {
            LITE,
            STANDARD,
            PROFESSIONAL
        }

        /// <summary>
        /// Where a file lives. LOCAL, IsServer and REMOTE are other spellings of Local, Server and
        /// Server (a remote profile service keeps its files on the server); the XML holds the first names.
        /// </summary>
        public enum LocationType
        {
            Local,
            Network,
            Server,
            LOCAL = Local,
            IsServer = Server,
            REMOTE = Server
        }

        /// <summary>Style of a text watermark's font, as the older profiles store it (0..3).</summary>
        public enum FontType
        {
            Regular,
            Bold,
            Italic,
            BoldItalic
        }

        /// <summary>A page size of the printer (Width and Height in thousandths of a millimetre).</summary>
        public class PageSize
        {
            /// <summary>The highest ID of the predefined sizes; a custom size takes the next one.</summary>
            public static int MaxSizeID;

            /// <summary>The resolution saved for the printer, -1 when none is.</summary>
            public static int SavedResolution = -1;

            public int ID { get; set; }
            public string Name { get; set; }
            public string Description { get; set; }
            public double Width { get; set; }
            public double Height { get; set; }

            public override string ToString()
            {
                return Name;
            }
        }

        /// <summary>
        /// Macros a file name or a text may hold; the same strings as the profile service plug-in's
        /// own MacroTemplates (NovaPlugin, which may not reference this assembly).
        /// </summary>
        public static class MacroTemplates
        {
            public static string DocumentName = "[N]";
        }
    }
}
