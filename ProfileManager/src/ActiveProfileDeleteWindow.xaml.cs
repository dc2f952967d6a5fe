/*
 * Lets the user choose what replaces an active profile: default settings, or one of the public
 * presets passed in. The constructor copies the presets into PublicProfilesList and binds the
 * combo box to it. The OK handler then takes one of two paths, set by the global flag. One updates
 * the given printers through NovaUtil. The other rewrites matching ActiveProfileGUID values under
 * the current user's registry and then broadcasts the change.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Reflection;
using ServiceClient.WAFService;
using Microsoft.Win32;
using NovaPDFUtils;
using NovaPDFUtils.NovaCustomControls;
using System.Windows.Media;

namespace ProfileManager
{
    public partial class ActiveProfileDeleteWindow : Window, INotifyPropertyChanged
    {
        private Collection<string> printers;
        /// <summary>
        /// Profile id without braces. In local mode it is compared against registry values written
        /// as "{id}".
        /// </summary>
        private string activeProfile;
        /// <summary>
        /// Taken from the constructor's global argument. It picks between the printer-wide update
        /// and the per-user registry rewrite in DeleteOk_Click.
        /// </summary>
        private bool globalActiveProfile;
        private ObservableCollection<Preset> _publicProfilesList;
        
        public ObservableCollection<Preset> PublicProfilesList
        {
            get
            {
                return _publicProfilesList;
            }
            set
            {
                _publicProfilesList = value;
                NotifyPropertyChanged("PublicProfilesList");
            }
        }

        /// <summary>
        /// The caller's collection is copied into a new one, so adding or removing items here
        /// leaves publicProfiles unchanged. The Preset objects themselves are shared.
        /// </summary>
        public ActiveProfileDeleteWindow(Collection<string> printers, string activeProfile, ObservableCollection<Preset> publicProfiles, ImageSource icon, bool global)
        {
            InitializeComponent();
            this.printers = printers;
            this.activeProfile = activeProfile;
            PublicProfilesList = new ObservableCollection<Preset>();
            foreach (Preset preset in publicProfiles)
            {
                PublicProfilesList.Add(preset);
            }
            // ItemsSource holds the collection created above, not a binding to the property, so
            // assigning PublicProfilesList later does not change what the combo box shows.
            publicProfilesComboBox.DataContext = PublicProfilesList;
            publicProfilesComboBox.ItemsSource = PublicProfilesList;
            Title = App._resources["MainWindowTitle"].ToString();
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Icon = icon;
            globalActiveProfile = global;
        }

        /// <summary>
        /// Setting DialogResult to true closes the dialog with success. If the profile option is
        /// chosen but no preset is selected, only a warning is shown and the window stays open.
        /// </summary>
        private void DeleteOk_Click(object sender, RoutedEventArgs e)
        {
            if((bool)DefaultSettingsRadioButton.IsChecked)
            {
                // Global mode passes null as the profile id, where the other branch passes the
                // selected preset's Id.
                if (globalActiveProfile)
                {
                    NovaUtil.UpdatePrintersPublicActiveProfile(printers, null);
                }
                else
                {
                    // Local mode updates the per-user setting first and only then broadcasts, the
                    // same order the registry branch below follows.
                    NovaUtil.ReplaceLocalActiveProfile(String.Empty);
                    NovaUtil.Instance.BroadcastChangedActiveMessage();
                }
                DialogResult = true;
            }
            else
            {
                if (publicProfilesComboBox.SelectedItem != null)
                {

                    if (globalActiveProfile)
                    {
                        NovaUtil.UpdatePrintersPublicActiveProfile(printers, ((Preset)publicProfilesComboBox.SelectedItem).Id.ToString());
                    }
                    else
                    {
                        // Built from the entry assembly's major version, so version 11 reads
                        // "SOFTWARE\Prilaria\novaPDF 11\" followed by App.OEMID.
                        string key = "SOFTWARE\\Prilaria\\novaPDF " + Assembly.GetEntryAssembly().GetName().Version.Major + "\\" + App.OEMID;
                        RegistryKey myKey = Registry.CurrentUser.OpenSubKey(key);
                        // Every subkey is opened writable and checked. The stored value is
                        // lowercased before comparing, so with activeProfile "ab12" a stored
                        // "{AB12}" matches. It is then replaced by the selected preset's Id in
                        // braces.
                        foreach (string s in myKey.GetSubKeyNames())
                        {
                            RegistryKey subKey = myKey.OpenSubKey(s, true);
                            object value = subKey == null ? null : subKey.GetValue("ActiveProfileGUID");
                            if (value != null && value.ToString() != String.Empty && value.ToString().ToLower() == "{" + activeProfile + "}")
                            {
                                subKey.SetValue("ActiveProfileGUID", "{" + ((Preset)publicProfilesComboBox.SelectedItem).Id.ToString() + "}");
                            }
                            // Each subkey handle is closed inside the loop, and subkeys that could
                            // not be opened are skipped.
                            if (subKey != null)
                                subKey.Close();
                        }
                        myKey.Close();
                        NovaUtil.Instance.BroadcastChangedActiveMessage();
                    }
                    DialogResult = true;
                }
                else
                {
                    if (publicProfilesComboBox.SelectedItem == null)
                    {
                        MessageBoxWindow mb = new MessageBoxWindow(MessageBoxWindow.MessageType.Information, MessageBoxWindow.BoxType.Ok);
                        mb.MessageCaption = Title;
                        mb.MessageText = App._resources["ActiveProfileWarning"].ToString();
                        mb.Owner = this;
                        mb.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        mb.Icon = Icon;
                        mb.ShowDialog();
                    }
                }
            }

            
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        /// <summary>
        /// With an empty list this warns and re-checks the default-settings button. Otherwise it
        /// selects the first preset, so DeleteOk_Click finds a SelectedItem.
        /// </summary>
        private void UseProfileRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if ((publicProfilesComboBox).Items.Count == 0)
            {
                MessageBoxWindow mb = new MessageBoxWindow(MessageBoxWindow.MessageType.Information, MessageBoxWindow.BoxType.Ok);
                mb.MessageCaption = Title;
                mb.MessageText = App._resources["NoActiveProfilesWarning"].ToString();
                mb.Owner = this;
                mb.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                mb.Icon = Icon;
                mb.ShowDialog();
                DefaultSettingsRadioButton.IsChecked = true;
                
            }
            else
            {
                publicProfilesComboBox.SelectedIndex = 0;
            }
        }
    }
}
