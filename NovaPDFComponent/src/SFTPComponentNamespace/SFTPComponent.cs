/*
 * Exposes the SFTP upload settings of the current preset to the profile pages and declares one
 * atom for each page control. Each View property passes GetView/SetView a key equal to the name of
 * an SFTPPreset property. The two password properties go through StoredPassword instead, with the
 * current preset, the preset key and their own property name. Each atom names one View property as
 * a string, together with a control kind and, for numeric fields, an allowed range. The compiler
 * does not check these strings, so renaming a property means renaming its string by hand.
 */
using System;
using WAFramework;

namespace NovaPDFComponent.SFTPComponentNamespace
{
    public class SFTPComponent : Component
    {
        public SFTPComponent()
        {
            // Assigns a fixed identity, so every instance of the component carries the same GUID.
            GUID = new Guid("aa1828a2b2a2493f91b6d366d2e7d2d0");
        }

        /// <summary>
        /// Each key drops the "View" suffix: the key is the SFTPPreset property name, and the full
        /// property name is what the atoms bind to.
        /// </summary>
        public bool UseOriginalSourceFileView { get { return GetView<bool>("UseOriginalSourceFile"); } set { SetView("UseOriginalSourceFile", value); } }
        public string SourceFileView { get { return GetView<string>("SourceFile"); } set { SetView("SourceFile", value); } }
        public string SourceUsernameView { get { return GetView<string>("SourceUsername"); } set { SetView("SourceUsername", value); } }
        /// <summary>
        /// Unlike the plain fields, this password does not use GetView/SetView; it is read and
        /// written through StoredPassword under the "SourcePassword" key, and the last argument is
        /// this property's own name.
        /// </summary>
        public string SourcePasswordView { get { return StoredPassword.Get(CurrentPreset, "SourcePassword"); } set { StoredPassword.Set(this, CurrentPreset, "SourcePassword", value, "SourcePasswordView"); } }
        public string ServerView { get { return GetView<string>("Server"); } set { SetView("Server", value); } }
        /// <summary>
        /// The limit comes from ServerPortAtom (1 to 65535), not from this property; the preset
        /// starts it at 22.
        /// </summary>
        public int PortView { get { return GetView<int>("Port"); } set { SetView("Port", value); } }
        public string UsernameView { get { return GetView<string>("Username"); } set { SetView("Username", value); } }
        /// <summary>
        /// The destination password is stored under the base Preset's "Password" key and is handled
        /// the same way as SourcePasswordView.
        /// </summary>
        public string PasswordView { get { return StoredPassword.Get(CurrentPreset, "Password"); } set { StoredPassword.Set(this, CurrentPreset, "Password", value, "PasswordView"); } }
        public string KeyFileView { get { return GetView<string>("KeyFile"); } set { SetView("KeyFile", value); } }
        public string DestinationFolderView { get { return GetView<string>("DestinationFolder"); } set { SetView("DestinationFolder", value); } }
        public bool KeepFileNameView { get { return GetView<bool>("KeepFileName"); } set { SetView("KeepFileName", value); } }
        public string DestinationFileView { get { return GetView<string>("DestinationFile"); } set { SetView("DestinationFile", value); } }
        /// <summary>
        /// TimeoutAtom limits this to 1 through 3600; the preset default of 30 lies inside that
        /// range.
        /// </summary>
        public int TimeoutView { get { return GetView<int>("Timeout"); } set { SetView("Timeout", value); } }
        /// <summary>
        /// ServerNotReadyAtom limits this to 0 through 100, and the default is 0.
        /// </summary>
        public int ServerNotReadyRetriesView { get { return GetView<int>("ServerNotReadyRetries"); } set { SetView("ServerNotReadyRetries", value); } }
        /// <summary>
        /// UploadSpeedAtom limits this to 0 through 1000000, and the default is 0.
        /// </summary>
        public int UploadSpeedView { get { return GetView<int>("UploadSpeed"); } set { SetView("UploadSpeed", value); } }
        /// <summary>
        /// These four algorithm lists are free text with no list or range check in this code; the
        /// atoms below show them as text boxes.
        /// </summary>
        public string AuthenticationsView { get { return GetView<string>("Authentications"); } set { SetView("Authentications", value); } }
        public string CiphersView { get { return GetView<string>("Ciphers"); } set { SetView("Ciphers", value); } }
        public string MACsView { get { return GetView<string>("MACs"); } set { SetView("MACs", value); } }
        public string CompressionsView { get { return GetView<string>("Compressions"); } set { SetView("Compressions", value); } }
    }

