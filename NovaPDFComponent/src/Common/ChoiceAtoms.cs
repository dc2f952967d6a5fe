// Atoms of choices and previews, beside the value atoms of Fields.cs (labels from this assembly's
// resources.xaml, keyed by the atom's class name).
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using NovaPDFUtils;
using WAFramework;
using Component = WAFramework.Component;

namespace NovaPDFComponent
{
    /// <summary>The places a file can be, for a ComboBox field: ChooseFrom(Locations.Values, Locations.LabelKey).</summary>
    public static class Locations
    {
        public static readonly object[] Values = { NovaUtil.LocationType.Local, NovaUtil.LocationType.Network, NovaUtil.LocationType.Server };

        private static readonly string[] _keys = { "LocationLocal", "LocationNetwork", "LocationServer" };

        /// <summary>The framework's name of a LocationType value (the enum has other spellings of the same values).</summary>
        public static string LabelKey(object location)
        {
            return _keys[(int)location];
        }
    }

    /// <summary>One choice of a setting: a radio button bound to a bool view property that selects the choice.</summary>
    public class OptionAtom : Atom
    {
        private readonly RadioButton _button = new RadioButton { Margin = new Thickness(4, 2, 4, 2) };

        public OptionAtom(string viewProperty)
        {
            _button.SetBinding(ToggleButton.IsCheckedProperty, new Binding(viewProperty) { Mode = BindingMode.TwoWay });
            Content = _button;
            Loaded += (s, e) => _button.Content = FindString(LabelKey);
        }

        public override void FocusDefault()
        {
            _button.Focus();
        }
    }

    /// <summary>Shows a preview its component makes, made again after each change of the component.</summary>
    public class PreviewAtom : Atom
    {
        private readonly Func<Component, object> _preview;

        public PreviewAtom(Func<Component, object> preview)
        {
            _preview = preview;
            MinHeight = 60;
            DataContextChanged += (s, e) =>
            {
                if (e.OldValue is INotifyPropertyChanged)
                {
                    ((INotifyPropertyChanged)e.OldValue).PropertyChanged -= Component_PropertyChanged;
                }
                if (e.NewValue is INotifyPropertyChanged)
                {
                    ((INotifyPropertyChanged)e.NewValue).PropertyChanged += Component_PropertyChanged;
                }
                Component_PropertyChanged(this, null);
            };
        }

        private void Component_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Component component = DataContext as Component;
            Content = component == null || component.CurrentPreset == null ? null : _preview(component);
        }
    }
}
