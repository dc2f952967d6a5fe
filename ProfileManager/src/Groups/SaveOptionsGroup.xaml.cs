/*
 * Builds a SaveOptionsComponent as the group's root component, hooks its modify, refresh and
 * change events plus the global ValuesUpdated event, and sets the preset manage button's
 * visibility. SetEventHandlers then routes preset selection and header add/remove clicks to
 * handlers supplied by the caller.
 */
using System.Windows;
using System.Windows.Controls;
using NovaPDFComponent;
using NovaPDFComponent.SaveOptionsComponentNamespace;
using WAFramework;


namespace ProfileManager.Groups
{
    public partial class SaveOptionsGroup : NovaWork
    {
        public SaveOptionsGroup()
        {
            InitializeComponent();
        }

        public override void InitComponents(bool enableManagement)
        {
            // Kept true through all of the setup below and cleared only at the end.
            IsAppChanging = true;

            RootComponent = new SaveOptionsComponent();
            RootComponent.InitView();
            RootComponent.PreModifyEvent += new Component.PreModifyEventHandler(PreModifyHandler);
            RootComponent.PostModifyEvent += new Component.PostModifyEventHandler(this.PostModifyValue);
            RootComponent.Refresh += new Component.RefreshHandler(LocationAtom.RefreshHandlerImpl);
            RootComponent.ChangedValueEvent += new Component.ChangedValueEventHandler(ChangedValueHandler);
            // Each call to InitComponents adds another subscription to the global event, which is
            // not removed here.
            WafGlobalInformation.Instance.ValuesUpdated += new WAFramework.WafGlobalEventHandler(RootComponent.GlobalInformationUpdated);

            // True shows the manage button; false collapses it, so it takes no layout space.
            SaveOptionsSelectionAtom.ManageButtonVisibility = (enableManagement == true) ? Visibility.Visible : Visibility.Collapsed;

            IsAppChanging = false;
        }

        public override void SetEventHandlers(RoutedEventHandler select, RoutedEventHandler add, RoutedEventHandler remove)
        {
            // The handlers are added with +=, so calling this twice attaches each one twice.
            SaveOptionsSelectionAtom.PresetSelectionChanged += new RoutedEventHandler(select);
            GroupHeader.AddButtonClick += new RoutedEventHandler(add);
            GroupHeader.RemoveButtonClick += new RoutedEventHandler(remove);
        }
    }
}
