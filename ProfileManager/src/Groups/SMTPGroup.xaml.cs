/*
 * Prepares the SMTP settings group. InitComponents creates an SMTPComponent as RootComponent,
 * initializes its view, and sends its pre- and post-modify events to the inherited handlers. The
 * manage button appears only when enableManagement is true. SetEventHandlers connects the given
 * select, add and remove handlers to the selection atom and header buttons.
 */
using System.Windows;
using System.Windows.Controls;
using NovaPDFComponent;
using NovaPDFComponent.SMTPComponentNamespace;
using WAFramework;

namespace ProfileManager.Groups
{
	/// <summary>
	/// Interaction logic for SMTPGroup.xaml
	/// </summary>
	public partial class SMTPGroup : NovaWork
	{
		public SMTPGroup()
		{
			this.InitializeComponent();
		}

        public override void InitComponents(bool enableManagement)
        {
            // IsAppChanging is held true throughout this setup and reset after the button
            // visibility is set.
            IsAppChanging = true;
            RootComponent = new SMTPComponent();
            RootComponent.InitView();

            RootComponent.PreModifyEvent += PreModifyHandler;
            RootComponent.PostModifyEvent += PostModifyValue;

            SMTPSelectionAtom.ManageButtonVisibility = (enableManagement) ? Visibility.Visible : Visibility.Collapsed;
            IsAppChanging = false;
        }

        public override void SetEventHandlers(RoutedEventHandler select, RoutedEventHandler add, RoutedEventHandler remove)
        {
            // These subscriptions accumulate, so each call adds the handlers once more.
            SMTPSelectionAtom.PresetSelectionChanged += select;
            GroupHeader.AddButtonClick += add;
            GroupHeader.RemoveButtonClick += remove;
        }
	}
}
