/*
 * Creates the page's root component and routes its pre-modify, post-modify and changed-value
 * events to the page's handlers. It subscribes the component to the shared global values, and
 * hands the header's add and remove clicks to the window's handlers.
 */
using System.Windows;
using NovaPDFComponent.DocumentInfoComponentNamespace;
using WAFramework;

namespace ProfileManager.Groups
{
    /// <summary>
    /// Interaction logic for DocumentInfoGroup.xaml: the preset's name, description and admin tools,
    /// and the document information the PDF carries.
    /// </summary>
    public partial class DocumentInfoGroup : NovaWork
    {
        public DocumentInfoGroup()
        {
            InitializeComponent();
        }

        public override void InitComponents(bool enableManagement)
        {
            IsAppChanging = true;
            RootComponent = new DocumentInfoComponent();
            RootComponent.InitView();
            RootComponent.PreModifyEvent += PreModifyHandler;
            RootComponent.PostModifyEvent += PostModifyValue;
            RootComponent.ChangedValueEvent += ChangedValueHandler;
            // The component gets the main window through this event. Start-up stores the window in
            // the global values and fires OnValuesUpdated only after its loop has initialised the
            // pages, so subscribing here is early enough.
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
