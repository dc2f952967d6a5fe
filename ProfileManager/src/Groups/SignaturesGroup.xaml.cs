/*
 * Creates the page's root component and subscribes the page's modify and change handlers and the
 * component's global-values handler to their events. It then passes the header's add and remove
 * clicks to the handlers the window supplies.
 */
using System.Windows;
using NovaPDFComponent.SignaturesComponentNamespace;
using WAFramework;

namespace ProfileManager.Groups
{
    /// <summary>
    /// Interaction logic for SignaturesGroup.xaml: the preset's name, description and admin tools,
    /// and the certificate file that signs.
    /// </summary>
    public partial class SignaturesGroup : NovaWork
    {
        public SignaturesGroup()
        {
            InitializeComponent();
        }

        public override void InitComponents(bool enableManagement)
        {
            IsAppChanging = true;
            RootComponent = new SignaturesComponent();
            RootComponent.InitView();
            RootComponent.PreModifyEvent += PreModifyHandler;
            RootComponent.PostModifyEvent += PostModifyValue;
            RootComponent.ChangedValueEvent += ChangedValueHandler;
            WafGlobalInformation.Instance.ValuesUpdated += RootComponent.GlobalInformationUpdated;
            IsAppChanging = false;
        }

        /// <summary>
        /// The window supplies these handlers. From here on, the header's buttons call them
        /// directly, without going through the page.
        /// </summary>
        public override void SetEventHandlers(RoutedEventHandler select, RoutedEventHandler add, RoutedEventHandler remove)
        {
            GroupHeader.AddButtonClick += add;
            GroupHeader.RemoveButtonClick += remove;
        }
    }
}
