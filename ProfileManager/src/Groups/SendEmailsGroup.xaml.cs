/*
 * Configures the send-emails group, which holds three subgroups. InitComponents first records
 * entries for recipient, template and SMTP in _childrenData, each giving the subgroup's type, the
 * name of its stack panel and a localized title. It then creates a SendEmailsComponent as
 * RootComponent and routes its modify events to the inherited handlers. It also sets the manage
 * button's visibility, and SetEventHandlers wires the caller's select, add and remove handlers.
 */
using System.Windows;
using System.Windows.Controls;
using NovaPDFComponent;
using NovaPDFComponent.SendEmailsComponentNamespace;
using WAFramework;


namespace ProfileManager.Groups
{
	/// <summary>
	/// Interaction logic for SendEmailsGroup.xaml.
	/// </summary>
	public partial class SendEmailsGroup : NovaWork
	{
		public SendEmailsGroup()
		{
			this.InitializeComponent();
		}

        public override void InitComponents(bool enableManagement)
        {
            // IsAppChanging remains true while the child entries and root component are set up.
            IsAppChanging = true;

            // The GroupType, StackPanelName and GroupName set here pair each subgroup class with
            // its stack panel and display title.
            _childrenData.Add("email recipient", new SubGroupData()
            {
                GroupType = typeof(EmailRecipientsGroup),
                StackPanelName = "EmailRecipientsPanel",
                GroupName = App._resources["EmailRecipientName"].ToString()
            });  
              
            _childrenData.Add("email template", new SubGroupData()
            {
                GroupType = typeof(EmailsGroup),
                StackPanelName = "EmailsPanel",
                GroupName = App._resources["EmailTemplateName"].ToString()
            });

            _childrenData.Add("smtp", new SubGroupData()
            {
                GroupType = typeof(SMTPGroup),
                StackPanelName = "SMTPPanel",
                GroupName = App._resources["SMTPName"].ToString()
            });

            RootComponent = new SendEmailsComponent();
            RootComponent.InitView();

            RootComponent.PreModifyEvent += PreModifyHandler;
            RootComponent.PostModifyEvent += PostModifyValue;

            // The manage button is visible only when enableManagement is true; otherwise it is
            // collapsed and takes no layout space.
            SendEmailSelectionAtom.ManageButtonVisibility = (enableManagement) ? Visibility.Visible : Visibility.Collapsed;
            IsAppChanging = false;
        }

        public override void SetEventHandlers(RoutedEventHandler select, RoutedEventHandler add, RoutedEventHandler remove)
        {
            SendEmailSelectionAtom.PresetSelectionChanged += select;
            GroupHeader.AddButtonClick += add;
            GroupHeader.RemoveButtonClick += remove;
        }

    }   
}
