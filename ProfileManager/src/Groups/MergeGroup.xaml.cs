/*
 * A NovaWork group for merge settings, set up in the same way as the advanced options group.
 * InitComponents also routes the component's ChangedValueEvent to the inherited handler and
 * subscribes the component to the shared WafGlobalInformation instance's ValuesUpdated event, so
 * the component is told when those global values change. SetEventHandlers connects the owner's
 * select, add and remove handlers to the selection atom's preset change and the header's two
 * button events.
 */
using System.Windows;
using System.Windows.Controls;
using NovaPDFComponent.MergeComponentNamespace;
using WAFramework;


namespace ProfileManager.Groups
{
    /// <summary>
    /// Interaction logic for MergeGroup.xaml
    /// </summary>
    public partial class MergeGroup : NovaWork
    {
        public MergeGroup()
        {
            InitializeComponent();
        }

        public override void InitComponents(bool enableManagement)
        {
            IsAppChanging = true;
            RootComponent = new MergeComponent();
            RootComponent.InitView();
            RootComponent.PreModifyEvent += new Component.PreModifyEventHandler(this.PreModifyHandler);
            RootComponent.PostModifyEvent += new Component.PostModifyEventHandler(this.PostModifyValue);
            RootComponent.ChangedValueEvent += new MultiValueComponent.ChangedValueEventHandler(this.ChangedValueHandler);

            WAFramework.WafGlobalInformation.Instance.ValuesUpdated += RootComponent.GlobalInformationUpdated;

            this.MergeSelectionAtom.ManageButtonVisibility = enableManagement ? Visibility.Visible : Visibility.Collapsed;
            IsAppChanging = false;
        }

        public override void SetEventHandlers(RoutedEventHandler select, RoutedEventHandler add, RoutedEventHandler remove)
        {
            MergeSelectionAtom.PresetSelectionChanged += select;
            GroupHeader.AddButtonClick += add;
            GroupHeader.RemoveButtonClick += remove;
        }
    }
}
