/*
 * A dialog window that shows a bindable list of preset path strings, with its title taken from the
 * application resources and its icon from the caller. The list is empty until the caller assigns
 * it, and replacing it raises a change notification for bindings. The OK button closes the dialog
 * with a true result.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ProfileManager
{
    /// <summary>
    /// Interaction logic for PrivatePresets.xaml
    /// </summary>
    public partial class PrivatePresets : Window, INotifyPropertyChanged
    {
        public PrivatePresets(ImageSource icon)
        {
            
            InitializeComponent();
            Title = App._resources["PresetsWindowTitle"].ToString();
            // Centring uses the Owner window, so the caller must set Owner before showing the
            // dialog; without it, WPF places the window manually.
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Icon = icon;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(String property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        /// <summary>
        /// This field starts as null, because the constructor creates no list.
        /// </summary>
        private ObservableCollection<string> _presetPaths;

        public ObservableCollection<string> PresetPaths
        {
            get { return _presetPaths; }
            set { _presetPaths = value;
            OnPropertyChanged("PresetPaths");}
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the dialog and makes ShowDialog return true.
            this.DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
           
        }
    }
}
