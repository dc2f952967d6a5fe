/*
 * Sets up a security settings panel. InitComponents creates the security component, turns on its
 * AES and 40/128-bit features from two OEM XML keys, builds its view, subscribes the panel's pre-
 * and post-modify handlers and shows or hides the manage button. SetEventHandlers passes the
 * caller's select, add and remove handlers to the selection atom and the group header.
 */
using System;
using System.ComponentModel;
using System.Windows;
using ServiceClient.WAFService;
using ServiceClient;
using NovaPDFUtils.NovaCustomControls;
using System.Windows.Controls;

using Ops;


namespace ProfileManager.Groups
{
    /// <summary>
    /// Interaction logic for SecurityGroup.xaml
    /// </summary>
    public partial class SecurityGroup : NovaWork
    {
        public SecurityGroup()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// IsAppChanging is true for the whole setup and is cleared only at the end. A throw before
        /// that leaves it true.
        /// </summary>
        public override void InitComponents(Boolean enableManagement)
        {
            this.IsAppChanging = true;
            // A feature is on only when its key reads exactly "1". Any other value leaves it off.
            // When App.Remote is set the keys are read from App.FilesPath, otherwise null is
            // passed as the path.
            this.RootComponent = new NovaPDFComponent.SecurityComponentNamespace.SecurityComponent();

            (this.RootComponent as NovaPDFComponent.SecurityComponentNamespace.SecurityComponent).HasAESFeature = UtilOps.GetKey(App.OEMID,"pdfSecurityAes",FileType.XML_FILE,(App.Remote ? App.FilesPath : null),false) == "1" ? true : false;
            (this.RootComponent as NovaPDFComponent.SecurityComponentNamespace.SecurityComponent).Has40And128BitFeature = UtilOps.GetKey(App.OEMID, "pdfSecurity40BitAnd128Bit", FileType.XML_FILE, (App.Remote ? App.FilesPath : null), false) == "1" ? true : false;

            // Any modify event that InitView might raise comes before the subscriptions below, so
            // the two handlers would not receive it.
            this.RootComponent.InitView();
            this.RootComponent.PreModifyEvent += new WAFramework.Component.PreModifyEventHandler(PreModifyHandler);
            this.RootComponent.PostModifyEvent += new WAFramework.Component.PostModifyEventHandler(PostModifyValue);

            // The manage button is shown only for true. False collapses it, so it takes no layout
            // space.
            if (enableManagement == true)
            {
                this.SecuritySelectionAtom.ManageButtonVisibility = Visibility.Visible;
            }
            else
            {
                this.SecuritySelectionAtom.ManageButtonVisibility = Visibility.Collapsed;
            }
            this.IsAppChanging = false;
        }

        /// <summary>
        /// Handlers are added, never replaced, so calling this twice subscribes each handler twice.
        /// </summary>
        public override void SetEventHandlers(RoutedEventHandler select, RoutedEventHandler add, RoutedEventHandler remove)
        {
            this.SecuritySelectionAtom.PresetSelectionChanged += select;
            this.GroupHeader.AddButtonClick += add;
            this.GroupHeader.RemoveButtonClick += remove;
        }

    }
}
