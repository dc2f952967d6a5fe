/*
 * Sets up the SFTP settings group the same way BookmarksGroup does. InitComponents creates an
 * SFTPComponent and hooks its events to the base handlers and to global updates, with
 * IsAppChanging raised only during that setup.
 */
using System.Windows;
using System.Windows.Controls;
using WAFramework;
using NovaPDFComponent.SFTPComponentNamespace;

namespace ProfileManager.Groups
{
    /// <summary>
    /// Interaction logic for SFTPGroup.xaml
    /// </summary>
    public partial class SFTPGroup : NovaWork
    {
        public SFTPGroup()
        {
            InitializeComponent();
        }

        #region Init Component
        public override void InitComponents(bool enableManagement)
        {
            IsAppChanging = true;

            RootComponent = new SFTPComponent();
            RootComponent.InitView();
            RootComponent.PreModifyEvent += PreModifyHandler;
            RootComponent.PostModifyEvent += PostModifyValue;
            RootComponent.ChangedValueEvent += ChangedValueHandler;
            // A subscription to the global singleton is added on every call.
            WafGlobalInformation.Instance.ValuesUpdated += new WafGlobalEventHandler(RootComponent.GlobalInformationUpdated);

            IsAppChanging = false;
        }
        #endregion

        #region Implementation
        public override void SetEventHandlers(RoutedEventHandler select, RoutedEventHandler add, RoutedEventHandler remove)
        {
            GroupHeader.AddButtonClick += add;
            GroupHeader.RemoveButtonClick += remove;
        }
        #endregion
    }
}
