using WAFramework;

namespace NovaPDFComponent.NovaProfileComponentNamespace
{
    /// <summary>The PDF version of a profile, by its place in the list (older profiles store the version number - 3).</summary>
    public enum PDFVersionListIndex
    {
        Pdf13,
        Pdf14,
        Pdf15,
        Pdf16,
        Pdf17
    }

    public enum PDFAVersion
    {
        PDFA1B
    }

    /// <summary>
    /// A profile: the root of a preset tree. Its sub-presets are its references ("save option",
    /// "security", "font", ...); the Enable* values switch the optional ones on, the Show*Dlg values
    /// ask for their settings when printing.
    /// </summary>
    public class NovaProfilePreset : Preset
    {
        public NovaProfilePreset()
        {
        }

        public NovaProfilePreset(NovaProfilePreset other)
            : base(other)
        {
        }

        public PDFVersionListIndex PDFVersion { get; set; }
        public bool PDFARGB { get; set; }
        public PDFAVersion PDFAVersion { get; set; }
        public bool EnableMerge { get; set; }
        public bool ShowMergeDlg { get; set; }
        public bool EnableSecurity { get; set; }
        public bool ShowSecurityDlg { get; set; }
        public bool EnableDocumentInfo { get; set; }
        public bool ShowDocumentInfoDlg { get; set; }
        public bool AddCustomProperties { get; set; }
        public bool AddXMPMetadata { get; set; }
        public bool EnableViewerOptions { get; set; }
        public bool EnableBookmarks { get; set; }
        public bool EnableContentCompression { get; set; }
        public bool EnableImageConversion { get; set; }
        public bool EnableImageDownsampling { get; set; }
        public bool EnableLinksDetection { get; set; }
        public bool EnableSendEmails { get; set; }

        public override void Default()
        {
            base.Default();
            PDFVersion = PDFVersionListIndex.Pdf14;
            PDFARGB = false;
            PDFAVersion = PDFAVersion.PDFA1B;
            EnableMerge = ShowMergeDlg = EnableSecurity = ShowSecurityDlg = false;
            EnableDocumentInfo = true;
            ShowDocumentInfoDlg = AddCustomProperties = AddXMPMetadata = EnableViewerOptions = false;
            EnableBookmarks = EnableImageConversion = EnableImageDownsampling = EnableLinksDetection = EnableSendEmails = false;
            EnableContentCompression = true;
        }
    }
}
