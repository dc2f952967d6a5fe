/*
 * Shows a dialog for the automatic update check: it reads the on/off flag and the
 * daily/weekly/monthly interval from a per-user registry key, lets the user change them, and
 * writes them back on OK. The constructor fills the frequency list from the shared resource
 * dictionary before it calls LoadData, so indices 0, 1 and 2 exist when the stored interval is
 * applied. LoadData and OkButton_Click build the same key path from productName, the entry
 * assembly's major version and OemID. They must keep the same value formats, "1"/"0" and
 * "D"/"W"/"M", or a saved choice will not reload. Check Now starts the separate update application
 * instead of saving.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using Microsoft.Win32;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using Telemetry;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Markup;


namespace Ops
{
    /// <summary>
    /// Interaction logic for CheckUpdatesWindow.xaml
    /// </summary>
    public partial class CheckUpdatesWindow : Window
    {
        /// <summary>
        /// Backing field for OemID, which is the last segment of the registry path and also names
        /// the help file.
        /// </summary>
        private string _oemID;
        private bool _checkAutomatically;
        /// <summary>
        /// Goes only into the registry path; OpenHelp builds its folder name from fixed text
        /// instead.
        /// </summary>
        private string productName;

        /// <summary>
        /// Raised by the setters so that XAML bindings against this window (its own DataContext)
        /// pick up new values.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public string OemID
        {
            get { return _oemID; }
            set
            {
                _oemID = value;
                OnPropertyChanged("OemID");
            }
        }

        public bool CheckAutomatically
        {
            get { return _checkAutomatically; }
            set
            {
                _checkAutomatically = value;
                OnPropertyChanged("CheckAutomatically");
            }
        }

        /// <summary>
        /// productName falls back to its default when the caller omits it, and parentIcon is reused
        /// as this window's icon.
        /// </summary>
        public CheckUpdatesWindow(string oemID, ImageSource parentIcon,string productName="novaPDF")
        {
            InitializeComponent();

            ResourceDictionary resources = new ResourceDictionary();
            // Loads Resources.xaml from the Ops assembly by pack URI; each window loads its own
            // copy of the dictionary.
            resources.Source = new Uri("pack://application:,,," + "/Ops;component/Resources.xaml");
            this.Title = resources["CheckUpdatesTitle"].ToString();
            this.Icon = parentIcon;

            // Binding paths in the XAML resolve against this window's own properties, such as
            // CheckAutomatically.
            this.DataContext = this;
            // The order of these three adds fixes the index mapping that LoadData and
            // OkButton_Click rely on: 0 is daily, 1 weekly, 2 monthly.
            FrequenciesComboBox.Items.Add(resources["DailyLabel"].ToString());
            FrequenciesComboBox.Items.Add(resources["WeeklyLabel"].ToString());
            FrequenciesComboBox.Items.Add(resources["MonthlyLabel"].ToString());
            // Must be set before LoadData, because the registry path ends with OemID.
            this.OemID = oemID;
            this.productName = productName;

            LoadData();
        }

        private void LoadData()
        {
            // Defaults used when the key or a value is missing: checking on, weekly interval.
            CheckAutomatically = true;
            FrequenciesComboBox.SelectedIndex = 1;

            // For example, productName "X", major version 10 and OemID "abc" give
            // SOFTWARE\<company>\X 10\abc under HKEY_CURRENT_USER.
            string updatePath = "SOFTWARE\\Prilaria\\" + productName + " " + Assembly.GetEntryAssembly().GetName().Version.Major.ToString() + "\\" + OemID;

            // OpenSubKey returns null for a missing key, and then the defaults set above stay in
            // place.
            using (RegistryKey installSubKey = Registry.CurrentUser.OpenSubKey(updatePath))
            if (installSubKey != null)
            {
                string updateSettingStr = (string)installSubKey.GetValue(Constants.AUTOMATIC_UPDATE_KEY);
                if (updateSettingStr != null)
                {
                    // Any stored text other than "1", including "0", turns automatic checking off.
                    CheckAutomatically = updateSettingStr == "1";
                }
                string updateInterval = (string)installSubKey.GetValue(Constants.UPDATE_INTERVAL_KEY);
                if (updateInterval != null)
                {
                    // "W" and any unrecognised text fall through and keep the weekly index set
                    // above.
                    if (updateInterval == "D")
                    {
                        FrequenciesComboBox.SelectedIndex = 0;
                        return;
                    }
                    if (updateInterval == "M")
                    {
                        FrequenciesComboBox.SelectedIndex = 2;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Launches the update application with "/force" and closes without saving any change made
        /// in the dialog.
        /// </summary>
        private void CheckNowButton_Click(object sender, RoutedEventArgs e)
        {
            UtilOps.StartApplication(OemID, Constants.UPDATEAPPLICATION_APP, -1, "/force", false, true);
            DialogResult = true;
            Close();
        }
        
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            string updateSetting = "SOFTWARE\\Prilaria\\" + productName + " " + Assembly.GetEntryAssembly().GetName().Version.Major.ToString() + "\\" + OemID;

            // Opens the key writable; if it doesn't exist, it is created empty, disposed at once
            // and reopened for writing.
            RegistryKey settingsRegistry = Registry.CurrentUser.OpenSubKey(updateSetting, true);
            if (settingsRegistry == null)
            {
                using (Registry.CurrentUser.CreateSubKey(updateSetting)) { }
                settingsRegistry = Registry.CurrentUser.OpenSubKey(updateSetting, true);
            }

            // A using block on a null reference is legal in C# and simply disposes nothing, which
            // is why the null check sits inside it.
            using (settingsRegistry)
            if (settingsRegistry != null)
            {

                if (CheckAutomatically)
                {
                    // The int 1 with RegistryValueKind.String is stored as the text "1", which is
                    // exactly what LoadData compares against.
                    settingsRegistry.SetValue(Constants.AUTOMATIC_UPDATE_KEY, 1, RegistryValueKind.String);
                }
                else
                {
                    settingsRegistry.SetValue(Constants.AUTOMATIC_UPDATE_KEY, 0, RegistryValueKind.String);
                }

                // When nothing is selected (SelectedIndex -1), no interval is written and any
                // earlier stored value stays.
                if (FrequenciesComboBox.SelectedIndex == 0)
                {
                    settingsRegistry.SetValue(Constants.UPDATE_INTERVAL_KEY, "D", RegistryValueKind.String);
                }
                else
                    if (FrequenciesComboBox.SelectedIndex == 1)
                    {
                        settingsRegistry.SetValue(Constants.UPDATE_INTERVAL_KEY, "W", RegistryValueKind.String);
                    }
                    else
                        if (FrequenciesComboBox.SelectedIndex == 2)
                        {
                            settingsRegistry.SetValue(Constants.UPDATE_INTERVAL_KEY, "M", RegistryValueKind.String);
                        }
            }

            // The dialog reports success even when the key could not be opened and nothing was
            // written.
            DialogResult = true;
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // A false DialogResult tells the caller that the settings were left untouched.
            DialogResult = false;
            Close();
        }
       

        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            OpenHelp();
        }

        private void OpenHelp()
        {
            // Builds CommonApplicationData\<company>\<product> <major>\<OemID>\<OemID>.chm; with
            // OemID "abc" the file is abc.chm inside a folder named abc.
            string helpLocation = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Prilaria\\novaPDF " + 
                Assembly.GetEntryAssembly().GetName().Version.Major.ToString() + "\\" + OemID + "\\" + OemID + ".chm";

            // The enum value becomes the numeric topic id, which ShowHelp takes as a string when
            // HelpNavigator.TopicId is used.
            int helpTopic = (int)HelpConstants.CheckUpdates;

            System.Windows.Forms.Help.ShowHelp(null, helpLocation, System.Windows.Forms.HelpNavigator.TopicId, helpTopic.ToString());
        }
        
    }
}
