/*
 * Lists the neutral cultures by native name and preselects the stored language, or else the
 * current UI language. The constructor reads the saved choice. OK writes the choice, broadcasts
 * the change message only when the stored values differ, and then hands the window to the
 * ControlsManagement save handler. Cancel hands it to the cancel handler.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using Microsoft.Win32;
using Telemetry;

namespace Ops
{
    /// <summary>
    /// Chooses the language of the suite's windows: the one of the regional settings or a chosen
    /// one. It is kept in HKCU SOFTWARE\Company\product major\oem (RegionalSettingLanguage "1"/"0",
    /// Language = culture name, LanguageId = its LCID) and a change is broadcast as
    /// oem + "LanguageChanged", on which the running programs restart.
    /// </summary>
    public partial class LanguageWindow : Window
    {
        private readonly string oemID;
        private readonly string productName;
        private readonly ControlsManagement ctrlMng;

        public LanguageWindow(string oemID, ImageSource icon, ControlsManagement ctrlMng, string productName = "novaPDF")
        {
            InitializeComponent();
            ResourceDictionary resources = new ResourceDictionary();
            resources.Source = new Uri("pack://application:,,,/Ops;component/Resources.xaml");
            Title = resources["LanguageWindowTitle"].ToString();
            Icon = icon;
            this.oemID = oemID;
            this.productName = productName;
            this.ctrlMng = ctrlMng;

            // GetCultures with NeutralCultures also returns the invariant culture, so it is
            // filtered out by LCID.
            List<CultureInfo> languages = CultureInfo.GetCultures(CultureTypes.NeutralCultures)
                .Where(c => c.LCID != CultureInfo.InvariantCulture.LCID).OrderBy(c => c.NativeName).ToList();
            LanguagesComboBox.ItemsSource = languages;

            string language = null;
            // A stored language is read only when the regional flag is exactly "0". A missing key
            // or any other flag value leaves language null, which means the regional settings are
            // used.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(SettingsPath()))
            {
                if (key != null && (key.GetValue(Constants.REGIONAL_SETTINGS_KEY) as string) == "0")
                    language = key.GetValue(Constants.LANGUAGE_KEY) as string;
            }
            CultureInfo shown = CultureInfo.CurrentUICulture;
            try
            {
                if (language != null)
                    shown = new CultureInfo(language);
            }
            catch (CultureNotFoundException)
            {
                // A stored name that is not a known culture falls back to the current UI culture,
                // and the check box shows regional settings.
                language = null;
            }
            // Climbs to a neutral ancestor so the culture can match an item in the list. For
            // example, "de-DE" becomes "de". The loop also stops at a culture whose parent is the
            // invariant culture.
            while (!shown.IsNeutralCulture && shown.Parent.LCID != CultureInfo.InvariantCulture.LCID)
                shown = shown.Parent;
            // If nothing in the list matches, no item is selected.
            LanguagesComboBox.SelectedItem = languages.FirstOrDefault(c => c.Name == shown.Name);
            RegionalSettingsCheckBox.IsChecked = language == null;
            LanguagesComboBox.IsEnabled = RegionalSettingsCheckBox.IsChecked != true;
        }

        private string SettingsPath()
        {
            return Constants.SOFTWARE_KEY + "\\" + Constants.COMPANY + "\\" + productName + " " +
                Assembly.GetEntryAssembly().GetName().Version.Major + "\\" + oemID;
        }

        private void RegionalSettingsCheckBox_Click(object sender, RoutedEventArgs e)
        {
            LanguagesComboBox.IsEnabled = RegionalSettingsCheckBox.IsChecked != true;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            CultureInfo language = LanguagesComboBox.SelectedItem as CultureInfo;
            // With no item selected, the choice is saved as regional even when the box is
            // unchecked.
            bool regional = RegionalSettingsCheckBox.IsChecked == true || language == null;
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SettingsPath()))
            {
                // Compares against the values stored before this write. For example, stored "0"
                // with "fr" and a choice of "fr" gives no change and no broadcast. Switching to
                // regional from a stored "0" counts as a change. When regional is chosen, the
                // stored Language value is left as it was.
                bool changed = (key.GetValue(Constants.REGIONAL_SETTINGS_KEY) as string) != (regional ? "1" : "0")
                    || (!regional && (key.GetValue(Constants.LANGUAGE_KEY) as string) != language.Name);
                key.SetValue(Constants.REGIONAL_SETTINGS_KEY, regional ? "1" : "0");
                if (!regional)
                {
                    key.SetValue(Constants.LANGUAGE_KEY, language.Name);
                    key.SetValue(Constants.LANGUAGE_ID, language.LCID);
                }
                if (changed)
                {
                    // The registered message number is the same in every process that registers
                    // the same string. SendNotifyMessage does not wait for the receiving windows
                    // to handle it.
                    MessageHelper.SendNotifyMessage(MessageHelper.HWND_BROADCAST, MessageHelper.RegisterWindowMessage(oemID + Constants.MSG_LANGUAGE_CHANGED), 0, 0);
                }
            }
            // The save handler runs before DialogResult closes the window.
            ctrlMng.SaveHandler.Save(this);
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            ctrlMng.CancelHandler.Cancel(this);
            DialogResult = false;
        }

        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            string helpFile = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\" + Constants.COMPANY + "\\" + productName + " " +
                Assembly.GetEntryAssembly().GetName().Version.Major + "\\" + oemID + "\\" + oemID + ".chm";
            // Opens the same per-OEM help file at topic 25.
            System.Windows.Forms.Help.ShowHelp(null, helpFile, System.Windows.Forms.HelpNavigator.TopicId, ((int)HelpConstants.Language).ToString());
        }
    }
}
