// After-save action "send by e-mail" through an SMTP server: the server, its security and account
// (the password is Preset.Password, kept encrypted), the addresses, the message and the attachments.
using System;
using WAFramework;

namespace NovaPDFComponent.EmailSmtpComponentNamespace
{
    /// <summary>
    /// Beside the shared e-mail fields, holds the SMTP server, the port, the security flags and the
    /// account. Password is inherited from Preset.
    /// </summary>
    public class EmailSmtpPreset : Preset
    {
        public EmailSmtpPreset()
        {
        }

        public EmailSmtpPreset(EmailSmtpPreset other)
            : base(other)
        {
        }

        public string Server { get; set; }
        public int Port { get; set; }
        public bool RequiresSSL { get; set; }
        public bool RequiresTLS { get; set; }
        public bool AuthenticationRequired { get; set; }
        public string Account { get; set; }
        public string FromAddress { get; set; }
        public string ToAddress { get; set; }
        public string CCAddress { get; set; }
        public string BCCAddress { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public bool AttachPDF { get; set; }
        public bool AttachOtherFiles { get; set; }
        public string OtherFiles { get; set; }
        public bool Compress { get; set; }
        public bool ChangeExtension { get; set; }
        public string ExtensionText { get; set; }
        public bool LookupAddress { get; set; }

        public override void Default()
        {
            base.Default();
            Server = Account = string.Empty;
            // Port 25 is the standard SMTP port.
            Port = 25;
            RequiresSSL = RequiresTLS = AuthenticationRequired = false;
            // Stores the encrypted form of empty text and not raw text, so PasswordView reads it
            // back through StoredPassword.Read like any other stored password.
            Password = StoredPassword.Write(string.Empty);
            FromAddress = ToAddress = CCAddress = BCCAddress = Subject = Body = OtherFiles = ExtensionText = string.Empty;
            AttachPDF = true;
            AttachOtherFiles = Compress = ChangeExtension = LookupAddress = false;
        }
    }

    public class EmailSmtpComponent : EmailComponent
    {
        public EmailSmtpComponent()
        {
            // Fixes this component's GUID to a constant.
            GUID = new Guid("c3550d3ea6364bb8b1a79043723c1ca9");
        }

        public string ServerView { get { return GetView<string>("Server"); } set { SetView("Server", value); } }
        /// <summary>
        /// An int view, which SMTPServerAtom edits with a Numeric control.
        /// </summary>
        public int PortView { get { return GetView<int>("Port"); } set { SetView("Port", value); } }
        public bool RequiresSSLView { get { return GetView<bool>("RequiresSSL"); } set { SetView("RequiresSSL", value); } }
        public bool RequiresTLSView { get { return GetView<bool>("RequiresTLS"); } set { SetView("RequiresTLS", value); } }
        public bool AuthenticationRequiredView { get { return GetView<bool>("AuthenticationRequired"); } set { SetView("AuthenticationRequired", value); } }
        public string AccountView { get { return GetView<string>("Account"); } set { SetView("Account", value); } }
        /// <summary>
        /// The getter decrypts the current preset's Password by reflection, and gives "" when there
        /// is no current preset. The setter first compares the typed text with the decrypted value.
        /// It re-encrypts and stores only when the text differs, passing "PasswordView" as the view
        /// name.
        /// </summary>
        public string PasswordView { get { return StoredPassword.Get(CurrentPreset, "Password"); } set { StoredPassword.Set(this, CurrentPreset, "Password", value, "PasswordView"); } }
    }

    /// <summary>
    /// The server text box is labelled by "SMTPServerAtom" and the port field by "Port".
    /// </summary>
    public class SMTPServerAtom : FieldsAtom
    {
        public SMTPServerAtom()
        {
            Add("ServerView", AtomControlKind.TextBox);
            Add("PortView", AtomControlKind.Numeric);
        }
    }

    /// <summary>
    /// The check box takes the atom's own label, and the other two fields are labelled "Account"
    /// and "Password". The Password kind keeps the typed text out of view.
    /// </summary>
    public class AuthenticationAtom : FieldsAtom
    {
        public AuthenticationAtom()
        {
            Add("AuthenticationRequiredView", AtomControlKind.CheckBox);
            Add("AccountView", AtomControlKind.TextBox);
            Add("PasswordView", AtomControlKind.Password);
        }
    }

    /// <summary>
    /// Two independent check boxes, labelled "RequiresSSLAtom" and "RequiresTLS".
    /// </summary>
    public class RequiresSSLAtom : FieldsAtom
    {
        public RequiresSSLAtom()
        {
            Add("RequiresSSLView", AtomControlKind.CheckBox);
            Add("RequiresTLSView", AtomControlKind.CheckBox);
        }
    }

    /// <summary>
    /// The SMTP e-mail atoms reuse the MAPI ones by inheritance, so the MAPI atoms are the single
    /// place to change their fields.
    /// </summary>
    public class FromAddressAtom : EmailMapiComponentNamespace.FromAddressAtom { }
    public class ToAddressAtom : EmailMapiComponentNamespace.ToAddressAtom { }
    public class CCAddressAtom : EmailMapiComponentNamespace.CCAddressAtom { }
    public class BCCAddressAtom : EmailMapiComponentNamespace.BCCAddressAtom { }
    public class SubjectAtom : EmailMapiComponentNamespace.SubjectAtom { }
    public class BodyAtom : EmailMapiComponentNamespace.BodyAtom { }
    public class AttachPDFAtom : EmailMapiComponentNamespace.AttachPDFAtom { }
    public class AttachOtherFilesAtom : EmailMapiComponentNamespace.AttachOtherFilesAtom { }
    public class CompressAtom : EmailMapiComponentNamespace.CompressAtom { }
}
