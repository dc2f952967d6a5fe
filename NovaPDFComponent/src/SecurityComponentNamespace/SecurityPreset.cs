/*
 * Defines the four encryption levels and the security preset whose Default stores empty passwords
 * and allows every permission.
 */
using WAFramework;

namespace NovaPDFComponent.SecurityComponentNamespace
{
    /// <summary>The encryption of a protected PDF: RC4 with 40 or 128 bit keys, or AES with 128 or 256 bit keys.</summary>
    public enum EncryptionLevel
    {
        /// <summary>
        /// The members are numbered 0 to 3 in declaration order, and
        /// SecurityComponent.EncryptionLevels lists them in the same order.
        /// </summary>
        ApsBit40,
        ApsBit128,
        AesBit128,
        AesBit256
    }

    /// <summary>Passwords (kept encrypted) and permissions of a protected PDF.</summary>
    public class SecurityPreset : Preset
    {
        public SecurityPreset()
        {
        }

        public SecurityPreset(SecurityPreset other)
            : base(other)
        {
        }

        public string UserPassword { get; set; }
        public string OwnerPassword { get; set; }
        public bool DisablePasswords { get; set; }
        public EncryptionLevel SelectedEncryptionLevel { get; set; }
        public bool EncryptXMPMetadata { get; set; }
        public bool PrintDocument { get; set; }
        public bool PrintHighResolution { get; set; }
        public bool ModifyDocument { get; set; }
        public bool AssembleDocument { get; set; }
        public bool ExtractText { get; set; }
        public bool AdvancedExtract { get; set; }
        public bool ModifyAnnotations { get; set; }
        public bool AdvancedFill { get; set; }

        /// <summary>
        /// Calls base.Default first. Both passwords become StoredPassword.Write of an empty string,
        /// and all eight permission flags are set to true along with EncryptXMPMetadata.
        /// </summary>
        public override void Default()
        {
            base.Default();
            UserPassword = OwnerPassword = StoredPassword.Write(string.Empty);
            DisablePasswords = false;
            // ApsBit128 is offered only when Has40And128BitFeature is set.
            // SelectedEncryptionLevelView still returns it otherwise, because its getter does not
            // filter.
            SelectedEncryptionLevel = EncryptionLevel.ApsBit128;
            EncryptXMPMetadata = true;
            PrintDocument = PrintHighResolution = ModifyDocument = AssembleDocument = true;
            ExtractText = AdvancedExtract = ModifyAnnotations = AdvancedFill = true;
        }
    }
}
