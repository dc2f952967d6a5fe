// The e-mail template of the earlier e-mail settings (EmailsPreset, kept by profiles of the previous
// version): the message, its attachments and whether the PDF is deleted after sending.
using WAFramework;

namespace NovaPDFComponent.EmailsComponentNamespace
{
    /// <summary>
    /// Holds only the values. The copy constructor has an empty body, so any property added here is
    /// copied only if Preset's copy constructor copies it.
    /// </summary>
    public class EmailsPreset : Preset
    {
        public EmailsPreset()
        {
        }

        public EmailsPreset(EmailsPreset other)
            : base(other)
        {
        }

        public string Subject { get; set; }
        public string Body { get; set; }
        public bool AttachPDF { get; set; }
        public bool AttachOtherFiles { get; set; }
        public string OtherFiles { get; set; }
        public bool Compress { get; set; }
        public bool ChangeExtension { get; set; }
        public string ExtensionText { get; set; }
        public bool DeletePDF { get; set; }
        public bool LookupAddress { get; set; }

        public override void Default()
        {
            base.Default();
            // The four strings start empty rather than null. AttachPDF is the only flag that
            // starts on.
            Subject = Body = OtherFiles = ExtensionText = string.Empty;
            AttachPDF = true;
            AttachOtherFiles = Compress = ChangeExtension = DeletePDF = LookupAddress = false;
        }
    }

    /// <summary>
    /// Adds only the DeletePDF view to what EmailComponent provides. The key "DeletePDF" is the
    /// EmailsPreset property name, so the two must be renamed together.
    /// </summary>
    public class EmailsComponent : EmailComponent
    {
        public bool DeletePDFView { get { return GetView<bool>("DeletePDF"); } set { SetView("DeletePDF", value); } }
    }

    public class EmailSelectionAtom : SelectionAtom { }

    /// <summary>
    /// Names DeletePDFView as a string, so renaming that property means changing this string as
    /// well.
    /// </summary>
    public class DeletePDFAtom : PropertyAtom { public DeletePDFAtom() : base("DeletePDFView", AtomControlKind.CheckBox) { } }
    /// <summary>
    /// These atoms reuse the MAPI e-mail atoms unchanged and give them names in this namespace.
    /// </summary>
    public class SubjectAtom : EmailMapiComponentNamespace.SubjectAtom { }
    public class BodyAtom : EmailMapiComponentNamespace.BodyAtom { }
    public class AttachPDFAtom : EmailMapiComponentNamespace.AttachPDFAtom { }
    public class AttachOtherFilesAtom : EmailMapiComponentNamespace.AttachOtherFilesAtom { }
    public class CompressAtom : EmailMapiComponentNamespace.CompressAtom { }
    public class LookupAddressAtom : EmailMapiComponentNamespace.LookupAddressAtom { }
}
