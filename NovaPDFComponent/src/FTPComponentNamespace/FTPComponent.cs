// After-save action "upload by FTP": the file uploaded (the saved PDF or another file, with the
// account to read it), the server, folder, file name and account, the connection settings and the
// proxy. Passwords are kept encrypted (the server account's is Preset.Password).
using System;
using CustomControls;
using WAFramework;

namespace NovaPDFComponent.FTPComponentNamespace
{
    /// <summary>
    /// The stored settings of one FTP upload. The copy constructor sets nothing itself and leaves
    /// the copying of values to Preset.
    /// </summary>
    public class FTPPreset : Preset
    {
        public FTPPreset()
        {
        }

        public FTPPreset(FTPPreset other)
            : base(other)
        {
        }

        public bool UseOriginalSourceFile { get; set; }
        public string SourceFile { get; set; }
        public string SourceUsername { get; set; }
        /// <summary>
        /// Holds the stored form of the password. Default fills it through StoredPassword.Write,
        /// and SourcePasswordView uses StoredPassword.Get and Set instead of GetView and SetView.
        /// </summary>
        public string SourcePassword { get; set; }
        public string Server { get; set; }
        public int Port { get; set; }
        public string DestinationFolder { get; set; }
        public string Username { get; set; }
        public bool KeepFileName { get; set; }
        public string DestinationFile { get; set; }

        /// <summary>Seconds to wait for the server.</summary>
        public int Timeout { get; set; }

        /// <summary>Further tries when the server is not ready.</summary>
        public int ServerNotReadyRetries { get; set; }

        public bool EnableSSL { get; set; }
        public bool PassiveMode { get; set; }

        /// <summary>Highest upload speed in KB/s (0: no limit).</summary>
        public int UploadSpeed { get; set; }

        public bool UseProxy { get; set; }
        public string ProxyHost { get; set; }
        public int ProxyPort { get; set; }
        public string ProxyUsername { get; set; }
        public string ProxyPassword { get; set; }

        public override void Default()
        {
            base.Default();
            UseOriginalSourceFile = true;
            // Every text setting starts as an empty string, never null.
            SourceFile = SourceUsername = Server = DestinationFolder = Username = DestinationFile = ProxyHost = ProxyUsername = string.Empty;
            // The three passwords, including the inherited Password, get the stored form of an
            // empty password rather than a raw empty string. This matches how the password views
            // store their values through StoredPassword.
            SourcePassword = ProxyPassword = Password = StoredPassword.Write(string.Empty);
            // 21 is the standard FTP control port. 8080 below is a common proxy port.
            Port = 21;
            KeepFileName = true;
            // The defaults wait 30 seconds, make no retries and set no upload limit (UploadSpeed
            // 0).
            Timeout = 30;
            ServerNotReadyRetries = 0;
            EnableSSL = false;
            // Passive mode is on and SSL is off until a profile changes them.
            PassiveMode = true;
            UploadSpeed = 0;
            UseProxy = false;
            ProxyPort = 8080;
        }
    }

    /// <summary>
    /// Exposes each FTPPreset value as a bindable *View property. Plain values go through GetView
    /// and SetView, keyed by the preset property name. Passwords go through StoredPassword, which
    /// receives the component, the preset, the stored property name and the view's own name.
    /// </summary>
    public class FTPComponent : Component
    {
        public FTPComponent()
        {
            // The Guid string constructor accepts these 32 hex digits without hyphens.
            GUID = new Guid("E3368B0B0E4A456CAF98B8511B96DD19");
        }

