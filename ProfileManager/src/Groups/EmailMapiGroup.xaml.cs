/*
 * Wraps an e-mail MAPI component in a profile group view: the constructor loads the XAML layout,
 * InitComponents creates the component as the group's root and subscribes the group's modify and
 * change handlers, and SetEventHandlers hooks the header's add and remove buttons to
 * caller-supplied handlers.
 */
using System.Windows;
using System.Windows.Controls;
using NovaPDFComponent;
using WAFramework;

namespace ProfileManager.Groups
{
    /// <summary>
    /// Interaction logic for EmailMapiGroup.xaml
    /// </summary>
    public partial class EmailMapiGroup : NovaWork
    {
        public EmailMapiGroup()
        {
            InitializeComponent();
        }

        public override void InitComponents(bool enableManagement)
        {
            NovaPDFComponent.EmailMapiComponentNamespace.EmailMapiComponent component;
            // The flag is set for the whole creation and wiring and cleared only once all
            // subscriptions are in place.
            IsAppChanging = true;

            this.RootComponent = component = new NovaPDFComponent.EmailMapiComponentNamespace.EmailMapiComponent();
            component.InitView();
            component.PreModifyEvent += this.PreModifyHandler;
            component.PostModifyEvent += new Component.PostModifyEventHandler(PostModifyValue);
            component.ChangedValueEvent += this.ChangedValueHandler;

            // Link the component into the global information so it will be informed when the values change
            WafGlobalInformation.Instance.ValuesUpdated += new WafGlobalEventHandler(component.GlobalInformationUpdated);

            IsAppChanging = false;
        }

        public override void SetEventHandlers(
            System.Windows.RoutedEventHandler select,
            System.Windows.RoutedEventHandler add,
            System.Windows.RoutedEventHandler remove)
        {
            // These are += subscriptions, so calling this method again attaches the same handlers
            // a second time.
            GroupHeader.AddButtonClick += add;
            GroupHeader.RemoveButtonClick += remove;
        }
    }
}
