using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using WAFramework;

namespace ProfileManager
{
    /// <summary>
    /// The main window's data: the presets of the current component (shown through the name and
    /// public/private filters), the active profile, the profiles hidden from the printer's list,
    /// the Show select profile dialog value and the breadcrumb's tree.
    /// </summary>
    public class MainWindowViewModel : INotifyPropertyChanged
    {
        private Guid activeProfileID;
        private string nameFilter = string.Empty;
        private bool allFilter = true;
        private bool privateFilter;
        private bool publicFilter;
        private bool showSelectProfiles;

        public MainWindowViewModel()
        {
            PresetList = new ObservableCollection<Preset>();
            InvisibleProfiles = new Collection<string>();
            CollectionViewSource.GetDefaultView(PresetList).Filter = PassesFilters;
            NavTree = NovaUtil.Instance.Views[NovaUtil.ProfileComponent].Crumb;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<Preset> PresetList { get; private set; }
        public Collection<string> InvisibleProfiles { get; private set; }
        public NovaCrumb NavTree { get; private set; }

        public Guid ActiveProfileID
        {
            get { return activeProfileID; }
            set { activeProfileID = value; OnPropertyChanged("ActiveProfileID", false); }
        }

        public bool ShowSelectProfiles
        {
            get { return showSelectProfiles; }
            set { showSelectProfiles = value; OnPropertyChanged("ShowSelectProfiles", false); }
        }

        public string NameFilter
        {
            get { return nameFilter; }
            set { nameFilter = value ?? string.Empty; OnPropertyChanged("NameFilter", true); }
        }

        public bool AllFilter
        {
            get { return allFilter; }
            set { allFilter = value; OnPropertyChanged("AllFilter", true); }
        }

        public bool PrivateFilter
        {
            get { return privateFilter; }
            set { privateFilter = value; OnPropertyChanged("PrivateFilter", true); }
        }

        public bool PublicFilter
        {
            get { return publicFilter; }
            set { publicFilter = value; OnPropertyChanged("PublicFilter", true); }
        }

        /// <summary>
        /// While MainWindow.ApplyFilters is off (a new preset is being added) every preset shows.
        /// </summary>
        private bool PassesFilters(object item)
        {
            Preset preset = item as Preset;
            if (!MainWindow.ApplyFilters || preset == null)
            {
                return true;
            }
            if (PrivateFilter && !preset.IsPrivate || PublicFilter && preset.IsPrivate)
            {
                return false;
            }
            string name = preset.Metadata == null ? null : preset.Metadata.Name;
            return NameFilter.Length == 0 || (name ?? string.Empty).IndexOf(NameFilter, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }

        private void OnPropertyChanged(string propertyName, bool filter)
        {
            if (filter && MainWindow.ApplyFilters)
            {
                CollectionViewSource.GetDefaultView(PresetList).Refresh();
            }
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// Bold for the preset whose id (first value) is the active profile's (second value).
    /// </summary>
    public class ActiveProfileConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return values.Length == 2 && values[0] is Guid && values[0].Equals(values[1]) ? FontWeights.Bold : FontWeights.Normal;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// The name the list shows: a vendor preset named by a string key (the built-in defaults of
    /// NovaUtil.NewDefault) shows the string, as NovaWork.SetPreset does; in vendor mode the key.
    /// </summary>
    public class PresetNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Preset preset = value as Preset;
            string name = preset == null || preset.Metadata == null ? null : preset.Metadata.Name;
            return name != null && !App.VendorMode && preset.Creator == PresetCreator.Vendor && App._resources.Contains(name) ? App._resources[name] : name;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
