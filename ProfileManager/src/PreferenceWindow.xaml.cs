/*
 * Modal password prompt: OK checks the typed password with NovaUtil.CheckPassword and closes with
 * a true result on a match, otherwise shows an error box and stays open for another try; Exit
 * closes with false.
 */
using System.Windows;
using System.Windows.Controls;
using NovaPDFUtils.NovaCustomControls;

namespace ProfileManager
{
    public partial class PasswordWindow : Window
    {
        public PasswordWindow()
        {
            InitializeComponent();

            Title = App._resources["PasswordWindowTitle"].ToString();

            PasswordTextBox.Focus();

            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            if (NovaUtil.CheckPassword(PasswordTextBox.Password))
            {
                // Setting DialogResult closes this window and makes the caller's ShowDialog return
                // true.
                DialogResult = true;
            }
            else
            {
                MessageBoxWindow winMessage = new MessageBoxWindow(MessageBoxWindow.MessageType.Error, MessageBoxWindow.BoxType.OK)
                {
                    MessageCaption = this.Title,
                    MessageText = App._resources["ChangePasswordWindowErrorMessage"].ToString()
                };
                // Owning the error box centres it over this prompt and blocks the prompt until
                // dismissed.
                winMessage.Owner = this;
                winMessage.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                winMessage.Icon = this.Icon;
                winMessage.ShowDialog();
            }
        }

        private void ExitButton_Click(object sender, RoutedEventArgs e)
        {
            // Closes the prompt so ShowDialog returns false.
            this.DialogResult = false;
        }

    }
}
