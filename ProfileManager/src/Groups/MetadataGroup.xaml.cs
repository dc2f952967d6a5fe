/*
 * Hosts the metadata component in a NovaWork group. InitComponents creates the component, builds
 * its view, forwards its modify and change events to the inherited handlers and subscribes it to
 * global value updates. It then sets the manage button's visibility from enableManagement.
 * SetEventHandlers connects preset selection and the header's add and remove clicks to the
 * caller's handlers.
 */
using System.Windows;
using WAFramework;

namespace ProfileManager.Groups
{
    /// <summary>
    /// Interaction logic for MetadataGroup.xaml
    /// </summary>
    public partial class MetadataGroup : NovaWork
    {

        public MetadataGroup()
            : base()
        {
            InitializeComponent();
        }

        public override void InitComponents(bool enableManagement)
        {
            IsAppChanging = true;
            RootComponent = new NovaPDFComponent.MetadataComponentNamespace.MetadataComponent();
            RootComponent.InitView();
            RootComponent.PreModifyEvent += PreModifyHandler;
            RootComponent.PostModifyEvent += PostModifyValue;
            RootComponent.ChangedValueEvent += ChangedValueHandler;
            WafGlobalInformation.Instance.ValuesUpdated += RootComponent.GlobalInformationUpdated;
            ((NovaPDFComponent.MetadataComponentNamespace.MetadataSelectionAtom)RootComponent.Selection).ManageButtonVisibility = enableManagement ? Visibility.Visible : Visibility.Collapsed;
            IsAppChanging = false;
        }

        public override void SetEventHandlers(RoutedEventHandler select, RoutedEventHandler add, RoutedEventHandler remove)
        {
            // Handlers are attached with +=, so calling this method twice makes each selection or
            // click run its handler twice.
            MetadataSelectionAtom.PresetSelectionChanged += select;
            GroupHeader.AddButtonClick += add;
            GroupHeader.RemoveButtonClick += remove;
        }



    }
}
