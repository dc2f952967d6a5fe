/*
 * Binds the current overlay preset to the editor. This covers the overlay file, its location, the
 * account name and password used to reach it, the overlay PDF's own password, and the repeat
 * number. Both passwords go through StoredPassword, and the other values go through GetView and
 * SetView. The atoms bind the controls by property name.
 */
using NovaPDFUtils;
using WAFramework;

namespace NovaPDFComponent.OverlaysComponentNamespace
{
    public class OverlaysComponent : Component
    {
        public override void InitView()
        {
            // The selection atom is assigned before base.InitView runs, so it is already set
            // during the base initialisation.
            Selection = new OverlaysSelectionAtom();
            base.InitView();
        }

        public string OverlayFileView { get { return GetView<string>("OverlayFile"); } set { SetView("OverlayFile", value); } }
        public NovaUtil.LocationType LocationView { get { return GetView<NovaUtil.LocationType>("Location"); } set { SetView("Location", value); } }
        public string UserNameView { get { return GetView<string>("UserName"); } set { SetView("UserName", value); } }
        /// <summary>
        /// There are two separate stored passwords. Password is for the account that reaches the
        /// file, and OverlayPassword is for the overlay PDF.
        /// </summary>
        public string PasswordView { get { return StoredPassword.Get(CurrentPreset, "Password"); } set { StoredPassword.Set(this, CurrentPreset, "Password", value, "PasswordView"); } }
        public string OverlayPasswordView { get { return StoredPassword.Get(CurrentPreset, "OverlayPassword"); } set { StoredPassword.Set(this, CurrentPreset, "OverlayPassword", value, "OverlayPasswordView"); } }
        public int OverlayRepeatView { get { return GetView<int>("OverlayRepeat"); } set { SetView("OverlayRepeat", value); } }
    }

    public class OverlaysSelectionAtom : SelectionAtom
    {
    }

    public class OverlayFileAtom : FieldsAtom
    {
        public OverlayFileAtom()
        {
            Add("OverlayFileView", AtomControlKind.TextBox);
            // The location choices come from Locations.Values, the same source the merge
            // destination uses.
            Add("LocationView", AtomControlKind.ComboBox, "Location").ChooseFrom(Locations.Values, Locations.LabelKey);
            Add("UserNameView", AtomControlKind.TextBox);
            Add("PasswordView", AtomControlKind.Password);
        }
    }

    public class OverlayPasswordAtom : ValueAtom
    {
        public OverlayPasswordAtom() : base("OverlayPasswordView", AtomControlKind.Password) { }
    }

    public class OverlayRepeatAtom : ValueAtom
    {
        /// <summary>
        /// The repeat number accepts only whole numbers from 0 to 9, and 0 is also the preset
        /// default.
        /// </summary>
        public OverlayRepeatAtom() : base("OverlayRepeatView", AtomControlKind.Numeric) { Range(0, 9); }
    }
}
