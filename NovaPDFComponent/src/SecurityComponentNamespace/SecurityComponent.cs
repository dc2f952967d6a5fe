/*
 * Binds the PDF security settings of the current preset to the profile pages. The passwords go
 * through StoredPassword, and the other values go through GetView/SetView keyed by SecurityPreset
 * property names. The licence flags decide what EncryptionLevels returns. That list limits what
 * SelectedEncryptionLevelView accepts. Through EncryptionLevelAtom's DataContextChanged handler,
 * it also fills the level combo box at the moment the atom receives this component, so the flags
 * must already be set by then.
 */
using System.Collections.Generic;
using WAFramework;

namespace NovaPDFComponent.SecurityComponentNamespace
{
    /// <summary>
    /// The security settings. The licence flags (set before InitView) decide which encryption levels
    /// can be chosen: Has40And128BitFeature the RC4 ones, HasAESFeature the AES ones.
    /// </summary>
    public class SecurityComponent : Component
    {
        /// <summary>
        /// These are plain auto properties with no change notification. Changing them later does
        /// not refill an atom that already has its choices.
        /// </summary>
        public bool HasAESFeature { get; set; }
        public bool Has40And128BitFeature { get; set; }

        /// <summary>The encryption levels the licence allows.</summary>
        public IList<EncryptionLevel> EncryptionLevels
        {
            get
            {
                // A new list is built on each read, with the RC4 levels before the AES ones. With
                // neither flag set it is empty; with only HasAESFeature set it holds AesBit128 and
                // AesBit256.
                List<EncryptionLevel> levels = new List<EncryptionLevel>();
                if (Has40And128BitFeature)
                {
                    levels.Add(EncryptionLevel.ApsBit40);
                    levels.Add(EncryptionLevel.ApsBit128);
                }
                if (HasAESFeature)
                {
                    levels.Add(EncryptionLevel.AesBit128);
                    levels.Add(EncryptionLevel.AesBit256);
                }
                return levels;
            }
        }

        /// <summary>
        /// Each password is read and written through StoredPassword under its SecurityPreset key,
        /// with this property's own name passed last.
        /// </summary>
        public string UserPasswordView { get { return StoredPassword.Get(CurrentPreset, "UserPassword"); } set { StoredPassword.Set(this, CurrentPreset, "UserPassword", value, "UserPasswordView"); } }
        public string OwnerPasswordView { get { return StoredPassword.Get(CurrentPreset, "OwnerPassword"); } set { StoredPassword.Set(this, CurrentPreset, "OwnerPassword", value, "OwnerPasswordView"); } }
        public bool DisablePasswordsView { get { return GetView<bool>("DisablePasswords"); } set { SetView("DisablePasswords", value); } }

        /// <summary>The chosen level; a level the licence does not allow is not taken.</summary>
        public EncryptionLevel SelectedEncryptionLevelView
        {
            get { return GetView<EncryptionLevel>("SelectedEncryptionLevel"); }
            set
            {
                // A level outside the allowed list is dropped without notice. With only
                // HasAESFeature set, assigning ApsBit40 leaves the stored level unchanged. The
                // getter returns the stored value without this check.
                if (EncryptionLevels.Contains(value))
                {
                    SetView("SelectedEncryptionLevel", value);
                }
            }
        }

        public bool EncryptXMPMetadataView { get { return GetView<bool>("EncryptXMPMetadata"); } set { SetView("EncryptXMPMetadata", value); } }
        public bool PrintDocumentView { get { return GetView<bool>("PrintDocument"); } set { SetView("PrintDocument", value); } }
        public bool PrintHighResolutionView { get { return GetView<bool>("PrintHighResolution"); } set { SetView("PrintHighResolution", value); } }
        public bool ModifyDocumentView { get { return GetView<bool>("ModifyDocument"); } set { SetView("ModifyDocument", value); } }
        public bool AssembleDocumentView { get { return GetView<bool>("AssembleDocument"); } set { SetView("AssembleDocument", value); } }
        public bool ExtractTextView { get { return GetView<bool>("ExtractText"); } set { SetView("ExtractText", value); } }
        public bool AdvancedExtractView { get { return GetView<bool>("AdvancedExtract"); } set { SetView("AdvancedExtract", value); } }
        public bool ModifyAnnotationsView { get { return GetView<bool>("ModifyAnnotations"); } set { SetView("ModifyAnnotations", value); } }
        public bool AdvancedFillView { get { return GetView<bool>("AdvancedFill"); } set { SetView("AdvancedFill", value); } }
    }

    public class SecuritySelectionAtom : SelectionAtom
    {
    }

    public class PasswordsAtom : FieldsAtom
    {
        public PasswordsAtom()
        {
            Add("UserPasswordView", AtomControlKind.Password);
            Add("OwnerPasswordView", AtomControlKind.Password);
        }
    }

    public class DisablePasswordsAtom : ValueAtom
    {
        public DisablePasswordsAtom() : base("DisablePasswordsView", AtomControlKind.CheckBox) { }
    }

    /// <summary>Offers the encryption levels the component's licence flags allow.</summary>
    public class EncryptionLevelAtom : ValueAtom
    {
        public EncryptionLevelAtom()
            : base("SelectedEncryptionLevelView", AtomControlKind.ComboBox)
        {
            // Runs on every data context change. A new context that is not a SecurityComponent
            // leaves the current choices as they are.
            DataContextChanged += (s, e) =>
            {
                if (e.NewValue is SecurityComponent)
                {
                    // Each label key is built from the enum member name, for example
                    // "EncryptionLevel_AesBit256".
                    ChooseFrom(((SecurityComponent)e.NewValue).EncryptionLevels, v => "EncryptionLevel_" + v);
                }
            };
        }
    }

    public class EncryptXMPMetadataAtom : ValueAtom
    {
        public EncryptXMPMetadataAtom() : base("EncryptXMPMetadataView", AtomControlKind.CheckBox) { }
    }

    public class PermissionsAtom : FieldsAtom
    {
        public PermissionsAtom()
        {
            // Each name gets "View" appended, for example "PrintDocumentView", to match a
            // SecurityComponent property. The eight names give one check box each, in this order.
            foreach (string permission in new[] { "PrintDocument", "PrintHighResolution", "ModifyDocument", "AssembleDocument", "ExtractText", "AdvancedExtract", "ModifyAnnotations", "AdvancedFill" })
            {
                Add(permission + "View", AtomControlKind.CheckBox);
            }
        }
    }
}
