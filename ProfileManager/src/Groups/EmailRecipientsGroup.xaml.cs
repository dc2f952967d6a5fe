/*
 * Builds the email recipients group around an EmailRecipientsComponent. InitComponents creates and
 * initializes that component as RootComponent, forwards its pre- and post-modify events to the
 * inherited handlers, and shows the manage button only when management is enabled.
 * SetEventHandlers attaches caller-supplied select, add and remove handlers.
 */
using System.Windows;
using System.Windows.Controls;
using NovaPDFComponent;
using NovaPDFComponent.EmailRecipientsComponentNamespace;
using WAFramework;

namespace ProfileManager.Groups
{
    /// <summary>
    /// Interaction logic for EmailRecipientsGroup.xaml
    /// </summary>
    public partial class EmailRecipientsGroup : NovaWork
	{        
		public EmailRecipientsGroup()
		{
			this.InitializeComponent();
		}

        public override void InitComponents(bool enableManagement)
        {
            // IsAppChanging stays true until every setup step below has run.
            IsAppChanging = true;
            RootComponent = new EmailRecipientsComponent();
            RootComponent.InitView();

            RootComponent.PreModifyEvent += PreModifyHandler;
            RootComponent.PostModifyEvent += PostModifyValue;

            EmailRecipientsSelectionAtom.ManageButtonVisibility = (enableManagement) ? Visibility.Visible : Visibility.Collapsed;
            IsAppChanging = false;
        }

        public override void SetEventHandlers(RoutedEventHandler select, RoutedEventHandler add, RoutedEventHandler remove)
        {
            // Handlers are added with +=, not replaced, so each call attaches another copy.
            EmailRecipientsSelectionAtom.PresetSelectionChanged += select;
            GroupHeader.AddButtonClick += add;
            GroupHeader.RemoveButtonClick += remove;
        }
	}

   
}