        public bool UseOriginalSourceFileView { get { return GetView<bool>("UseOriginalSourceFile"); } set { SetView("UseOriginalSourceFile", value); } }
        public string SourceFileView { get { return GetView<string>("SourceFile"); } set { SetView("SourceFile", value); } }
        public string SourceUsernameView { get { return GetView<string>("SourceUsername"); } set { SetView("SourceUsername", value); } }
        /// <summary>
        /// Like PasswordView and ProxyPasswordView, this bypasses GetView and SetView. The last
        /// argument repeats the view property's own name, so it must change if the property is
        /// renamed.
        /// </summary>
        public string SourcePasswordView { get { return StoredPassword.Get(CurrentPreset, "SourcePassword"); } set { StoredPassword.Set(this, CurrentPreset, "SourcePassword", value, "SourcePasswordView"); } }
        public string ServerView { get { return GetView<string>("Server"); } set { SetView("Server", value); } }
        public int PortView { get { return GetView<int>("Port"); } set { SetView("Port", value); } }
        public string DestinationFolderView { get { return GetView<string>("DestinationFolder"); } set { SetView("DestinationFolder", value); } }
        public string UsernameView { get { return GetView<string>("Username"); } set { SetView("Username", value); } }
        public string PasswordView { get { return StoredPassword.Get(CurrentPreset, "Password"); } set { StoredPassword.Set(this, CurrentPreset, "Password", value, "PasswordView"); } }
        public bool KeepFileNameView { get { return GetView<bool>("KeepFileName"); } set { SetView("KeepFileName", value); } }
        public string DestinationFileView { get { return GetView<string>("DestinationFile"); } set { SetView("DestinationFile", value); } }
        public int TimeoutView { get { return GetView<int>("Timeout"); } set { SetView("Timeout", value); } }
        public int ServerNotReadyRetriesView { get { return GetView<int>("ServerNotReadyRetries"); } set { SetView("ServerNotReadyRetries", value); } }
        public bool EnableSSLView { get { return GetView<bool>("EnableSSL"); } set { SetView("EnableSSL", value); } }
        public bool PassiveModeView { get { return GetView<bool>("PassiveMode"); } set { SetView("PassiveMode", value); } }
        public int UploadSpeedView { get { return GetView<int>("UploadSpeed"); } set { SetView("UploadSpeed", value); } }
        public bool UseProxyView { get { return GetView<bool>("UseProxy"); } set { SetView("UseProxy", value); } }
        public string ProxyHostView { get { return GetView<string>("ProxyHost"); } set { SetView("ProxyHost", value); } }
        public int ProxyPortView { get { return GetView<int>("ProxyPort"); } set { SetView("ProxyPort", value); } }
        public string ProxyUsernameView { get { return GetView<string>("ProxyUsername"); } set { SetView("ProxyUsername", value); } }
        public string ProxyPasswordView { get { return StoredPassword.Get(CurrentPreset, "ProxyPassword"); } set { StoredPassword.Set(this, CurrentPreset, "ProxyPassword", value, "ProxyPasswordView"); } }
    }

    public class OriginalSourceAtom : PropertyAtom { public OriginalSourceAtom() : base("UseOriginalSourceFileView", AtomControlKind.CheckBox) { } }
    public class SourceFileAtom : PropertyAtom { public SourceFileAtom() : base("SourceFileView", AtomControlKind.TextBox) { } }
    public class DestinationFolderAtom : PropertyAtom { public DestinationFolderAtom() : base("DestinationFolderView", AtomControlKind.TextBox) { } }
    public class KeepFileNameAtom : PropertyAtom { public KeepFileNameAtom() : base("KeepFileNameView", AtomControlKind.CheckBox) { } }
    public class DestinationFileAtom : PropertyAtom { public DestinationFileAtom() : base("DestinationFileView", AtomControlKind.TextBox) { } }
    /// <summary>
    /// The timeout, retry, upload speed and proxy port spins get only a lower bound of 0 here. For
    /// UploadSpeed, 0 is the value that means no limit.
    /// </summary>
    public class TimeoutAtom : PropertyAtom { public TimeoutAtom() : base("TimeoutView", AtomControlKind.Numeric) { ((NumericSpin)ValueControl).Minimum = 0; } }
    public class ServerNotReadyAtom : PropertyAtom { public ServerNotReadyAtom() : base("ServerNotReadyRetriesView", AtomControlKind.Numeric) { ((NumericSpin)ValueControl).Minimum = 0; } }
    public class EnableSSLAtom : PropertyAtom { public EnableSSLAtom() : base("EnableSSLView", AtomControlKind.CheckBox) { } }
    public class PassiveModeAtom : PropertyAtom { public PassiveModeAtom() : base("PassiveModeView", AtomControlKind.CheckBox) { } }
    public class UploadSpeedAtom : PropertyAtom { public UploadSpeedAtom() : base("UploadSpeedView", AtomControlKind.Numeric) { ((NumericSpin)ValueControl).Minimum = 0; } }
    public class UseProxyAtom : PropertyAtom { public UseProxyAtom() : base("UseProxyView", AtomControlKind.CheckBox) { } }
    public class HostAtom : PropertyAtom { public HostAtom() : base("ProxyHostView", AtomControlKind.TextBox) { } }
    public class HostPortAtom : PropertyAtom { public HostPortAtom() : base("ProxyPortView", AtomControlKind.Numeric) { ((NumericSpin)ValueControl).Minimum = 0; } }
    public class HostUsernameAtom : PropertyAtom { public HostUsernameAtom() : base("ProxyUsernameView", AtomControlKind.TextBox) { } }
    public class HostPasswordAtom : PropertyAtom { public HostPasswordAtom() : base("ProxyPasswordView", AtomControlKind.Password) { } }

    /// <summary>
    /// Puts two fields in one atom. Each field names its FTPComponent view property as a string, so
    /// the strings must match those properties.
    /// </summary>
    public class ServerPortAtom : FieldsAtom
    {
        public ServerPortAtom()
        {
            Add("ServerView", AtomControlKind.TextBox);
            Add("PortView", AtomControlKind.Numeric);
        }
    }

    public class SourceAccountAtom : FieldsAtom
    {
        public SourceAccountAtom()
        {
            Add("SourceUsernameView", AtomControlKind.TextBox);
            // Unlike the destination password field, this one passes a third argument, "Password".
            Add("SourcePasswordView", AtomControlKind.Password, "Password");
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
}
