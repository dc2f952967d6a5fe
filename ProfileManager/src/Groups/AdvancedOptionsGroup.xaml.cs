/*
 * A NovaWork group for advanced options. InitComponents creates an AdvancedOptionsComponent,
 * builds its view, routes its pre- and post-modify events to the inherited handlers, and shows the
 * selection atom's manage button only when management is enabled, with IsAppChanging held true for
 * the whole setup. SetEventHandlers connects the owner's select, add and remove handlers to the
 * selection atom's preset change and the header's two button events.
 */
using System.Windows;
using System.Windows.Controls;
using NovaPDFComponent.AdvancedOptionsComponentNamespace;
using System.Windows.Forms;
using WAFramework;
using System.Windows.Threading;
using System.Windows.Markup;
using System.Runtime.CompilerServices;

namespace ProfileManager.Groups
{
    /// <summary>
    /// Interaction logic for AdvancedOptionsGroup.xaml
    /// </summary>
    public partial class AdvancedOptionsGroup : NovaWork
    {
        public AdvancedOptionsGroup()
        {
            InitializeComponent();
        }

        public override void InitComponents(bool enableManagement)
        {
            IsAppChanging = true;
            RootComponent = new AdvancedOptionsComponent();
            RootComponent.InitView();
            RootComponent.PreModifyEvent += new Component.PreModifyEventHandler(this.PreModifyHandler);
            RootComponent.PostModifyEvent += new Component.PostModifyEventHandler(this.PostModifyValue);

            this.AdvancedOptionsSelectionAtom.ManageButtonVisibility = enableManagement ? Visibility.Visible : Visibility.Collapsed;
            IsAppChanging = false;
        }

        public override void SetEventHandlers(RoutedEventHandler select, RoutedEventHandler add, RoutedEventHandler remove)
        {
            AdvancedOptionsSelectionAtom.PresetSelectionChanged += select;
            GroupHeader.AddButtonClick += add;
            GroupHeader.RemoveButtonClick += remove;
        }
    }
}
