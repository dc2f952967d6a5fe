/*
 * Creates an ImageWatermarksComponent as the group's root and wires its pre-modify, post-modify
 * and changed-value events to inherited handlers. It also subscribes the component to global
 * information updates. It then shows or collapses the selection atom's manage button from
 * enableManagement. SetEventHandlers later connects preset selection and the header add and remove
 * buttons to handlers supplied by the caller.
 */
using System.Windows;
using System.Windows.Controls;
using WAFramework;
using NovaPDFComponent;
using NovaPDFComponent.ImageWatermarksComponentNamespace;

namespace ProfileManager.Groups
{
    public partial class ImageWatermarksGroup : ProfileManager.NovaWork
    {
        public ImageWatermarksGroup()
        {
            InitializeComponent();
        }

        public override void InitComponents(bool enableManagement)
        {
            IsAppChanging = true;   
            
            RootComponent = new ImageWatermarksComponent();
            RootComponent.InitView();
            RootComponent.PreModifyEvent += PreModifyHandler;
            RootComponent.PostModifyEvent += PostModifyValue;
            RootComponent.ChangedValueEvent += ChangedValueHandler;
            // Subscribing to the singleton keeps this component referenced for as long as the
            // singleton lives.
            WafGlobalInformation.Instance.ValuesUpdated += RootComponent.GlobalInformationUpdated;

            // Collapsed rather than hidden, so a group opened without management reserves no space
            // for the button.
            ImageWatermarksSelectionAtom.ManageButtonVisibility = enableManagement == true ? Visibility.Visible : Visibility.Collapsed;

            IsAppChanging = false;
        }
        public override void SetEventHandlers(RoutedEventHandler select, RoutedEventHandler add, RoutedEventHandler remove)
        {
            ImageWatermarksSelectionAtom.PresetSelectionChanged += select;
            GroupHeader.AddButtonClick += add;
            GroupHeader.RemoveButtonClick += remove;
        }

        
    }
}
