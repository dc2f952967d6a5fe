/*
 * Builds the page's root component and wires it up. Its modify and change events reach the page's
 * handlers, its global-values handler follows every update of the shared values, and the header's
 * add and remove buttons call the window's handlers.
 */
using System.Windows;
using NovaPDFComponent.LinksComponentNamespace;
using WAFramework;

namespace ProfileManager.Groups
{
    /// <summary>
    /// Interaction logic for LinksGroup.xaml: the preset's name, description and admin tools (the
    /// component has no atoms of its own).
    /// </summary>
    public partial class LinksGroup : NovaWork
    {
        public LinksGroup()
        {
            InitializeComponent();
        }

        public override void InitComponents(bool enableManagement)
        {
            IsAppChanging = true;
            RootComponent = new LinksComponent();
            // The component's view is set up before any handler is attached, so any event raised
            // during InitView finds no subscriber yet.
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
