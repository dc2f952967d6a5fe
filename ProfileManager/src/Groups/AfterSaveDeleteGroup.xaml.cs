/*
 * Code-behind for a WPF group that hosts an after-save delete component. InitComponents creates
 * the component and builds its view. It then routes the component's pre-modify, post-modify and
 * changed-value events to the group's handlers, and subscribes the component to global value
 * updates. SetEventHandlers connects the header's add and remove buttons.
 */
using System.Windows;
using WAFramework;

namespace ProfileManager.Groups
{
    /// <summary>
    /// Interaction logic for AfterSaveDeleteGroup.xaml
    /// </summary>
    public partial class AfterSaveDeleteGroup
    {
        public AfterSaveDeleteGroup()
        {
            InitializeComponent();
        }

        public override void InitComponents(bool enableManagement)
        {
            // IsAppChanging is set before the component is built and subscribed, and cleared only
            // after the last subscription.
            IsAppChanging = true;
            RootComponent = new NovaPDFComponent.AfterSaveDeleteComponentNamespace.AfterSaveDeleteComponent();            
            RootComponent.InitView();

            RootComponent.PreModifyEvent += PreModifyHandler;
            RootComponent.PostModifyEvent += PostModifyValue;
            RootComponent.ChangedValueEvent += ChangedValueHandler;
            // The singleton now holds a reference to this component, so each call to
            // InitComponents adds another subscriber.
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
