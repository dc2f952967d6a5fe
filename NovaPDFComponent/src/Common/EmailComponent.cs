/*
 * Gathers the view properties that the MAPI, SMTP and recipients e-mail components share, so each
 * subclass adds only its own views. Each getter calls GetView<T> and each setter calls SetView
 * with the preset's property name as a string literal. Renaming a property of an e-mail preset
 * therefore means changing the literal here too, because the compiler does not connect the two.
 * The atoms bind to these view names, such as "FromAddressView".
 */
using WAFramework;

namespace NovaPDFComponent
{
    /// <summary>
    /// The views the e-mail components share (addresses, message, attachments); each view reads and
    /// writes the property of the same name (without "View") of the current preset.
    /// </summary>
    public class EmailComponent : Component
    {
        public string FromAddressView { get { return GetView<string>("FromAddress"); } set { SetView("FromAddress", value); } }
        public string ToAddressView { get { return GetView<string>("ToAddress"); } set { SetView("ToAddress", value); } }
        public string CCAddressView { get { return GetView<string>("CCAddress"); } set { SetView("CCAddress", value); } }
        public string BCCAddressView { get { return GetView<string>("BCCAddress"); } set { SetView("BCCAddress", value); } }
        public string SubjectView { get { return GetView<string>("Subject"); } set { SetView("Subject", value); } }
        public string BodyView { get { return GetView<string>("Body"); } set { SetView("Body", value); } }
        /// <summary>
        /// The bool views back check boxes (AttachPDFAtom and the first fields of
        /// AttachOtherFilesAtom and CompressAtom). The type argument of GetView matches the bool
        /// properties that both shown e-mail presets declare.
        /// </summary>
        public bool AttachPDFView { get { return GetView<bool>("AttachPDF"); } set { SetView("AttachPDF", value); } }
        public bool AttachOtherFilesView { get { return GetView<bool>("AttachOtherFiles"); } set { SetView("AttachOtherFiles", value); } }
        public string OtherFilesView { get { return GetView<string>("OtherFiles"); } set { SetView("OtherFiles", value); } }
        public bool CompressView { get { return GetView<bool>("Compress"); } set { SetView("Compress", value); } }
        public bool ChangeExtensionView { get { return GetView<bool>("ChangeExtension"); } set { SetView("ChangeExtension", value); } }
        public string ExtensionTextView { get { return GetView<string>("ExtensionText"); } set { SetView("ExtensionText", value); } }
        public bool LookupAddressView { get { return GetView<bool>("LookupAddress"); } set { SetView("LookupAddress", value); } }
    }
}
