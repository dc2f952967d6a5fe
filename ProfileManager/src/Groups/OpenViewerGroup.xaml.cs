using System.Windows;
using NovaPDFComponent.OpenViewerComponentNamespace;
using WAFramework;

namespace ProfileManager.Groups
{
    /// <summary>
    /// Interaction logic for OpenViewerGroup.xaml: the preset's name, description and admin tools, and
    /// which file the viewer opens (the saved PDF or another).
    /// </summary>
    public partial class OpenViewerGroup : NovaWork
    {
        public OpenViewerGroup()
        {
            InitializeComponent();
        }

        public override void InitComponents(bool enableManagement)
        {
            IsAppChanging = true;
            RootComponent = new OpenViewerComponent();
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
