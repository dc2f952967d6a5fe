/*
 * Sets up the email template group. InitComponents makes an EmailsComponent the RootComponent,
 * initializes its view and routes its modify events to the base class handlers. It also shows or
 * collapses the manage button from the enableManagement flag. SetEventHandlers hooks the caller's
 * preset-selection, add and remove handlers onto the selection atom and group header.
 */
using System.Windows;
using System.Windows.Controls;
using NovaPDFComponent;
using NovaPDFComponent.EmailsComponentNamespace;
using WAFramework;

namespace ProfileManager.Groups
{
	/// <summary>
	/// Interaction logic for EmailsGroup.xaml
	/// </summary>
	public partial class EmailsGroup : NovaWork
	{
		public EmailsGroup()
		{
			this.InitializeComponent();
		}

        public override void InitComponents(bool enableManagement)
        {
            // The flag is raised before the component is built and cleared only at the end of
            // setup.
            IsAppChanging = true;
            RootComponent = new EmailsComponent();
            RootComponent.InitView();

            RootComponent.PreModifyEvent += PreModifyHandler;
            RootComponent.PostModifyEvent += PostModifyValue;

            EmailSelectionAtom.ManageButtonVisibility = (enableManagement) ? Visibility.Visible : Visibility.Collapsed;
            IsAppChanging = false;
        }

        public override void SetEventHandlers(RoutedEventHandler select, RoutedEventHandler add, RoutedEventHandler remove)
        {
            // Using += means repeated calls attach these handlers more than once.
            EmailSelectionAtom.PresetSelectionChanged += select;
            GroupHeader.AddButtonClick += add;
            GroupHeader.RemoveButtonClick += remove;
        }
	}
}
