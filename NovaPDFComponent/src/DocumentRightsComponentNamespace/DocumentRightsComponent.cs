// The copyright a PDF declares in its metadata: its status, the notice and the URL of the terms.
using WAFramework;

namespace NovaPDFComponent.DocumentRightsComponentNamespace
{
    public enum CopyrightStatus
    {
        Unknown,
        Copyrighted,
        PublicDomain
    }

    public class DocumentRightsPreset : Preset
    {
        public DocumentRightsPreset()
        {
        }

        public DocumentRightsPreset(DocumentRightsPreset other)
            : base(other)
        {
        }

        public CopyrightStatus CopyrightType { get; set; }
        public string CopyrightText { get; set; }
        public string CopyrightURL { get; set; }

        /// <summary>
        /// A new preset declares no status (Unknown) and starts with an empty notice and an empty
        /// URL.
        /// </summary>
        public override void Default()
        {
            base.Default();
            CopyrightType = CopyrightStatus.Unknown;
            CopyrightText = string.Empty;
            CopyrightURL = string.Empty;
        }
    }

    public class DocumentRightsComponent : Component
    {
        public CopyrightStatus CopyrightTypeView { get { return GetView<CopyrightStatus>("CopyrightType"); } set { SetView("CopyrightType", value); } }
        public string CopyrightTextView { get { return GetView<string>("CopyrightText"); } set { SetView("CopyrightText", value); } }
        public string CopyrightURLView { get { return GetView<string>("CopyrightURL"); } set { SetView("CopyrightURL", value); } }
    }

    public class DocumentRightsSelectionAtom : SelectionAtom { }

    /// <summary>
    /// ChooseFrom runs in the constructor, so the combo box is filled before the atom is bound to a
    /// component.
    /// </summary>
    public class CopyrightTypeAtom : ValueAtom { public CopyrightTypeAtom() : base("CopyrightTypeView", AtomControlKind.ComboBox) { ChooseFrom(typeof(CopyrightStatus)); } }
    public class CopyrightTextAtom : PropertyAtom { public CopyrightTextAtom() : base("CopyrightTextView", AtomControlKind.TextBox) { } }
    public class CopyrightURLAtom : PropertyAtom { public CopyrightURLAtom() : base("CopyrightURLView", AtomControlKind.TextBox) { } }
}
