/*
 * Stores the e-mail action as a single SendAction value and shows it as three options. Each option
 * property reads true only when SendAction equals its member. Setting an option to true stores
 * that member and raises a change for all properties, so the other two options update.
 */
using System.Runtime.CompilerServices;
using WAFramework;

namespace NovaPDFComponent.SendEmailsComponentNamespace
{
    /// <summary>What the older e-mail settings do with the message (the names the import reads from older profiles).</summary>
    public enum SendEmailsAction
    {
        /// <summary>
        /// Numbered 0 to 2; OpenDefaultClient, the first, is also the preset default.
        /// </summary>
        OpenDefaultClient,
        SendDefaultClient,
        SendSmtp
    }

    /// <summary>The older e-mail settings: recipients, template and SMTP server are its references.</summary>
    public class SendEmailsPreset : Preset
    {
        public SendEmailsPreset()
        {
        }

        public SendEmailsPreset(SendEmailsPreset other)
            : base(other)
        {
        }

        public SendEmailsAction SendAction { get; set; }

        public override void Default()
        {
            base.Default();
            SendAction = SendEmailsAction.OpenDefaultClient;
        }
    }

    public class SendEmailsComponent : Component
    {
        public bool OpenActionView { get { return IsAction(SendEmailsAction.OpenDefaultClient); } set { SetAction(value, SendEmailsAction.OpenDefaultClient); } }
        public bool SendActionView { get { return IsAction(SendEmailsAction.SendDefaultClient); } set { SetAction(value, SendEmailsAction.SendDefaultClient); } }
        public bool SMTPActionView { get { return IsAction(SendEmailsAction.SendSmtp); } set { SetAction(value, SendEmailsAction.SendSmtp); } }

        private bool IsAction(SendEmailsAction action)
        {
            // False without a preset, so no option appears chosen then.
            return CurrentPreset != null && GetView<SendEmailsAction>("SendAction") == action;
        }

        private void SetAction(bool chosen, SendEmailsAction action, [CallerMemberName] string view = null)
        {
            // A false value is ignored, so an option is cleared only by choosing another one. For
            // example, SMTPActionView = true stores SendSmtp, and OpenActionView then reads false.
            if (chosen)
            {
                // CallerMemberName fills view with the calling property's name, such as
                // "SMTPActionView".
                SetView("SendAction", action, view);
                // The empty name marks every property as changed, so all three options are read
                // again.
                OnPropertyChanged(string.Empty);
            }
        }
    }

    public class SendEmailSelectionAtom : SelectionAtom
    {
    }

    public class OpenActionAtom : OptionAtom
    {
        public OpenActionAtom() : base("OpenActionView") { }
    }

    public class SendActionAtom : OptionAtom
    {
        public SendActionAtom() : base("SendActionView") { }
    }

    public class SMTPActionAtom : OptionAtom
    {
        public SMTPActionAtom() : base("SMTPActionView") { }
    }
}
