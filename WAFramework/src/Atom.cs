// Atoms are the small controls a group (ProfileManager.NovaWork) stacks in its panel. The group sets
// each atom's DataContext to its Component (NovaWork.ApplyComponent), so an atom binds to the
// component's view properties (see Component). Restrictions reach an atom through Behavior, Show,
// Enable and Collapse (NovaWork.ApplyRestrictions); a collapsible atom is hidden until its group's
// SeparatorAtom is expanded.
//
// Writing a value atom: derive from PropertyAtom and name the view property and the control kind.
//     public class EmbedAllUsedFontsAtom : PropertyAtom
//     {
//         public EmbedAllUsedFontsAtom() : base("EmbedAllUsedFontsView", AtomControlKind.CheckBox) { }
//     }
// The label is the resource with the key LabelKey (the class name by default), looked up in
// LabelResources (by default resources.xaml at the root of the atom's assembly, e.g.
// pack://application:,,,/NovaPDFComponent;component/resources.xaml), then in WAFramework's
// presetsresources.xaml, the element tree and the application; without one the key is shown.
// The control is bound two-way to the view property, so a user change goes through
// Component.SetView and raises PreModify/PostModify. A ComboBox lists the view's XListView
// (ViewItems; SelectedItem is bound) unless SetChoices gives fixed values (SelectedValue is bound
// then). Numeric uses CustomControls.NumericSpin (Value bound; set Minimum, Maximum, DecimalPlaces
// on it in the constructor). ValueControl is the created control, for anything more an atom needs.
// A preset chooser derives from SelectionAtom instead (e.g. class FontsSelectionAtom : SelectionAtom {}).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using CustomControls;

namespace WAFramework
{
    public class AtomBehavior
    {
        public AtomBehavior()
        {
            IsVisible = true;
            IsAvailable = true;
        }

        public bool IsVisible { get; set; }
        public bool IsAvailable { get; set; }
        public bool IsCollapsable { get; set; }
    }

    public class Atom : UserControl
    {
        public Atom()
        {
            Behavior = new AtomBehavior();
            LabelKey = GetType().Name;
        }

        public AtomBehavior Behavior { get; set; }

        public void Show(bool show)
        {
            Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        public virtual void Enable(bool enabled)
        {
            IsEnabled = enabled;
        }

        /// <summary>Hides (true) or shows (false) a collapsible atom; others are left as they are.</summary>
        public void Collapse(bool collapse)
        {
            if (Behavior.IsCollapsable)
            {
                Show(!collapse && Behavior.IsVisible);
            }
        }

        /// <summary>Gives the keyboard focus to the atom's main control.</summary>
        public virtual void FocusDefault()
        {
            MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.First));
        }

        private static ResourceDictionary _frameworkResources;
        private static readonly Dictionary<string, ResourceDictionary> _assemblyResources = new Dictionary<string, ResourceDictionary>();

        /// <summary>WAFramework's own strings (presetsresources.xaml).</summary>
        public static ResourceDictionary FrameworkResources
        {
            get { return _frameworkResources ?? (_frameworkResources = Load("WAFramework", "presetsresources.xaml")); }
        }

        /// <summary>The resource key of the atom's label (the class name unless set).</summary>
        public string LabelKey { get; set; }

        /// <summary>The dictionary labels are looked up in first: resources.xaml at the root of the atom's assembly.</summary>
        protected virtual ResourceDictionary LabelResources
        {
            get
            {
                string assembly = GetType().Assembly.GetName().Name;
                lock (_assemblyResources)
                {
                    ResourceDictionary dictionary;
                    if (!_assemblyResources.TryGetValue(assembly, out dictionary))
                    {
                        dictionary = Load(assembly, "resources.xaml");
                        _assemblyResources[assembly] = dictionary;
                    }
                    return dictionary;
                }
            }
        }

        /// <summary>The string with the key from LabelResources, WAFramework, the element tree or the application; else the key.</summary>
        protected string FindString(string key)
        {
            object value = LabelResources.Contains(key) ? LabelResources[key] : FrameworkResources.Contains(key) ? FrameworkResources[key] : TryFindResource(key);
            return value as string ?? key;
        }

