/*
 * Sets up the bookmarks settings group. InitComponents creates its BookmarksComponent, wires the
 * component's modify and change events to the base handlers and to global updates, and then sets
 * the visibility of two atoms. SetEventHandlers connects the caller's select, add and remove
 * handlers.
 */
using System.Windows;
using System.Windows.Controls;
using WAFramework;
using NovaPDFComponent.BookmarksComponentNamespace;
using Ops;

namespace ProfileManager.Groups
{
    /// <summary>
    /// Interaction logic for BookmarksGroup.xaml
    /// </summary>
    public partial class BookmarksGroup : NovaWork
    {
        public BookmarksGroup()
        {
            InitializeComponent();
        }
        #region Init Component
        public override void InitComponents(bool enableManagement)
        {
            // IsAppChanging is true only while the component is created and wired. It is false
            // again before the warning's visibility is computed.
            IsAppChanging = true;

            RootComponent = new BookmarksComponent();
            RootComponent.InitView();
            RootComponent.PreModifyEvent += PreModifyHandler;
            RootComponent.PostModifyEvent += PostModifyValue;
            RootComponent.ChangedValueEvent += ChangedValueHandler;

            // A new subscription is added on each call, so calling InitComponents twice leaves
            // both components subscribed to the global singleton.
            WafGlobalInformation.Instance.ValuesUpdated += new WafGlobalEventHandler(RootComponent.GlobalInformationUpdated);

            IsAppChanging = false;

            // The warning shows when any of pdfWord, pdfExcel or pdfPowerpoint reads "1". In
            // remote mode the key is read from App.FilesPath, otherwise null is passed as the
            // path.
            WarningAtom.Visibility=(UtilOps.GetKey(App.OEMID, "pdfWord", FileType.Binary, App.Remote?App.FilesPath:null, false)=="1" ||
              UtilOps.GetKey(App.OEMID, "pdfExcel", FileType.Binary, App.Remote?App.FilesPath:null, false)=="1" ||
              UtilOps.GetKey(App.OEMID, "pdfPowerpoint", FileType.Binary, App.Remote?App.FilesPath:null, false)=="1")?Visibility.Visible:Visibility.Collapsed;
            BookmarksSelectionAtom.ManageButtonVisibility = enableManagement ? Visibility.Visible : Visibility.Collapsed;
            
        }
        #endregion
        #region Implementation
        public override void SetEventHandlers(RoutedEventHandler select, RoutedEventHandler add, RoutedEventHandler remove)
        {
            BookmarksSelectionAtom.PresetSelectionChanged += select;
            GroupHeader.AddButtonClick += add;
            GroupHeader.RemoveButtonClick += remove;
        }

        #endregion
    }
}
