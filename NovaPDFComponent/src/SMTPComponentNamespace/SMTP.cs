/*
 * Holds the SMTP server values of the e-mail settings and binds them to page atoms. SMTPPreset
 * carries the values and their defaults. SMTPComponent exposes each one as a View property through
 * GetView/SetView, keyed by the preset property name, with the password going through
 * StoredPassword. The atoms refer to those View properties by string.
 */
using WAFramework;

namespace NovaPDFComponent.SMTPComponentNamespace
{
    /// <summary>The SMTP server of the older e-mail settings (the import reads these names from older profiles).</summary>
    public class SMTPPreset : Preset
    {
        public SMTPPreset()
        {
        }

        public SMTPPreset(SMTPPreset other)
            : base(other)
        {
        }

        public string Server { get; set; }
        public int Port { get; set; }
        public bool AuthenticationRequired { get; set; }
        public string Account { get; set; }
        public bool RequiresSSL { get; set; }
        public bool RequiresTLS { get; set; }

        /// <summary>
        /// Calls base.Default first, then clears the server and account and turns off all three
        /// flags.
        /// </summary>
        public override void Default()
        {
            base.Default();
            Server = Account = string.Empty;
            // This is the base Preset's Password, which SMTPComponent reads back under the
            // "Password" key.
            Password = StoredPassword.Write(string.Empty);
            // 25 is the standard SMTP port and lies inside SMTPServerAtom's 1..65535 range.
            Port = 25;
            AuthenticationRequired = RequiresSSL = RequiresTLS = false;
        }
    }

    public class SMTPComponent : Component
    {
        public string ServerView { get { return GetView<string>("Server"); } set { SetView("Server", value); } }
        public int PortView { get { return GetView<int>("Port"); } set { SetView("Port", value); } }
        public bool AuthenticationRequiredView { get { return GetView<bool>("AuthenticationRequired"); } set { SetView("AuthenticationRequired", value); } }
        public string AccountView { get { return GetView<string>("Account"); } set { SetView("Account", value); } }
        /// <summary>
        /// Reads and writes the base Preset's Password through StoredPassword, passing this
        /// property's own name last.
        /// </summary>
        public string PasswordView { get { return StoredPassword.Get(CurrentPreset, "Password"); } set { StoredPassword.Set(this, CurrentPreset, "Password", value, "PasswordView"); } }
        public bool RequiresSSLView { get { return GetView<bool>("RequiresSSL"); } set { SetView("RequiresSSL", value); } }
    }

    /// <summary>
    /// Adds nothing to SelectionAtom; the subclass only gives the SMTP selection its own type.
    /// </summary>
    public class SMTPSelectionAtom : SelectionAtom
    {
    }

    public class SMTPServerAtom : FieldsAtom
    {
        public SMTPServerAtom()
        {
            Add("ServerView", AtomControlKind.TextBox);
            Add("PortView", AtomControlKind.Numeric).Range(1, 65535);
        }
    }

    public class AuthenticationAtom : FieldsAtom
    {
        public AuthenticationAtom()
        {
            // The check box and the two account fields form one atom; nothing in this code
            // disables the account fields when the box is unchecked.
            Add("AuthenticationRequiredView", AtomControlKind.CheckBox);
            Add("AccountView", AtomControlKind.TextBox);
            Add("PasswordView", AtomControlKind.Password);
        }
    }

    public class RequiresSSLAtom : ValueAtom
    {
        public RequiresSSLAtom() : base("RequiresSSLView", AtomControlKind.CheckBox) { }
    }
}
