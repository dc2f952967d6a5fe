/*
 * Defines a custom document property as a key and value that raise PropertyChanged when changed.
 * It also defines the preset that holds these properties as a collection. Default starts that
 * collection as an empty observable one.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using WAFramework;

namespace NovaPDFComponent.MetadataComponentNamespace
{
    /// <summary>A custom document property: its name (Key) and value.</summary>
    public class ItemsData : INotifyPropertyChanged
    {
        private string _key = string.Empty;
        private string _value = string.Empty;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Key
        {
            get { return _key; }
            // Raising PropertyChanged lets a list that shows Key, such as ItemsAtom's, refresh
            // when the name is edited.
            set { _key = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Key")); }
        }

        public string Value
        {
            get { return _value; }
            set { _value = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Value")); }
        }
    }

    /// <summary>The custom properties written into the PDF.</summary>
    public class MetadataPreset : Preset
    {
        public MetadataPreset()
        {
        }

        public MetadataPreset(MetadataPreset other)
            : base(other)
        {
        }

        public Collection<ItemsData> ItemsData { get; set; }

        public override void Default()
        {
            base.Default();
            // The default collection is already observable, so the component's ItemsView uses it
            // as it is and does not wrap it.
            ItemsData = new ObservableCollection<ItemsData>();
        }
    }
}
