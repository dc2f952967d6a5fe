/*
 * A settings group that builds the image downsampling component and connects its pre-modify and
 * post-modify events to the base handlers. It has no changed-value or global-information
 * subscription. Preset management buttons appear only when management is enabled, and
 * SetEventHandlers passes preset selection and header add or remove clicks to handlers supplied by
 * the caller.
 */
using System.Windows;
using System.Windows.Controls;
using NovaPDFComponent.ImageDownsamplingComponentNamespace;

namespace ProfileManager.Groups {
    /// <summary>
    /// Interaction logic for ImageDownsamplingGroup.xaml
    /// </summary>
    public partial class ImageDownsamplingGroup : NovaWork {
        public ImageDownsamplingGroup()
            : base() {
            InitializeComponent();
        }

        public override void InitComponents(bool enableManagement) {
            // The flag stays raised while the component is created and its events are attached.
            IsAppChanging = true;

            RootComponent = new ImageDownsamplingComponent();
            RootComponent.InitView();

            RootComponent.PreModifyEvent += PreModifyHandler;
            RootComponent.PostModifyEvent += PostModifyValue;

            // Passing false collapses the manage button, so it takes no layout space.
            ImageDownsamplingSelectionAtom.ManageButtonVisibility = enableManagement ? Visibility.Visible : Visibility.Collapsed;

            IsAppChanging = false;
        }       

        public override void SetEventHandlers(RoutedEventHandler select, RoutedEventHandler add, RoutedEventHandler remove) {
            ImageDownsamplingSelectionAtom.PresetSelectionChanged += select;
            GroupHeader.AddButtonClick += add;
            GroupHeader.RemoveButtonClick += remove;
        }

    }
}