        private static ResourceDictionary Load(string assembly, string file)
        {
            try
            {
                return new ResourceDictionary { Source = new Uri("pack://application:,,,/" + assembly + ";component/" + file, UriKind.Absolute) };
            }
            catch (Exception)
            {
                return new ResourceDictionary();
            }
        }
    }

    public enum AtomControlKind
    {
        CheckBox,
        TextBox,
        Password,
        ComboBox,
        Numeric
    }

    /// <summary>An atom made of a label and one control bound to one view property (see the top of this file).</summary>
    public class PropertyAtom : Atom
    {
        private readonly Label _label;
        private bool _syncing;

        public PropertyAtom(string viewProperty, AtomControlKind kind)
        {
            ViewProperty = viewProperty;
            Kind = kind;

            DockPanel panel = new DockPanel { Margin = new Thickness(4, 2, 4, 2) };
            _label = new Label { MinWidth = 160 };
            switch (kind)
            {
                case AtomControlKind.CheckBox:
                    ValueControl = new CheckBox { VerticalAlignment = VerticalAlignment.Center };
                    ValueControl.SetBinding(ToggleButtonIsChecked, Bind(viewProperty));
                    break;
                case AtomControlKind.TextBox:
                    ValueControl = new TextBox();
                    ValueControl.SetBinding(TextBox.TextProperty, Bind(viewProperty));
                    break;
                case AtomControlKind.Password:
                    PasswordBox password = new PasswordBox();
                    password.PasswordChanged += Password_Changed;
                    DataContextChanged += (s, e) => WatchContext(e.OldValue, e.NewValue);
                    ValueControl = password;
                    break;
                case AtomControlKind.ComboBox:
                    ValueControl = new ComboBox();
                    ValueControl.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(ListProperty(viewProperty)));
                    ValueControl.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, Bind(viewProperty));
                    break;
                case AtomControlKind.Numeric:
                    ValueControl = new NumericSpin { Width = 100, HorizontalAlignment = HorizontalAlignment.Left };
                    ValueControl.SetBinding(NumericSpin.ValueProperty, Bind(viewProperty));
                    break;
            }
            if (kind != AtomControlKind.CheckBox)
            {
                DockPanel.SetDock(_label, Dock.Left);
                panel.Children.Add(_label);
            }
            panel.Children.Add(ValueControl);
            Content = panel;
            Loaded += (s, e) => SetLabel(FindString(LabelKey));
        }

        public string ViewProperty { get; private set; }
        public AtomControlKind Kind { get; private set; }
        public Control ValueControl { get; private set; }

        /// <summary>Fixed choices for a ComboBox atom: the view property holds the chosen value.</summary>
        protected void SetChoices(IEnumerable values, Func<object, string> text)
        {
            ComboBox combo = (ComboBox)ValueControl;
            BindingOperations.ClearBinding(combo, ItemsControl.ItemsSourceProperty);
            BindingOperations.ClearBinding(combo, System.Windows.Controls.Primitives.Selector.SelectedItemProperty);
            int index = 0;
            combo.ItemsSource = values.Cast<object>().Select(v => new ViewItem { Index = index++, Value = v, Text = text(v) }).ToList();
            combo.SelectedValuePath = "Value";
            combo.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedValueProperty, Bind(ViewProperty));
        }

        public override void FocusDefault()
        {
            ValueControl.Focus();
        }

        /// <summary>Reads the bound value again (e.g. after another value it depends on changed).</summary>
        public void UpdateValue()
        {
            foreach (DependencyProperty property in new[] { ToggleButtonIsChecked, TextBox.TextProperty, System.Windows.Controls.Primitives.Selector.SelectedValueProperty, System.Windows.Controls.Primitives.Selector.SelectedItemProperty, NumericSpin.ValueProperty })
            {
                BindingOperations.GetBindingExpression(ValueControl, property)?.UpdateTarget();
            }
            if (Kind == AtomControlKind.Password)
            {
                ReadPassword();
            }
        }

        private void SetLabel(string text)
        {
            if (ValueControl is CheckBox)
            {
                ((CheckBox)ValueControl).Content = text;
            }
            else
            {
                _label.Content = text;
            }
        }

        private static DependencyProperty ToggleButtonIsChecked
        {
            get { return System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty; }
        }

        private static Binding Bind(string path)
        {
            return new Binding(path) { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
        }

        private static string ListProperty(string viewProperty)
        {
            return (viewProperty.EndsWith("View") ? viewProperty.Substring(0, viewProperty.Length - 4) : viewProperty) + "ListView";
        }

        #region password (a PasswordBox cannot be bound)

        private void WatchContext(object oldContext, object newContext)
        {
            if (oldContext is INotifyPropertyChanged)
            {
                ((INotifyPropertyChanged)oldContext).PropertyChanged -= Context_PropertyChanged;
            }
            if (newContext is INotifyPropertyChanged)
            {
                ((INotifyPropertyChanged)newContext).PropertyChanged += Context_PropertyChanged;
            }
            ReadPassword();
        }

        private void Context_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == ViewProperty)
            {
                ReadPassword();
            }
        }

        private void ReadPassword()
        {
            System.Reflection.PropertyInfo property = DataContext == null ? null : DataContext.GetType().GetProperty(ViewProperty);
            string value = property == null ? null : property.GetValue(DataContext, null) as string;
            PasswordBox box = (PasswordBox)ValueControl;
            if (box.Password != (value ?? string.Empty))
            {
                _syncing = true;
                box.Password = value ?? string.Empty;
                _syncing = false;
            }
        }

        private void Password_Changed(object sender, RoutedEventArgs e)
        {
            System.Reflection.PropertyInfo property = DataContext == null ? null : DataContext.GetType().GetProperty(ViewProperty);
            if (!_syncing && property != null)
            {
                property.SetValue(DataContext, ((PasswordBox)ValueControl).Password, null);
            }
        }

        #endregion
    }
}
