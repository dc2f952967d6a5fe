/*
 * Describes a digital signature preset: whether the signing certificate comes from a file or from
 * the system store, and how the signature appears. SignaturesPreset owns one FileCertificateData
 * and one SystemCertificateData and creates new ones in Default. SignaturesComponent binds only
 * the file certificate's path and password. It reaches them through the current preset's
 * FileCertificateData object rather than through keys on the preset itself.
 */
using System;
using NovaPDFUtils;
using WAFramework;

namespace NovaPDFComponent.SignaturesComponentNamespace
{
    /// <summary>Where the signing certificate comes from. FromFile and FromSystem are the older profiles' names.</summary>
    public enum CertificateType
    {
        File,
        System,
        /// <summary>
        /// The aliases share the numbers 0 and 1 with File and System, so both names parse to the
        /// same value.
        /// </summary>
        FromFile = File,
        FromSystem = System
    }

    /// <summary>A certificate file (.pfx), possibly on a share; the passwords are kept encrypted.</summary>
    public class FileCertificateData
    {
        /// <summary>
        /// Every string starts non-null: the names as empty strings and the passwords as
        /// StoredPassword.Write of an empty string.
        /// </summary>
        public FileCertificateData()
        {
            CertificateFile = FolderUserName = string.Empty;
            CertificatePassword = FolderPassword = StoredPassword.Write(string.Empty);
        }

        public string CertificateFile { get; set; }
        public string CertificatePassword { get; set; }
        public string FolderUserName { get; set; }
        public string FolderPassword { get; set; }
    }

    /// <summary>A certificate of the system store, found again by these values.</summary>
    public class SystemCertificateData
    {
        public SystemCertificateData()
        {
            // ExpirationDate is not set here and stays at default(DateTime).
            Subject = SubjectName = IssuedTo = IssuedBy = FriendlyName = string.Empty;
        }

        public string Subject { get; set; }
        public string SubjectName { get; set; }
        public string IssuedTo { get; set; }
        public string IssuedBy { get; set; }
        public string FriendlyName { get; set; }
        public DateTime ExpirationDate { get; set; }
    }

    /// <summary>A digital signature and how it is shown; its place is the "layout" reference.</summary>
    public class SignaturesPreset : Preset
    {
        public SignaturesPreset()
        {
        }

        public SignaturesPreset(SignaturesPreset other)
            : base(other)
        {
        }

        public CertificateType CertificateType { get; set; }
        public FileCertificateData FileCertificateData { get; set; }
        public SystemCertificateData SystemCertificateData { get; set; }
        public string Reason { get; set; }
        public string Location { get; set; }
        public string ContactInfo { get; set; }
        public bool ShowCertificateName { get; set; }
        public bool ShowCertificateDetails { get; set; }
        public bool ShowCertificateLabels { get; set; }
        public bool ShowSigningDate { get; set; }
        public bool ShowSigningLocation { get; set; }
        public bool ShowSigningReason { get; set; }
        public bool ShowContactInfo { get; set; }
        public bool ShowGraphicalName { get; set; }
        public bool ShowGraphicalImage { get; set; }
        public string ImageFileName { get; set; }
        public NovaUtil.LocationType ImageLocation { get; set; }
        public string ImageUserName { get; set; }
        public string ImagePassword { get; set; }
        public bool KeepAspectRatio { get; set; }
        public int ImageOpacity { get; set; }
        public string NameColor { get; set; }
        public int NameOpacity { get; set; }
        public bool UseCustomFontSize { get; set; }
        public double CustomFontSize { get; set; }
        public bool View { get; set; }
        public bool Print { get; set; }
        public bool Export { get; set; }

        public override void Default()
        {
            base.Default();
            CertificateType = CertificateType.File;
            // New objects replace any held before, so a defaulted preset shares no certificate
            // data with another preset.
            FileCertificateData = new FileCertificateData();
            SystemCertificateData = new SystemCertificateData();
            Reason = Location = ContactInfo = ImageFileName = ImageUserName = string.Empty;
            // Only ImagePassword is encrypted here; the certificate passwords get their start
            // values from FileCertificateData's constructor.
            ImagePassword = StoredPassword.Write(string.Empty);
            ShowCertificateName = ShowSigningDate = true;
            ShowCertificateDetails = ShowCertificateLabels = ShowSigningLocation = ShowSigningReason = ShowContactInfo = false;
            ShowGraphicalName = ShowGraphicalImage = false;
            ImageLocation = NovaUtil.LocationType.Local;
            KeepAspectRatio = true;
            // Both opacities start at 100. The font size of 10 stays stored while
            // UseCustomFontSize is false.
            ImageOpacity = NameOpacity = 100;
            NameColor = "#FF000000";
            UseCustomFontSize = false;
            CustomFontSize = 10;
            View = Print = Export = true;
        }
    }

    /// <summary>The certificate file and its password, which a signature needs before it can be saved.</summary>
    public class SignaturesComponent : Component
    {
        /// <summary>
        /// Null when there is no preset or when it is not a SignaturesPreset. Both View properties
        /// below read through this property, so they follow a change of preset.
        /// </summary>
        private FileCertificateData File { get { SignaturesPreset preset = CurrentPreset as SignaturesPreset; return preset == null ? null : preset.FileCertificateData; } }

        /// <summary>
        /// Reads as empty text when there is no certificate data. Writes pass the
        /// FileCertificateData to SetView as the target, together with the property name
        /// "CertificateFile".
        /// </summary>
        public string CertificateFileView { get { return File == null ? string.Empty : File.CertificateFile; } set { SetView(File, "CertificateFile", value); } }
        /// <summary>
        /// The same nested object is handed to StoredPassword for the "CertificatePassword" key; it
        /// is null when no SignaturesPreset is current.
        /// </summary>
        public string CertificatePasswordView { get { return StoredPassword.Get(File, "CertificatePassword"); } set { StoredPassword.Set(this, File, "CertificatePassword", value, "CertificatePasswordView"); } }
    }

    public class CertificateFileAtom : PropertyAtom { public CertificateFileAtom() : base("CertificateFileView", AtomControlKind.TextBox) { } }
    public class CertificatePasswordAtom : PropertyAtom { public CertificatePasswordAtom() : base("CertificatePasswordView", AtomControlKind.Password) { } }
}
