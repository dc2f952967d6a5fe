// Building blocks of the components' atoms (the framework's side is in 013_WAFramework/src/Atom.cs).
// Labels are looked up in this assembly's resources.xaml: an atom's by its class name, a part of a
// ValuesAtom by its view property's name, an enum value of a combo by "EnumType.Value".
using System;
using System.Collections;
using System.ComponentModel;
using Component = WAFramework.Component;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using CryptUtil;
using CustomControls;
using NovaPDFUtils;
using WAFramework;

namespace NovaPDFComponent
{
    /// <summary>A label and one control bound to one view property (a PropertyAtom labelled from this assembly).</summary>
    public class ValueAtom : PropertyAtom
    {
        /// <summary>Labelled by the class name, or for a plain ValueAtom (a part of a ValuesAtom) by the view property's name.</summary>
        public ValueAtom(string viewProperty, AtomControlKind kind)
            : base(viewProperty, kind)
        {
            if (GetType() == typeof(ValueAtom))
            {
                LabelKey = viewProperty;
            }
        }

        /// <summary>A combo of the values of an enum (all, or the ones given); the view property holds the chosen value.</summary>
        public ValueAtom(string viewProperty, Type enumType, params object[] values)
            : this(viewProperty, AtomControlKind.ComboBox)
        {
            Choices(values.Length > 0 ? values : Enum.GetValues(enumType));
        }

        /// <summary>Sets the combo's values, each shown as the resource with the given key ("EnumType.Value" by default).</summary>
        public ValueAtom Choices(IEnumerable values, Func<object, string> key = null)
        {
            SetChoices(values, v => FindString(key == null ? v.GetType().Name + "." + v : key(v)));
            return this;
        }

        /// <summary>A combo of the places a file can be (the framework's LocationLocal, LocationNetwork, LocationServer).</summary>
        public static ValueAtom Location(string viewProperty)
        {
            return new ValueAtom(viewProperty, AtomControlKind.ComboBox) { LabelKey = "LocationAtom" }.Choices(new object[] { NovaUtil.LocationType.Local, NovaUtil.LocationType.Network, NovaUtil.LocationType.Server }, v => LocationKeys[(int)v]);
        }

        /// <summary>The framework's names of the LocationType values, by value.</summary>
        public static readonly string[] LocationKeys = { "LocationLocal", "LocationNetwork", "LocationServer" };

        /// <summary>Limits a Numeric atom.</summary>
        public ValueAtom Range(double minimum, double maximum)
        {
            ((NumericSpin)ValueControl).Minimum = minimum;
            ((NumericSpin)ValueControl).Maximum = maximum;
            return this;
        }
    }

    /// <summary>
    /// An atom of several values of its component: one part (a ValueAtom or OptionAtom) each, stacked. The first part is
    /// labelled as the atom (its class name), the others by the key given or their own label key.
    /// </summary>
    public class ValuesAtom : Atom
    {
        private readonly StackPanel _panel = new StackPanel();

        public ValuesAtom()
        {
            Content = _panel;
        }

        protected ValueAtom Add(string viewProperty, AtomControlKind kind, string label = null)
        {
            return Add(new ValueAtom(viewProperty, kind), label);
        }

        protected T Add<T>(T part, string label = null) where T : Atom
        {
            part.LabelKey = _panel.Children.Count == 0 ? LabelKey : label ?? part.LabelKey;
            _panel.Children.Add(part);
            return part;
        }

        public override void FocusDefault()
        {
            ((Atom)_panel.Children[0]).FocusDefault();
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

    /// <summary>Passwords are kept in the presets encrypted, as the profile manager reads them.</summary>
    public static class StoredPassword
    {
        public const string Key = "ENCRYPTION_KEY_PLACEHOLDER";

        public static string Read(string stored)
        {
            return string.IsNullOrEmpty(stored) ? string.Empty : NovaCryptUtil.DecryptString(stored, Key);
        }

        public static string Write(string password)
        {
            return string.IsNullOrEmpty(password) ? string.Empty : NovaCryptUtil.EncryptString(password, Key);
        }
    }
}
