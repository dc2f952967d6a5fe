/*
 * Hosts the email SMTP settings component inside a NovaWork group. InitComponents creates the
 * component, builds its view and forwards its pre-modify, post-modify and changed-value events to
 * the inherited handlers. SetEventHandlers routes the header's add and remove clicks to the
 * caller's handlers. The select handler and the enableManagement flag are not used here.
 */
using System.Windows;
using WAFramework;

namespace ProfileManager.Groups
{
    /// <summary>
    /// Interaction logic for EmailSmtpGroup.xaml
    /// </summary>
    public partial class EmailSmtpGroup : NovaWork
    {
        public EmailSmtpGroup()
            : base()
        {
            InitializeComponent();
        }

        public override void InitComponents(bool enableManagement)
        {
            // IsAppChanging is raised before the component is created and lowered only after all
            // of its subscriptions are in place.
            IsAppChanging = true;
            RootComponent = new NovaPDFComponent.EmailSmtpComponentNamespace.EmailSmtpComponent();
            RootComponent.InitView();
            RootComponent.PreModifyEvent += PreModifyHandler;
            RootComponent.PostModifyEvent += PostModifyValue;
            RootComponent.ChangedValueEvent += ChangedValueHandler;
            // The global ValuesUpdated event now holds a reference to this component, so each
            // further call to InitComponents adds another subscriber.
            WafGlobalInformation.Instance.ValuesUpdated += RootComponent.GlobalInformationUpdated;
            IsAppChanging = false;

        }

        public override void SetEventHandlers(RoutedEventHandler select, RoutedEventHandler add, RoutedEventHandler remove)
        {
            GroupHeader.AddButtonClick += add;
            GroupHeader.RemoveButtonClick += remove;

        }
    }
}
