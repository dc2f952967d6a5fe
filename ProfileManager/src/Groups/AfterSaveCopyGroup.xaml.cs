/*
 * A settings group that builds the after-save copy component and connects its modify and
 * changed-value events to the base handlers and to shared global-information updates. It has no
 * preset selection control, so it ignores enableManagement and the selection handler.
 */
using System.Windows;
using System.Windows.Controls;
using WAFramework;
using NovaPDFComponent.AfterSaveCopyComponentNamespace;

namespace ProfileManager.Groups {
    /// <summary>
    /// Interaction logic for AfterSaveCopyGroup.xaml
    /// </summary>
    public partial class AfterSaveCopyGroup : NovaWork {
        public AfterSaveCopyGroup()
            : base() {
            InitializeComponent();
        }

        public override void InitComponents(bool enableManagement) {
            
            // The flag stays raised for the whole setup.
            IsAppChanging = true;
            
            RootComponent = new AfterSaveCopyComponent();
            
            RootComponent.InitView();

            
            RootComponent.PreModifyEvent += PreModifyHandler;
            RootComponent.PostModifyEvent += PostModifyValue;
            RootComponent.ChangedValueEvent += ChangedValueHandler;
           
            // Each call adds one more subscription on the shared singleton.
            WafGlobalInformation.Instance.ValuesUpdated += RootComponent.GlobalInformationUpdated;
            
            IsAppChanging = false;
        
        }

        /// <summary>
        /// Only the header add and remove clicks are wired, because this group has no selection
        /// control to attach the select handler to.
        /// </summary>
        public override void SetEventHandlers(RoutedEventHandler select, RoutedEventHandler add, RoutedEventHandler remove) {
            GroupHeader.AddButtonClick += add;
            GroupHeader.RemoveButtonClick += remove;
        }
    }
}
