/*
 * Creates a FontsComponent as the group's root and routes only its pre-modify and post-modify
 * events to the inherited handlers. It adds no changed-value or global-update subscription.
 * enableManagement decides whether the selection atom offers its manage button.
 */
using System.Windows;
using System.Windows.Controls;
using WAFramework;
using NovaPDFComponent;
using NovaPDFComponent.FontsComponentNamespace;

namespace ProfileManager.Groups
{
    public partial class FontsGroup : ProfileManager.NovaWork
    {
        public FontsGroup()
        {
            InitializeComponent();
        }

        public override void InitComponents(bool enableManagement)
        {
            IsAppChanging = true;   
           
            RootComponent = new FontsComponent();
            RootComponent.InitView();
            RootComponent.PreModifyEvent += PreModifyHandler;
            RootComponent.PostModifyEvent += PostModifyValue;

            // False collapses the button, so it takes no layout space instead of leaving a blank
            // gap.
            FontsSelectionAtom.ManageButtonVisibility = enableManagement == true ? Visibility.Visible : Visibility.Collapsed;

            IsAppChanging = false;
        }
        /// <summary>
        /// Preset changes in the fonts selection atom reach the caller's select handler, next to
        /// the header add and remove buttons.
        /// </summary>
        public override void SetEventHandlers(RoutedEventHandler select, RoutedEventHandler add, RoutedEventHandler remove)
        {
            FontsSelectionAtom.PresetSelectionChanged += select;
            GroupHeader.AddButtonClick += add;
            GroupHeader.RemoveButtonClick += remove;
        }
    }
}
