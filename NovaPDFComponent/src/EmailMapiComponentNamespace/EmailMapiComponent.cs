// After-save action "send by e-mail" through the user's e-mail program (MAPI): what the program does
// with the message, the addresses, the message and the attachments. The e-mail atoms are written
// here once; the other e-mail namespaces derive theirs from them.
using System;
using System.Windows;
using System.Windows.Controls;
using WAFramework;

namespace NovaPDFComponent.EmailMapiComponentNamespace
{
    /// <summary>
    /// What the e-mail program does with the message. Each value is labelled by the resource
    /// "SendEmailAction_" plus its name, for example "SendEmailAction_SaveToDraft".
    /// </summary>
    public enum SendEmailAction
    {
        LaunchClient,
        WithSendingOptions,
        SaveToDraft,
        Recipient,
        PerformSendWithoutQuit
    }

    /// <summary>
    /// Holds the same e-mail fields that EmailComponent's views read, plus SendAction.
    /// </summary>
    public class EmailMapiPreset : Preset
    {
        public EmailMapiPreset()
        {
        }

        public EmailMapiPreset(EmailMapiPreset other)
            : base(other)
        {
        }

        public SendEmailAction SendAction { get; set; }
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

        /// <summary>
        /// A new preset opens the message in the e-mail program with the PDF attached. Every text
        /// is empty and every other option is off.
        /// </summary>
        public override void Default()
        {
            base.Default();
            SendAction = SendEmailAction.LaunchClient;
            FromAddress = ToAddress = CCAddress = BCCAddress = Subject = Body = OtherFiles = ExtensionText = string.Empty;
            AttachPDF = true;
            AttachOtherFiles = Compress = ChangeExtension = LookupAddress = false;
        }
    }

    public class EmailMapiComponent : EmailComponent
    {
        public EmailMapiComponent()
        {
            // Fixes this component's GUID to a constant.
            GUID = new Guid("dc0a340984c74a02bad612d522ada14e");
        }

        /// <summary>
        /// OpenActionView is computed from SendAction, so changing the action also raises its
        /// change notification. Otherwise a bound check box would keep showing the old state.
        /// </summary>
        public SendEmailAction SendActionView
        {
            get { return GetView<SendEmailAction>("SendAction"); }
            set
            {
                SetView("SendAction", value);
                OnPropertyChanged("OpenActionView");
            }
        }

        /// <summary>True when the e-mail program only opens the message (LaunchClient); false sends it to the recipients.</summary>
        public bool OpenActionView
        {
            // Only LaunchClient counts as open. SaveToDraft, for example, reads as false.
            get { return SendActionView == SendEmailAction.LaunchClient; }
            set
            {
                // Setting the current value does nothing. For example, with SaveToDraft selected,
                // setting false keeps SaveToDraft instead of replacing it with Recipient.
                if (value != OpenActionView)
                {
                    // The check box can only tell open from send. Clearing it always chooses
                    // Recipient, and ticking it always chooses LaunchClient.
                    SetView("SendAction", value ? SendEmailAction.LaunchClient : SendEmailAction.Recipient);
                    // Notifies the combo box bound to SendActionView, because both atoms edit the
                    // same preset value.
                    OnPropertyChanged("SendActionView");
                }
            }
        }
    }

    /// <summary>
    /// OpenActionAtom (a check box) and SendActionAtom (a combo box) are two editors of the single
    /// SendAction value.
    /// </summary>
    public class OpenActionAtom : PropertyAtom { public OpenActionAtom() : base("OpenActionView", AtomControlKind.CheckBox) { } }
    public class SendActionAtom : ValueAtom { public SendActionAtom() : base("SendActionView", AtomControlKind.ComboBox) { ChooseFrom(typeof(SendEmailAction)); } }
    public class FromAddressAtom : PropertyAtom { public FromAddressAtom() : base("FromAddressView", AtomControlKind.TextBox) { } }
    public class ToAddressAtom : PropertyAtom { public ToAddressAtom() : base("ToAddressView", AtomControlKind.TextBox) { } }
    public class CCAddressAtom : PropertyAtom { public CCAddressAtom() : base("CCAddressView", AtomControlKind.TextBox) { } }
    public class BCCAddressAtom : PropertyAtom { public BCCAddressAtom() : base("BCCAddressView", AtomControlKind.TextBox) { } }
    public class SubjectAtom : PropertyAtom { public SubjectAtom() : base("SubjectView", AtomControlKind.TextBox) { } }
    public class AttachPDFAtom : PropertyAtom { public AttachPDFAtom() : base("AttachPDFView", AtomControlKind.CheckBox) { } }
    public class LookupAddressAtom : PropertyAtom { public LookupAddressAtom() : base("LookupAddressView", AtomControlKind.CheckBox) { } }

    public class BodyAtom : PropertyAtom
    {
        public BodyAtom()
            : base("BodyView", AtomControlKind.TextBox)
        {
            // The cast holds because the atom was built with AtomControlKind.TextBox. The settings
            // make the body a wrapping, multi-line text that accepts Enter.
            TextBox text = (TextBox)ValueControl;
            text.AcceptsReturn = true;
            text.TextWrapping = TextWrapping.Wrap;
            text.MinHeight = 60;
        }
    }

    /// <summary>Other files to attach (the list of paths) when the check box is on.</summary>
    public class AttachOtherFilesAtom : FieldsAtom
    {
        public AttachOtherFilesAtom()
        {
            // The check box is labelled by the atom's own resource, "AttachOtherFilesAtom".
            Add("AttachOtherFilesView", AtomControlKind.CheckBox);
            // The text box is labelled "OtherFiles", which is its view name without "View".
            Add("OtherFilesView", AtomControlKind.TextBox);
        }
    }

    /// <summary>Attachments zipped, the zip optionally given another extension.</summary>
    public class CompressAtom : FieldsAtom
    {
        public CompressAtom()
        {
            // The labels are "CompressAtom", then "ChangeExtension" and "ExtensionText", from the
            // view names without "View".
            Add("CompressView", AtomControlKind.CheckBox);
            Add("ChangeExtensionView", AtomControlKind.CheckBox);
            Add("ExtensionTextView", AtomControlKind.TextBox);
        }
    }
}
