// After-save action "delete a file": the saved PDF or another file, and the account used to reach it
// (the password is Preset.Password, kept encrypted).
using System;
using WAFramework;

namespace NovaPDFComponent.AfterSaveDeleteComponentNamespace
{
    public class AfterSaveDeletePreset : Preset
    {
        public AfterSaveDeletePreset()
        {
        }

        public AfterSaveDeletePreset(AfterSaveDeletePreset other)
            : base(other)
        {
        }

        public bool DeleteOriginalSourceFile { get; set; }
        public string CustomSourceFile { get; set; }
        public string UserName { get; set; }

        public override void Default()
        {
            base.Default();
            DeleteOriginalSourceFile = true;
            CustomSourceFile = string.Empty;
            UserName = string.Empty;
            Password = StoredPassword.Write(string.Empty);
        }
    }

    public class AfterSaveDeleteComponent : Component
    {
        public AfterSaveDeleteComponent()
        {
            GUID = new Guid("B016D61F5B5542328792714B88414CAC");
        }

        public bool DeleteOriginalFileView { get { return GetView<bool>("DeleteOriginalSourceFile"); } set { SetView("DeleteOriginalSourceFile", value); } }
        public string CustomFileView { get { return GetView<string>("CustomSourceFile"); } set { SetView("CustomSourceFile", value); } }
        public string UserNameView { get { return GetView<string>("UserName"); } set { SetView("UserName", value); } }
        public string PasswordView { get { return StoredPassword.Get(CurrentPreset, "Password"); } set { StoredPassword.Set(this, CurrentPreset, "Password", value, "PasswordView"); } }
    }

    public class DeleteOriginalAtom : PropertyAtom { public DeleteOriginalAtom() : base("DeleteOriginalFileView", AtomControlKind.CheckBox) { } }
    public class DeleteCustomAtom : PropertyAtom { public DeleteCustomAtom() : base("CustomFileView", AtomControlKind.TextBox) { } }

    /// <summary>The account used to reach the file (user name and password; the same fields as the run action's).</summary>
    public class AccountAtom : AfterSaveActionComponentNamespace.AccountAtom { }
}
