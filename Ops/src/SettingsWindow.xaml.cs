/*
 * A modal dialog for the settings of one OemID. The client path is kept through the service
 * client. The telemetry and news-page flags are kept as text under a current-user registry key
 * named from the entry assembly's major version and OemID. The constructor loads the flags and
 * Init then loads the path, so Client must be set before Init. OK writes everything back,
 * broadcasts the telemetry choice and closes with DialogResult true. The window is its own
 * DataContext, and each setter raises PropertyChanged so bindings refresh.
 */
using Microsoft.Win32;
using ServiceClient.WAFService;
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Forms;

namespace Ops
{
    public partial class SettingsWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Service proxy for the client path. It must be assigned before Init and before OK is
        /// clicked, because both call it.
        /// </summary>
        public WAFServiceContract Client;
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        string _clientPath;

        public string ClientPath
        {
            get { return _clientPath; }
            set
            {
                _clientPath = value;
                OnPropertyChanged("ClientPath");
            }
        }

        bool _sendTelemetry;

        public bool SendTelemetry
        {
            get { return _sendTelemetry; }
            set
            {
                _sendTelemetry = value;
                OnPropertyChanged("SendTelemetry");
            }
        }

        bool _showNewsPage;

        public bool ShowNewsPage
        {
            get { return _showNewsPage; }
            set
            {
                _showNewsPage = value;
                OnPropertyChanged("ShowNewsPage");
            }
        }

        string _oemID;

        public string OemID
        {
            get { return _oemID; }
            set
            {
                _oemID = value;
                OnPropertyChanged("OemID");
            }
        }

        /// <summary>
        /// Static, so every SettingsWindow shares one value and the most recently constructed
        /// window sets it. The id comes from a name built from OemID.
        /// </summary>
        public static uint WM_SEND_TELEMETRY;

        public SettingsWindow(string oemID)
        {          
            InitializeComponent();

            // Bound on this window, so the Help command here runs OpenHelp on this instance.
            CommandBindings.Add
                  (new CommandBinding(ApplicationCommands.Help, (x, y) => OpenHelp()));

            DataContext = this;
            // Assigned before GetSettings and the license check below, both of which read the
            // OemID.
            OemID = oemID;

            ResourceDictionary dictionary = new ResourceDictionary();
            dictionary.Source = new Uri("pack://application:,,,/Ops;component/Resources.xaml");
            Title = dictionary["SettingsWindowTitle"].ToString();

            if (string.IsNullOrEmpty(UtilOps.ProductName))
            {
                UtilOps.ProductName = UtilOps.GetProductName();
            }

            // The XAML text serves as a format string, so a {0} in it receives the product name.
            // The name is fetched only when UtilOps has no cached value.
            InfoTextBlock.Text = string.Format(InfoTextBlock.Text, UtilOps.ProductName);            

            GetSettings(Registry.CurrentUser);

            // The telemetry checkbox is shown only when the license key KST reads exactly "1".
            SendTelemetryCheckBox.Visibility = UtilOps.GetKey(_oemID, "KST", FileType.License) == "1" ? Visibility.Visible : Visibility.Collapsed;

            WM_SEND_TELEMETRY = MessageHelper.RegisterWindowMessage(_oemID + "SendTelemetry");
        }

        public void Init()
        {
            ClientPath = Client.GetClientPath(OemID);
        }

        /// <summary>
        /// Reads the flags from a subkey of the given root. Any exception, including one from a
        /// missing subkey, is swallowed and leaves the properties at their current values.
        /// </summary>
        private void GetSettings(RegistryKey key)
        {
            string subSubKey = @"SOFTWARE\Prilaria\novaPDF " + Assembly.GetEntryAssembly().GetName().Version.Major + @"\" + OemID;
            RegistryKey regkey;

            try
            {
                regkey = key.OpenSubKey(subSubKey);
                if (regkey != null)
                {
                    // The stored text is lowercased and compared with "true", so "True" gives true
                    // and any other text false. A missing value keeps the current setting.
                    if (regkey.GetValueNames().Contains("SendTelemetry"))
                        SendTelemetry = regkey.GetValue("SendTelemetry").ToString().ToLower() == "true";

                    // HideNews is stored inverted: "True" makes ShowNewsPage false. When no
                    // HideNews value exists, the page is shown.
                    if (regkey.GetValueNames().Contains("HideNews"))
                        ShowNewsPage = regkey.GetValue("HideNews").ToString().ToLower() != "true";
                    else
                        ShowNewsPage = true;
                }
                regkey.Close();
            }
            catch
            {
            }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // This call sits outside the try, so a service failure propagates and the dialog stays
            // open. Registry and broadcast failures below are ignored, and the dialog still
            // closes.
            Client.SetClientPath(OemID, ClientPath);

            string subKey = @"SOFTWARE\Prilaria\novaPDF " + Assembly.GetEntryAssembly().GetName().Version.Major + @"\" + OemID;

            try
            {
                // CreateSubKey opens the key for writing, creating it when it is absent.
                RegistryKey regKey = Registry.CurrentUser.CreateSubKey(subKey);
                // Written as "True" or "False" text, which matches the lowercase comparison in
                // GetSettings.
                regKey.SetValue("SendTelemetry", SendTelemetry ? "True" : "False");
                regKey.SetValue("HideNews", ShowNewsPage ? "False" : "True");
                regKey.Close();

                // HWND_BROADCAST: every top-level window gets the message without this call
                // waiting, and wParam carries 1 or 0 for the telemetry choice.
                MessageHelper.SendNotifyMessage(MessageHelper.HWND_BROADCAST, WM_SEND_TELEMETRY, SendTelemetry ? 1 : 0, 0);
            }
            catch { }

            // Setting DialogResult ends ShowDialog with true, which the caller routes to its save
            // handler.
            DialogResult = true;
            Close();
        }

        private void ExitButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            OpenHelp();
        }

        private void OpenHelp()
        {
            string commonApplicationData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            // The path nests an OemID folder under a versioned folder and names the file after
            // OemID. For example, OemID X gives ...\X\X.chm, which opens at topic 0 with no owner
            // control.
            string helpFile = commonApplicationData + "\\Prilaria\\novaPDF " + Assembly.GetEntryAssembly().GetName().Version.Major + "\\" + OemID + "\\" + OemID + ".chm";
            int iD = 0;

            Help.ShowHelp(null, helpFile, HelpNavigator.TopicId, iD.ToString());
        }

    }
}
