/*
 * Creates the page's root component and joins it to the page: its modify and change events go to
 * handlers set on the page beforehand, and the shared global values reach it through their update
 * event. The header's add and remove clicks go to the handlers the window passes in.
 */
using System.Windows;
using NovaPDFComponent.BordersComponentNamespace;
using WAFramework;

namespace ProfileManager.Groups
{
    /// <summary>
    /// Interaction logic for BordersGroup.xaml: the preset's name, description and admin tools (the
    /// component has no atoms of its own).
    /// </summary>
    public partial class BordersGroup : NovaWork
    {
        public BordersGroup()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Start-up calls this once per view, after it has set PreModifyHandler and
        /// ChangedValueHandler. A += with a null delegate adds nothing, so handlers assigned after
        /// this call would never be attached.
        /// </summary>
        public override void InitComponents(bool enableManagement)
        {
            IsAppChanging = true;
            RootComponent = new BordersComponent();
            RootComponent.InitView();
            RootComponent.PreModifyEvent += PreModifyHandler;
            RootComponent.PostModifyEvent += PostModifyValue;
            RootComponent.ChangedValueEvent += ChangedValueHandler;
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
