/*
 * A settings group that builds the after-save action component and hooks its pre-modify,
 * changed-value and post-modify events to the base handlers. It also subscribes the component to
 * shared global-information updates. Preset management buttons are shown only when management is
 * enabled. SetEventHandlers sends preset selection and header add or remove clicks to handlers
 * supplied by the caller.
 */
using System.Windows;
using System.Windows.Controls;
using WAFramework;
using NovaPDFComponent.AfterSaveActionComponentNamespace;

namespace ProfileManager.Groups {
    /// <summary>
    /// Interaction logic for AfterSaveActionGroup.xaml
    /// </summary>
    public partial class AfterSaveActionGroup : NovaWork {
        public AfterSaveActionGroup()
            : base() {
            InitializeComponent();
        }

        public override void InitComponents(bool enableManagement) {
            // The flag stays raised through the whole setup, including InitView and the event
            // wiring.
            IsAppChanging = true;

            RootComponent = new AfterSaveActionComponent();
            RootComponent.InitView();

            RootComponent.PreModifyEvent += PreModifyHandler;
            RootComponent.ChangedValueEvent += ChangedValueHandler;
            RootComponent.PostModifyEvent += PostModifyValue;

            // Each call adds another subscription on the shared singleton, so a second
            // InitComponents call leaves the earlier component subscribed as well.
            WafGlobalInformation.Instance.ValuesUpdated += RootComponent.GlobalInformationUpdated;

            // When management is disabled, the button is collapsed and takes no layout space.
            AfterSaveActionSelectionAtom.ManageButtonVisibility = enableManagement ? Visibility.Visible : Visibility.Collapsed;

            IsAppChanging = false;
        }

        public override void SetEventHandlers(RoutedEventHandler select, RoutedEventHandler add, RoutedEventHandler remove) {
            AfterSaveActionSelectionAtom.PresetSelectionChanged += select;
            GroupHeader.AddButtonClick += add;
            GroupHeader.RemoveButtonClick += remove;
        }
    }
}
