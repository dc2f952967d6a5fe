/*
 * A settings group that builds the content compression component and connects only its pre-modify
 * and post-modify events to the base handlers. Unlike the after-save groups, it does not listen
 * for changed values or global-information updates. Management buttons are visible only when
 * management is enabled, and SetEventHandlers routes preset selection and header clicks to the
 * caller.
 */
using System.Windows;
using System.Windows.Controls;
using NovaPDFComponent.ContentCompressionComponentNamespace;

namespace ProfileManager.Groups {
    /// <summary>
    /// Interaction logic for ContentCompressionGroup.xaml
    /// </summary>
    public partial class ContentCompressionGroup : NovaWork {
        public ContentCompressionGroup()
            : base() {
            InitializeComponent();
        }

        public override void InitComponents(bool enableManagement) {
            // The flag stays raised while the component is built and wired.
            IsAppChanging = true;

            RootComponent = new ContentCompressionComponent();
            RootComponent.InitView();

            RootComponent.PreModifyEvent += PreModifyHandler;
            RootComponent.PostModifyEvent += PostModifyValue;

            // Passing false collapses the manage button, so it takes no layout space.
            ContentCompressionSelectionAtom.ManageButtonVisibility = enableManagement ? Visibility.Visible : Visibility.Collapsed;

            IsAppChanging = false;
        }

        public override void SetEventHandlers(RoutedEventHandler select, RoutedEventHandler add, RoutedEventHandler remove) {
            ContentCompressionSelectionAtom.PresetSelectionChanged += select;
            GroupHeader.AddButtonClick += add;
            GroupHeader.RemoveButtonClick += remove;
        }

    }
}