    public class OriginalSourceAtom : ValueAtom
    {
        public OriginalSourceAtom() : base("UseOriginalSourceFileView", AtomControlKind.CheckBox) { }
    }

    public class SourceFileAtom : ValueAtom
    {
        public SourceFileAtom() : base("SourceFileView", AtomControlKind.TextBox) { }
    }

    /// <summary>
    /// Groups the source user name and password into one atom. Only the password field gets the
    /// extra "Password" argument, which DestinationAccountAtom's password field does not pass.
    /// </summary>
    public class SourceAccountAtom : FieldsAtom
    {
        public SourceAccountAtom()
        {
            Add("SourceUsernameView", AtomControlKind.TextBox);
            Add("SourcePasswordView", AtomControlKind.Password, "Password");
        }
    }

    public class ServerPortAtom : FieldsAtom
    {
        public ServerPortAtom()
        {
            Add("ServerView", AtomControlKind.TextBox);
            // Range is chained onto the field that Add returns, so only the port is limited, to 1
            // through 65535, the valid TCP port numbers; the server field has no limit.
            Add("PortView", AtomControlKind.Numeric).Range(1, 65535);
        }
    }

    public class DestinationAccountAtom : FieldsAtom
    {
        public DestinationAccountAtom()
        {
            Add("UsernameView", AtomControlKind.TextBox);
            Add("PasswordView", AtomControlKind.Password);
        }
    }

    public class KeyFileAtom : ValueAtom
    {
        public KeyFileAtom() : base("KeyFileView", AtomControlKind.TextBox) { }
    }

    public class DestinationFolderAtom : ValueAtom
    {
        public DestinationFolderAtom() : base("DestinationFolderView", AtomControlKind.TextBox) { }
    }

    public class KeepFileNameAtom : ValueAtom
    {
        public KeepFileNameAtom() : base("KeepFileNameView", AtomControlKind.CheckBox) { }
    }

    public class DestinationFileAtom : ValueAtom
    {
        public DestinationFileAtom() : base("DestinationFileView", AtomControlKind.TextBox) { }
    }

    public class TimeoutAtom : ValueAtom
    {
        /// <summary>
        /// Range runs in the constructor body, after base has set up the field; the preset's 30
        /// falls inside 1..3600.
        /// </summary>
        public TimeoutAtom() : base("TimeoutView", AtomControlKind.Numeric) { Range(1, 3600); }
    }

    public class ServerNotReadyAtom : ValueAtom
    {
        /// <summary>
        /// Zero is inside the range and is the preset default.
        /// </summary>
        public ServerNotReadyAtom() : base("ServerNotReadyRetriesView", AtomControlKind.Numeric) { Range(0, 100); }
    }

    public class UploadSpeedAtom : ValueAtom
    {
        /// <summary>
        /// The upper bound is 1000000, and the preset starts at 0, the lower end.
        /// </summary>
        public UploadSpeedAtom() : base("UploadSpeedView", AtomControlKind.Numeric) { Range(0, 1000000); }
    }

    public class AuthenticationsAtom : ValueAtom
    {
        public AuthenticationsAtom() : base("AuthenticationsView", AtomControlKind.TextBox) { }
    }

    public class CiphersAtom : ValueAtom
    {
        public CiphersAtom() : base("CiphersView", AtomControlKind.TextBox) { }
    }

    public class MACsAtom : ValueAtom
    {
        public MACsAtom() : base("MACsView", AtomControlKind.TextBox) { }
    }

    public class CompressionsAtom : ValueAtom
    {
        public CompressionsAtom() : base("CompressionsView", AtomControlKind.TextBox) { }
    }
}
