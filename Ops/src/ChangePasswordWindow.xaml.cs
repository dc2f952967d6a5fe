/*
 * A dialog that changes the admin password through the service client. The user types the old
 * password and the new one twice. OK first checks that both new entries match. It then sends SHA1
 * hashes of the old and new passwords, with the OEM id, to the service. An empty reply closes the
 * dialog with true, and any other reply shows the old-password warning and leaves it open.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Ops
{
    /// <summary>
    /// Interaction logic for ChangePasswordWindow.xaml
    /// </summary>
    public partial class ChangePasswordWindow : Window
    {
        /// <summary>
        /// The caller must assign this before OK is pressed, because SetAdminPassword calls it
        /// directly.
        /// </summary>
        public ServiceClient.WAFService.WAFServiceContract client;
        private ResourceDictionary resources;
        private string oemID;
        private string productName;

        public ChangePasswordWindow(ImageSource icon, string oemID, string productName="novaPDF")
        {
            InitializeComponent();
            resources = new ResourceDictionary();
            // The title and both warning texts are read by key from this dictionary in the Ops
            // assembly.
            resources.Source = new Uri("pack://application:,,,/Ops;component/Resources.xaml");
            this.Title = resources["ChangePasswordTitle"].ToString();
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.Icon = icon;
            this.oemID = oemID;
            this.productName = productName;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // When the entries differ, the service is never called and the dialog stays open.
            if (NewPasswordBox.Password != ReNewPasswordBox.Password)
            {
                new NovaPDFUtils.NovaCustomControls.MessageBoxWindow(NovaPDFUtils.NovaCustomControls.MessageBoxWindow.MessageType.Warning, NovaPDFUtils.NovaCustomControls.MessageBoxWindow.BoxType.OK)
                {
                    MessageCaption = resources["ChangePasswordTitle"].ToString(),
                    MessageText = resources["ErrorMatch"] as string,
                    Owner = this,
                    Icon = Icon,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                }.ShowDialog();
                return;
            }

            if (SetAdminPassword(OldPasswordBox.Password, NewPasswordBox.Password))
            {
                DialogResult = true;
            }
            else
            {
                new NovaPDFUtils.NovaCustomControls.MessageBoxWindow(NovaPDFUtils.NovaCustomControls.MessageBoxWindow.MessageType.Warning, NovaPDFUtils.NovaCustomControls.MessageBoxWindow.BoxType.OK)
                {
                    MessageCaption = resources["ChangePasswordTitle"].ToString(),
                    MessageText = resources["ErrorOld"] as string,
                    Owner = this,
                    Icon = Icon,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                }.ShowDialog();
            }
        }

        private void ExitButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        public bool SetAdminPassword(string oldPass, string newPass)
        {
            // Only SHA1 hashes leave the window, never the typed text.
            string res = client.SetAdminPassword(new ServiceClient.WAFService.PasswordPair()
            {
                OldPassword = Cryptography.SHA1Hash(oldPass),
                NewPassword = Cryptography.SHA1Hash(newPass)
            },oemID);
            // The service answers with text, and an empty string counts as success. Any other text
            // is taken as a wrong old password.
            return res.Length == 0;
        }

        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            OpenHelp();
        }

        private void OpenHelp()
        {
            // For example, product "novaPDF", entry assembly major version 11 and OEM "X" give
            // CommonApplicationData\Company\novaPDF 11\X\X.chm.
            string chmPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
                + "\\" + Constants.COMPANY + "\\" + productName+" " + System.Reflection.Assembly.GetEntryAssembly().GetName().Version.Major.ToString() + "\\" + oemID + "\\" + oemID + ".chm";

            // Opens the topic with id 1610 in that file.
            int iHelpTopicId = (int)HelpConstants.Password;
            System.Windows.Forms.Help.ShowHelp(null, chmPath, System.Windows.Forms.HelpNavigator.TopicId, iHelpTopicId.ToString());
        }
    }
}
