/*
 * A modal dialog asks for an admin password, hashes it with NovaUtil.GetHash and checks the hash
 * with the WAF service for App.OEMID. It records the outcome in the static AllowImport flag. The
 * constructor resets that flag to false, so the caller reads it after the dialog closes. If the
 * check fails, a warning box is shown, and an OK result from it still sets the flag to true.
 */
using System;

using System.Windows.Controls;
using ServiceClient.WAFService;


namespace ProfileManager
{
    /// <summary>
    /// Interaction logic for AdminPasswordWindow.xaml
    /// </summary>
    public partial class AdminPasswordWindow : System.Windows.Window, System.ComponentModel.INotifyPropertyChanged
    {
        #region OnPropertyChanged
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
        private string adminPassword;
        public string AdminPassword 
        {
            get 
            {
                return adminPassword;
            }
            set 
            {
                adminPassword = value;
                OnPropertyChanged("AdminPassword");
            }
        }
        /// <summary>
        /// Static, so the outcome survives the window closing; every instance shares it, and the
        /// last dialog to finish decides it.
        /// </summary>
        public static bool AllowImport;
        public AdminPasswordWindow(System.Windows.Media.ImageSource icon)
        {
            InitializeComponent();
            AllowImport = false;
            // Bindings in the window then resolve against this instance, such as AdminPassword.
            DataContext = this;
            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            this.Icon = icon;
        }

        private void AskPasswordOkButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            WAFServiceContract client;
            // A non-empty App.Port selects the endpoint at App.RemoteAddress; otherwise the
            // address configured for the named binding is used.
            if (App.Port != null && App.Port != String.Empty)
            {
                 client = new WAFServiceContractClient("BasicHttpBinding_WAFServiceContract", App.RemoteAddress);
            }
            else
            {
                client = new WAFServiceContractClient("BasicHttpBinding_WAFServiceContract");
            }
            bool CheckPassword = false;
            try
            {
                // Only the hash of the password box's text is sent, not the text itself.
                CheckPassword = client.CheckAdminPassword(NovaUtil.GetHash(this.AskForPasswordTextBox.Password),App.OEMID);
            }
            finally
            {
                // Close on a faulted channel throws, so such a channel is aborted instead; if the
                // service call threw, that exception leaves this handler and the window stays
                // open.
                System.ServiceModel.ICommunicationObject channel = client as System.ServiceModel.ICommunicationObject;
                if (channel != null)
                {
                    if (channel.State == System.ServiceModel.CommunicationState.Faulted)
                        channel.Abort();
                    else
                        channel.Close();
                }
            }
            if (CheckPassword == true)
            { 
                AllowImport = true;  
            }
            else
            {              
                NovaPDFUtils.NovaCustomControls.MessageBoxWindow msg = new NovaPDFUtils.NovaCustomControls.MessageBoxWindow(NovaPDFUtils.NovaCustomControls.MessageBoxWindow.MessageType.Question, NovaPDFUtils.NovaCustomControls.MessageBoxWindow.BoxType.Yes_No);
                msg.MessageCaption = App._resources["MainWindowTitle"].ToString();
                msg.MessageText = App._resources["ImportPublicProfilesWarning"].ToString();
                msg.Owner = this;
                msg.ShowDialog();
                // Any result other than OK leaves import disallowed.
                if (msg.Result == NovaPDFUtils.NovaCustomControls.MessageBoxWindow.ActualResult.OK)
                    AllowImport = true;
                else
                    AllowImport = false;
            }
            this.Close();

        }

        private void AskPasswordCancelButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            AllowImport = false;
            this.Close();
        }

    }
}
