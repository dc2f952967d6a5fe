/*
 * Hosts an FTPComponent as the group's root component. It sends the component's pre-modify,
 * post-modify and changed-value events to handlers inherited from NovaWork and hooks it to global
 * information updates. The constructor only builds the XAML, so InitComponents must run before
 * RootComponent exists.
 */
using System.Windows;
using System.Windows.Controls;
using WAFramework;
using NovaPDFComponent;
using NovaPDFComponent.FTPComponentNamespace;

namespace ProfileManager.Groups
{
    public partial class FTPGroup : ProfileManager.NovaWork
    {
        public FTPGroup()
        {
            InitializeComponent();
        }

        public override void InitComponents(bool enableManagement)
        {
            IsAppChanging = true;   
         
            RootComponent = new FTPComponent();
            RootComponent.InitView();
            RootComponent.PreModifyEvent += PreModifyHandler;
            RootComponent.PostModifyEvent += PostModifyValue;
            RootComponent.ChangedValueEvent += ChangedValueHandler;
            // The global singleton now holds a delegate to this component, which keeps the
            // component reachable for as long as the singleton lives.
            WafGlobalInformation.Instance.ValuesUpdated += RootComponent.GlobalInformationUpdated;


            IsAppChanging = false;
        }
        /// <summary>
        /// The select handler is not attached here; only the header's add and remove buttons are
        /// wired to the caller's handlers.
        /// </summary>
        public override void SetEventHandlers(RoutedEventHandler select, RoutedEventHandler add, RoutedEventHandler remove)
        {            
            GroupHeader.AddButtonClick += add;
            GroupHeader.RemoveButtonClick += remove;
        }   
    }
}
