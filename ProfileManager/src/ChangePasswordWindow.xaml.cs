/*
 * Changes the admin password from a modal dialog. OK first checks that the two new-password boxes
 * match. Only when they do does it pass the old and new passwords to NovaUtil.SetAdminPassword. A
 * successful change closes the dialog with a true result, and any failure shows an error box and
 * leaves the dialog open for another try.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using WAFramework;
using NovaPDFUtils.NovaCustomControls;

namespace ProfileManager
{
	/// <summary>
	/// Interaction logic for ChangePasswordWindow.xaml.
	/// </summary>
	public partial class ChangePasswordWindow : Window
	{
		public ChangePasswordWindow(ImageSource icon)
		{
			this.InitializeComponent();
            Title = App._resources["ChangePasswordTitle"].ToString();
            // CenterOwner positions the window relative to its Owner, so callers set Owner before
            // showing it.
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Icon = icon;
		}

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // The comparison is an exact string match; on a mismatch NovaUtil is never called and
            // the dialog stays open.
            if (NewPasswordBox.Password != ReNewPasswordBox.Password)
            {
                MessageBoxWindow msg = new MessageBoxWindow(MessageBoxWindow.MessageType.ERROR, MessageBoxWindow.BoxType.NoButton);
                msg.MessageText = App._resources["ErrorMatch"] as string;
                msg.MessageCaption = App._resources["MainWindowTitle"].ToString();
                // Making this dialog the owner keeps the error box tied to it and centred over it.
                msg.Owner = this;
                msg.ShowDialog();               
            }
            else
            {
                // A false result is reported as a wrong old password, through the ErrorOld text.
                if (NovaUtil.SetAdminPassword(OldPasswordBox.Password, NewPasswordBox.Password))
                {
                    // For a window opened with ShowDialog, setting DialogResult closes it and
                    // hands true back to the caller.
                    DialogResult = true;
                }
                else
                {
                    MessageBoxWindow msg = new MessageBoxWindow(MessageBoxWindow.MessageType.ERROR, MessageBoxWindow.BoxType.NoButton);
                    msg.MessageText = App._resources["ErrorOld"] as string;
                    msg.MessageCaption = App._resources["MainWindowTitle"].ToString();
                    msg.Owner = this;
                    msg.ShowDialog();
                }
            }
        }

        private void ExitButton_Click(object sender, RoutedEventArgs e)
        {
            // Closes the dialog with a false result, so the caller can tell a cancel apart from a
            // successful change.
            DialogResult = false;
        }
	}
}
