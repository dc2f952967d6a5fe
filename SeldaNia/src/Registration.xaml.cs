/*
 * A registration window that takes a license key, stores it as the company AuthKey, and checks it
 * with Reg.TryRegister. On success it writes the company config file, starts the application
 * through App.Begin and closes; on failure it marks the key box red. Two handlers show placeholder
 * text when the box is blank and clear it when it still matches.
 */
using IniParser;
using PlanetFaxAPI.Models;
using System;
using System.Windows;

namespace SeldaNia
{
    /// <summary>
    /// Interaction logic for Registration.xaml
    /// </summary>
    public partial class Registration : Window
    {
        public string PlaceHolder { get; set; } = "00000000-0000-0000-0000-000000000000";

        public Registration()
        {
            InitializeComponent();
        }

        private void RemovePlaceHolder(object sender, EventArgs e)
        {
            if (licenseKeyBox.Text == PlaceHolder)
            {
                licenseKeyBox.Text = string.Empty;
            }
        }

        private void AddPlaceHolder(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(licenseKeyBox.Text))
            {
                licenseKeyBox.Text = PlaceHolder;
            }
        }

        private void registerButton_Click(object sender, RoutedEventArgs e)
        {
            // A fresh IniData replaces any loaded company config, so the saved file holds only the
            // AuthKey entry.
            Session.CompanyConfig = new IniParser.Model.IniData();
            Session.CompanyConfig["Company"]["AuthKey"] = licenseKeyBox.Text;

            if (Reg.TryRegister())
            {
                // The file is written only after the server has accepted the key, and before
                // App.Begin runs.
                Session.p.WriteFile(Session.COMPANYFILEPATH, Session.CompanyConfig);
                App.Begin();
                Close();
            }
            else
            {
                licenseKeyBox.BorderBrush = System.Windows.Media.Brushes.Red;
            }
        }
    }
}
