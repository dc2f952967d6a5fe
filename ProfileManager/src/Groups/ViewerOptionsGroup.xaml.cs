/*
 * Sets up the viewer-options group. InitComponents makes a ViewerOptionsComponent the root
 * component, calls its InitView, and routes its pre- and post-modify events to this group's
 * handlers. It shows the preset manage button only when management is enabled. SetEventHandlers
 * lets the owner hook preset selection changes and the header's add and remove clicks.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using WAFramework;
using NovaPDFComponent;
using NovaPDFComponent.ViewerOptionsComponentNamespace;

namespace ProfileManager.Groups
{
    /// <summary>
    /// Interaction logic for ViewerOptionsGroup.xaml
    /// </summary>
    public partial class ViewerOptionsGroup : NovaWork
    {
        public ViewerOptionsGroup()
        {
            InitializeComponent();
        }

        public override void InitComponents(bool enableManagement)
        {
            // The flag stays raised through component creation, handler wiring and the visibility
            // change, and is lowered only as the last step.
            IsAppChanging = true;

            RootComponent = new ViewerOptionsComponent();
            RootComponent.InitView();
            RootComponent.PreModifyEvent += new Component.PreModifyEventHandler(this.PreModifyHandler);
            RootComponent.PostModifyEvent += new Component.PostModifyEventHandler(this.PostModifyValue);

            ViewerOptionsSelectionAtom.ManageButtonVisibility = enableManagement ? Visibility.Visible : Visibility.Collapsed;

            IsAppChanging = false;
        }

        public override void SetEventHandlers(System.Windows.RoutedEventHandler select, System.Windows.RoutedEventHandler add, System.Windows.RoutedEventHandler remove)
        {
            this.ViewerOptionsSelectionAtom.PresetSelectionChanged += select;
            this.GroupHeader.AddButtonClick += add;
            this.GroupHeader.RemoveButtonClick += remove;
        }
    }
}
