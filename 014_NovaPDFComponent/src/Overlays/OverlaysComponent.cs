using NovaPDFUtils;
using WAFramework;

namespace NovaPDFComponent.OverlaysComponentNamespace
{
    public class OverlaysComponent : Component
    {
        public override void InitView()
        {
            Selection = new OverlaysSelectionAtom();
            base.InitView();
        }

        public string OverlayFileView { get { return GetView<string>("OverlayFile"); } set { SetView("OverlayFile", value); } }
        public NovaUtil.LocationType LocationView { get { return GetView<NovaUtil.LocationType>("Location"); } set { SetView("Location", value); } }
        public string UserNameView { get { return GetView<string>("UserName"); } set { SetView("UserName", value); } }
        public string PasswordView { get { return StoredPassword.Read(GetView<string>("Password")); } set { SetView("Password", StoredPassword.Write(value)); } }
        public string OverlayPasswordView { get { return StoredPassword.Read(GetView<string>("OverlayPassword")); } set { SetView("OverlayPassword", StoredPassword.Write(value)); } }
        public int OverlayRepeatView { get { return GetView<int>("OverlayRepeat"); } set { SetView("OverlayRepeat", value); } }
    }

    public class OverlaysSelectionAtom : SelectionAtom
    {
    }

    public class OverlayFileAtom : ValuesAtom
    {
        public OverlayFileAtom()
        {
            Add("OverlayFileView", AtomControlKind.TextBox);
            Add(ValueAtom.Location("LocationView"));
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
        public OverlayRepeatAtom() : base("OverlayRepeatView", AtomControlKind.Numeric) { Range(0, 9); }
    }
}
