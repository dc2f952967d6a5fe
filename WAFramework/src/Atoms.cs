/*
 * Supplies the ready-made atoms a group places beside its value atoms: the preset's name and
 * description, two administrator check boxes, the group's closing separator and the location
 * chooser. Each builds its controls in the constructor, binds them to the component's view
 * properties and sets its texts through FindString once loaded. User actions are passed on as
 * events for the group to handle; the separator's event bubbles as a routed event, so a handler on
 * any ancestor receives it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace WAFramework
{
    public delegate void ExpandClickEventHandler(object sender, ExpandClickEventArgs e);

    public class ExpandClickEventArgs : RoutedEventArgs
    {
        public ExpandClickEventArgs(RoutedEvent routedEvent, object source, bool isExpanded)
            : base(routedEvent, source)
        {
            // True when the separator's toggle is checked after the click, that is, the
            // collapsible atoms are to be shown.
            IsExpanded = isExpanded;
        }

        public bool IsExpanded { get; private set; }
    }

    /// <summary>Name and description of the current preset (PresetNameView, PresetDescriptionView) and a Clear button.</summary>
    public class PresetMetadataAtom : Atom
    {
        private readonly Label _nameLabel = new Label { MinWidth = 160 };
        private readonly Label _descriptionLabel = new Label { MinWidth = 160 };
        private readonly Button _clearButton = new Button { Margin = new Thickness(4, 0, 0, 0), MinWidth = 70 };

        public event RoutedEventHandler ClearMetadataClick;

        /// <summary>Raised when the user edits the name or the description.</summary>
        public event RoutedEventHandler TagChanged;

        public PresetMetadataAtom()
        {
            NameBox = new TextBox { Name = "NameBox" };
            DescriptionBox = new TextBox { TextWrapping = TextWrapping.Wrap, AcceptsReturn = true, MinHeight = 40 };
            // PropertyChanged as the trigger writes each keystroke to the component instead of
            // waiting for the box to lose focus.
            NameBox.SetBinding(TextBox.TextProperty, new Binding("PresetNameView") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            DescriptionBox.SetBinding(TextBox.TextProperty, new Binding("PresetDescriptionView") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });

            DockPanel name = new DockPanel { Margin = new Thickness(4, 2, 4, 2) };
            DockPanel.SetDock(_nameLabel, Dock.Left);
            DockPanel.SetDock(_clearButton, Dock.Right);
            // A DockPanel fills the rest with its last child, so the docked label and button are
            // added first and the name box last.
            name.Children.Add(_nameLabel);
            name.Children.Add(_clearButton);
            name.Children.Add(NameBox);
            DockPanel description = new DockPanel { Margin = new Thickness(4, 2, 4, 2) };
            DockPanel.SetDock(_descriptionLabel, Dock.Left);
            description.Children.Add(_descriptionLabel);
            description.Children.Add(DescriptionBox);
            StackPanel panel = new StackPanel();
            panel.Children.Add(name);
            panel.Children.Add(description);
            Content = panel;

            NameBox.TextChanged += Text_Changed;
            DescriptionBox.TextChanged += Text_Changed;
            _clearButton.Click += ClearButton_Click;
            // The texts are set on Loaded because FindString's last lookup, TryFindResource,
            // searches the element tree the atom joins when placed.
            Loaded += (s, e) =>
            {
                _nameLabel.Content = FindString("PresetNameLabel");
                _descriptionLabel.Content = FindString("PresetDescriptionLabel");
                _clearButton.Content = FindString("PresetClearButton");
            };
        }

        public TextBox NameBox { get; private set; }
        public TextBox DescriptionBox { get; private set; }

        public override void FocusDefault()
        {
            NameBox.SelectAll();
            NameBox.Focus();
        }

        private void Text_Changed(object sender, TextChangedEventArgs e)
        {
            // Only edits made while the box has keyboard focus raise TagChanged; text pushed by
            // the binding, such as another preset's name, does not.
            if (((TextBox)sender).IsKeyboardFocusWithin)
            {
                TagChanged?.Invoke(this, e);
            }
        }

        private void ClearButton_Click(object sender, RoutedEventArgs e)
        {
            // The fields are cleared only when the DataContext is a Component; ClearMetadataClick
            // is raised in every case.
            Component component = DataContext as Component;
            if (component != null)
            {
                component.PresetNameView = string.Empty;
                component.PresetDescriptionView = string.Empty;
            }
            ClearMetadataClick?.Invoke(this, e);
        }
    }

    /// <summary>Administrator's tools (hidden until NovaWork.ShowAdminTools): the preset's private flag; Admin follows each change.</summary>
    public class AdminToolsAtom : PropertyAtom
    {
        public event RoutedEventHandler Admin;

        public AdminToolsAtom()
            : base("PresetPrivateView", AtomControlKind.CheckBox)
        {
            // Starts collapsed; the group shows it when administrator tools are shown.
            Visibility = Visibility.Collapsed;
            ((CheckBox)ValueControl).Click += (s, e) => Admin?.Invoke(this, e);
        }
    }

    /// <summary>The preset's default flag and the Enforce restrictions button (hidden unless shown by NovaWork).</summary>
    public class AdminDefaultAtom : PropertyAtom
    {
        private readonly Button _enforceButton = new Button { Margin = new Thickness(8, 0, 0, 0), MinWidth = 70 };

        public event RoutedEventHandler EnforceRestrictions;

        public AdminDefaultAtom()
            : base("PresetDefaultView", AtomControlKind.CheckBox)
        {
            Visibility = Visibility.Collapsed;
            // The check box is moved after the new button, so the button docks right and the check
            // box, now the last child, fills the rest; a CheckBox atom has no separate label.
            DockPanel panel = (DockPanel)Content;
            panel.Children.Remove(ValueControl);
            DockPanel.SetDock(_enforceButton, Dock.Right);
            panel.Children.Add(_enforceButton);
            panel.Children.Add(ValueControl);
            _enforceButton.Click += (s, e) => EnforceRestrictions?.Invoke(this, e);
            // This handler runs after the base's Loaded handler, which puts the label text on the
            // check box.
            Loaded += (s, e) => _enforceButton.Content = FindString("EnforceRestrictionsButton");
        }
    }

    /// <summary>The line closing a group, with the button that shows or hides its collapsible atoms.</summary>
    public class SeparatorAtom : Atom
    {
        /// <summary>
        /// Bubbling lets a panel holding many groups handle every separator with one AddHandler.
        /// </summary>
        public static readonly RoutedEvent ExpandButtonClickEvent = EventManager.RegisterRoutedEvent("ExpandButtonClick", RoutingStrategy.Bubble, typeof(ExpandClickEventHandler), typeof(SeparatorAtom));

        private readonly ToggleButton _expandButton = new ToggleButton { HorizontalAlignment = HorizontalAlignment.Right, MinWidth = 70 };

        public SeparatorAtom()
        {
            StackPanel panel = new StackPanel { Margin = new Thickness(4, 2, 4, 2) };
            panel.Children.Add(_expandButton);
            panel.Children.Add(new Separator());
            Content = panel;
            _expandButton.Click += (s, e) =>
            {
                // When Click runs, the ToggleButton has already switched IsChecked, so the text
                // and IsExpanded show the new state.
                UpdateText();
                RaiseEvent(new ExpandClickEventArgs(ExpandButtonClickEvent, this, IsExpanded));
            };
            Loaded += (s, e) => UpdateText();
        }

        public event ExpandClickEventHandler ExpandButtonClick
        {
            add { AddHandler(ExpandButtonClickEvent, value); }
            remove { RemoveHandler(ExpandButtonClickEvent, value); }
        }

        public bool IsExpanded
        {
            // IsChecked is a nullable bool, so the indeterminate null counts as collapsed.
            get { return _expandButton.IsChecked == true; }
        }

        private void UpdateText()
        {
            // "More" is shown while collapsed and "Less" while expanded.
            _expandButton.Content = FindString(IsExpanded ? "SeparatorLessButton" : "SeparatorMoreButton");
        }
    }

    /// <summary>
    /// Where the preset's file lives: the component's LocationListView (ViewItems of Local, Network,
    /// Server; texts LocationLocal, LocationNetwork, LocationServer) and LocationView, the chosen item.
    /// </summary>
    public class LocationAtom : PropertyAtom
    {
        /// <summary>
        /// The ComboBox kind binds its items to LocationListView, the name with "View" replaced,
        /// and SelectedItem to LocationView.
        /// </summary>
        public LocationAtom()
            : base("LocationView", AtomControlKind.ComboBox)
        {
        }

        /// <summary>Target of Component.Refresh: reads the location again after a change of the component.</summary>
        public void RefreshHandlerImpl(object sender, string info)
        {
            // UpdateValue pushes LocationView into the combo's selection again.
            UpdateValue();
        }
    }
}
