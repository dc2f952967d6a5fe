// After-save action "run an application": the program started after the PDF is saved, its
// parameters and the account it runs under (the password is Preset.Password, kept encrypted).
using System;
using WAFramework;

namespace NovaPDFComponent.AfterSaveActionComponentNamespace
{
    /// <summary>
    /// Whose account the application runs under. SpecifiedUser goes with the UserName field and the
    /// stored password.
    /// </summary>
    public enum RunType
    {
        CurrentUser,
        SpecifiedUser
    }

    /// <summary>
    /// Stored settings of the run-an-application action. The password is not declared here; Default
    /// fills the base Password property.
    /// </summary>
    public class AfterSaveActionPreset : Preset
    {
        public AfterSaveActionPreset()
        {
        }

        /// <summary>
        /// The body is empty, so this does only what the base Preset copy constructor does.
        /// </summary>
        public AfterSaveActionPreset(AfterSaveActionPreset other)
            : base(other)
        {
        }

        public string ApplicationFile { get; set; }
        public string CommandLineParameters { get; set; }
        public RunType RunAs { get; set; }
        public bool RunFromShell { get; set; }
        public string UserName { get; set; }

        /// <summary>
        /// Calls base.Default, then clears the file, parameters and user name, and selects the
        /// current user without the shell.
        /// </summary>
        public override void Default()
        {
            base.Default();
            ApplicationFile = string.Empty;
            CommandLineParameters = string.Empty;
            RunAs = RunType.CurrentUser;
            RunFromShell = false;
            UserName = string.Empty;
            // The password is set to what StoredPassword.Write returns for an empty string, not to
            // a raw empty string, so it is in the same stored form that PasswordView reads back.
            Password = StoredPassword.Write(string.Empty);
        }
    }

    public class AfterSaveActionComponent : Component
    {
        /// <summary>
        /// Every instance gets this same fixed GUID.
        /// </summary>
        public AfterSaveActionComponent()
        {
            GUID = new Guid("8C373EFD5FD64DF6BA795C1861059BF6");
        }

        public string ApplicationFileView { get { return GetView<string>("ApplicationFile"); } set { SetView("ApplicationFile", value); } }
        public string CommandLineParametersView { get { return GetView<string>("CommandLineParameters"); } set { SetView("CommandLineParameters", value); } }
        public RunType RunAsView { get { return GetView<RunType>("RunAs"); } set { SetView("RunAs", value); } }
        public bool RunFromShellView { get { return GetView<bool>("RunFromShell"); } set { SetView("RunFromShell", value); } }
        public string UserNameView { get { return GetView<string>("UserName"); } set { SetView("UserName", value); } }
        /// <summary>
        /// Unlike the other views, the password does not go through GetView and SetView. It goes
        /// through StoredPassword with the current preset, the preset property name "Password" and
        /// this view's own name.
        /// </summary>
        public string PasswordView { get { return StoredPassword.Get(CurrentPreset, "Password"); } set { StoredPassword.Set(this, CurrentPreset, "Password", value, "PasswordView"); } }
    }

    public class AfterSaveActionSelectionAtom : SelectionAtom { }

    public class ApplicationDetailsAtom : PropertyAtom { public ApplicationDetailsAtom() : base("ApplicationFileView", AtomControlKind.TextBox) { } }
    public class ParametersAtom : PropertyAtom { public ParametersAtom() : base("CommandLineParametersView", AtomControlKind.TextBox) { } }
    /// <summary>
    /// A combo box whose choices come from the RunType enum: CurrentUser and SpecifiedUser.
    /// </summary>
    public class RunAsAtom : ValueAtom { public RunAsAtom() : base("RunAsView", AtomControlKind.ComboBox) { ChooseFrom(typeof(RunType)); } }
    /// <summary>
    /// Binds a check box to RunFromShellView.
    /// </summary>
    public class RunTypeAtom : PropertyAtom { public RunTypeAtom() : base("RunFromShellView", AtomControlKind.CheckBox) { } }

    /// <summary>The account the application runs under (user name and password).</summary>
    public class AccountAtom : FieldsAtom
    {
        /// <summary>
        /// Groups the user name text box and the password field into one atom. The delete action's
        /// AccountAtom derives from this class and inherits both fields.
        /// </summary>
        public AccountAtom()
        {
            Add("UserNameView", AtomControlKind.TextBox);
            Add("PasswordView", AtomControlKind.Password);
        }
    }
}
