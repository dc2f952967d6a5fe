// After-save action "copy a file": what is copied (the saved PDF or another file), where to, under
// which name, and the accounts used for the source and the destination (passwords kept encrypted).
using System;
using WAFramework;

namespace NovaPDFComponent.AfterSaveCopyComponentNamespace
{
    /// <summary>
    /// Stored settings of the copy-a-file action: a source, a destination folder and file name, and
    /// one account for each side.
    /// </summary>
    public class AfterSaveCopyPreset : Preset
    {
        public AfterSaveCopyPreset()
        {
        }

        /// <summary>
        /// The body is empty, so this does only what the base Preset copy constructor does.
        /// </summary>
        public AfterSaveCopyPreset(AfterSaveCopyPreset other)
            : base(other)
        {
        }

        /// <summary>
        /// When UseOriginalSourceFile is true the saved PDF is the source; otherwise
        /// CustomSourceFile names it.
        /// </summary>
        public bool UseOriginalSourceFile { get; set; }
        public string CustomSourceFile { get; set; }
        public string SourceUsername { get; set; }
        /// <summary>
        /// Holds the stored form of the password, as written by StoredPassword.Write, and is
        /// reached only through SourcePasswordView.
        /// </summary>
        public string SourcePassword { get; set; }
        /// <summary>
        /// The destination follows the same pattern: a flag, a custom folder, then the account for
        /// that side.
        /// </summary>
        public bool UseOriginalDestinationFile { get; set; }
        public string CustomDestinationFolder { get; set; }
        public string DestinationUsername { get; set; }
        /// <summary>
        /// Holds the stored form of the destination password, reached through
        /// DestinationPasswordView.
        /// </summary>
        public string DestinationPassword { get; set; }
        /// <summary>
        /// When KeepOriginalFileName is false, CustomDestinationFile gives the name to use.
        /// </summary>
        public bool KeepOriginalFileName { get; set; }
        public string CustomDestinationFile { get; set; }

        /// <summary>
        /// Calls base.Default, then sets the defaults. The copy starts from the saved PDF, goes to
        /// a custom folder (UseOriginalDestinationFile false) and keeps the original file name.
        /// Both passwords start as the stored form of an empty string.
        /// </summary>
        public override void Default()
        {
            base.Default();
            UseOriginalSourceFile = true;
            CustomSourceFile = string.Empty;
            SourceUsername = string.Empty;
            SourcePassword = StoredPassword.Write(string.Empty);
            UseOriginalDestinationFile = false;
            CustomDestinationFolder = string.Empty;
            DestinationUsername = string.Empty;
            DestinationPassword = StoredPassword.Write(string.Empty);
            KeepOriginalFileName = true;
            CustomDestinationFile = string.Empty;
        }
    }

    public class AfterSaveCopyComponent : Component
    {
        public AfterSaveCopyComponent()
        {
            // Every instance gets this same fixed GUID.
            GUID = new Guid("9F680557C7A044108E03B2D41D5E00FC");
        }

        /// <summary>
        /// Plain views pass GetView and SetView the matching AfterSaveCopyPreset property name as a
        /// string.
        /// </summary>
        public bool UseOriginalSourceFileView { get { return GetView<bool>("UseOriginalSourceFile"); } set { SetView("UseOriginalSourceFile", value); } }
        public string CustomSourceFileView { get { return GetView<string>("CustomSourceFile"); } set { SetView("CustomSourceFile", value); } }
        public string SourceUsernameView { get { return GetView<string>("SourceUsername"); } set { SetView("SourceUsername", value); } }
        /// <summary>
        /// Passwords bypass GetView and SetView. Each is read and written through StoredPassword
        /// with its own preset property name and view name, so the source and destination passwords
        /// never share storage.
        /// </summary>
        public string SourcePasswordView { get { return StoredPassword.Get(CurrentPreset, "SourcePassword"); } set { StoredPassword.Set(this, CurrentPreset, "SourcePassword", value, "SourcePasswordView"); } }
        public bool UseOriginalDestinationFileView { get { return GetView<bool>("UseOriginalDestinationFile"); } set { SetView("UseOriginalDestinationFile", value); } }
        public string CustomDestinationFolderView { get { return GetView<string>("CustomDestinationFolder"); } set { SetView("CustomDestinationFolder", value); } }
        public string DestinationUsernameView { get { return GetView<string>("DestinationUsername"); } set { SetView("DestinationUsername", value); } }
        /// <summary>
        /// Same pattern as SourcePasswordView, keyed on "DestinationPassword".
        /// </summary>
        public string DestinationPasswordView { get { return StoredPassword.Get(CurrentPreset, "DestinationPassword"); } set { StoredPassword.Set(this, CurrentPreset, "DestinationPassword", value, "DestinationPasswordView"); } }
        public bool KeepOriginalFileNameView { get { return GetView<bool>("KeepOriginalFileName"); } set { SetView("KeepOriginalFileName", value); } }
        public string CustomDestinationFileView { get { return GetView<string>("CustomDestinationFile"); } set { SetView("CustomDestinationFile", value); } }
    }

    /// <summary>
    /// Each atom binds one view property by name: check boxes for the three flags and text boxes
    /// for the custom paths.
    /// </summary>
    public class OriginalSourceAtom : PropertyAtom { public OriginalSourceAtom() : base("UseOriginalSourceFileView", AtomControlKind.CheckBox) { } }
    public class CustomSourceAtom : PropertyAtom { public CustomSourceAtom() : base("CustomSourceFileView", AtomControlKind.TextBox) { } }
    public class OriginalDestinationAtom : PropertyAtom { public OriginalDestinationAtom() : base("UseOriginalDestinationFileView", AtomControlKind.CheckBox) { } }
    public class CustomDestinationFolderAtom : PropertyAtom { public CustomDestinationFolderAtom() : base("CustomDestinationFolderView", AtomControlKind.TextBox) { } }
    public class KeepOriginalFileNameAtom : PropertyAtom { public KeepOriginalFileNameAtom() : base("KeepOriginalFileNameView", AtomControlKind.CheckBox) { } }
    public class CustomDestinationFileAtom : PropertyAtom { public CustomDestinationFileAtom() : base("CustomDestinationFileView", AtomControlKind.TextBox) { } }

    /// <summary>
    /// Groups the source user name and password. Unlike the run action's AccountAtom, the password
    /// field is added with an extra "Password" argument.
    /// </summary>
    public class SourceAccountAtom : FieldsAtom
    {
        public SourceAccountAtom()
        {
            Add("SourceUsernameView", AtomControlKind.TextBox);
            Add("SourcePasswordView", AtomControlKind.Password, "Password");
        }
    }

    /// <summary>
    /// The destination counterpart of SourceAccountAtom, with the same extra "Password" argument on
    /// its password field.
    /// </summary>
    public class DestinationAccountAtom : FieldsAtom
    {
        public DestinationAccountAtom()
        {
            Add("DestinationUsernameView", AtomControlKind.TextBox);
            Add("DestinationPasswordView", AtomControlKind.Password, "Password");
        }
    }
}
