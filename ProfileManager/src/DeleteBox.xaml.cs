/*
 * A dialog window that holds a bindable list of presets and the preset picked from it. It starts
 * with an empty list, takes its title from the application resources and its icon from the caller,
 * and closes with a true dialog result when its button is clicked.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WAFramework;

namespace ProfileManager
{
    /// <summary>
    /// Interaction logic for DeleteBox.xaml
    /// </summary>
    public partial class DeleteBox : Window, INotifyPropertyChanged
    {
        private ObservableCollection<Preset> _presetList;

        public DeleteBox(ImageSource icon)
            : base()
        {
            InitializeComponent();
            // Gives bindings a list before the caller supplies one.
            PresetList = new ObservableCollection<Preset>();

            Title = App._resources["DeleteBoxTitle"].ToString();
            Icon = icon;
        }

        public ObservableCollection<Preset> PresetList
        {
            get { return _presetList; }
            set
            {
                _presetList = value;
                // Fires only when the whole list is replaced; adding or removing items is reported
                // by the collection itself.
                NotifyPropertyChanged("PresetList");
            }
        }

        /// <summary>
        /// Raises no change notification, so setting it from code does not refresh bound views.
        /// </summary>
        public Preset SelectedPreset
        {
            get;
            set;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the dialog and makes ShowDialog return true.
            this.DialogResult = true;
        }
    }
}
