/*
 * Hosts the overlays component in a NovaWork group. InitComponents creates the component, builds
 * its view, forwards its modify and change events to the inherited handlers and subscribes it to
 * global value updates. It then shows or collapses the manage button according to
 * enableManagement. SetEventHandlers attaches the caller's select, add and remove handlers to the
 * preset selection and the group header.
 */
using System.Windows;
using WAFramework;

namespace ProfileManager.Groups
{
    /// <summary>
    /// Interaction logic for OverlaysGroup.xaml
    /// </summary>
    public partial class OverlaysGroup : NovaWork
    {
        public OverlaysGroup()
            : base()
        {
            InitializeComponent();
        }

        public override void InitComponents(bool enableManagement)
        {
            IsAppChanging = true;
            RootComponent = new NovaPDFComponent.OverlaysComponentNamespace.OverlaysComponent();
            RootComponent.InitView();
            RootComponent.PreModifyEvent += PreModifyHandler;
            RootComponent.PostModifyEvent += PostModifyValue;
            RootComponent.ChangedValueEvent += ChangedValueHandler;
            WafGlobalInformation.Instance.ValuesUpdated += RootComponent.GlobalInformationUpdated;
            ((NovaPDFComponent.OverlaysComponentNamespace.OverlaysSelectionAtom)RootComponent.Selection).ManageButtonVisibility = enableManagement ? Visibility.Visible : Visibility.Collapsed;
            IsAppChanging = false;
            

        }

        
        public override void SetEventHandlers(RoutedEventHandler select, RoutedEventHandler add, RoutedEventHandler remove)
        {
            // Every call adds the handlers again, so repeated calls make one event invoke the same
            // handler more than once.
            OverlaysSelectionAtom.PresetSelectionChanged += select;
            GroupHeader.AddButtonClick += add;
            GroupHeader.RemoveButtonClick += remove;
        }
    }
}
