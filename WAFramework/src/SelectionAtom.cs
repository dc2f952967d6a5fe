using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace WAFramework
{
    /// <summary>
    /// The preset chooser of a group: a label, a combo of the component's Presets bound to its
    /// SelectedPreset, and the New and Manage buttons. The *SelectionAtom classes derive from it
    /// (the label is the resource keyed by the class name). A choice made by the user raises
    /// PresetSelectionChanged with the combo's SelectionChangedEventArgs; a choice made while the
    /// component's StoreEnabled is false (code moving the selection) raises nothing. When the atom
    /// is bound to a component it becomes the component's Selection, taking over the
    /// ManageButtonVisibility of a selection atom the component had before.
    /// </summary>
    public class SelectionAtom : Atom
    {
        private readonly Label _label;
        private readonly Button _newButton;
        private readonly Button _manageButton;

        public event RoutedEventHandler PresetSelectionChanged;
        public event RoutedEventHandler ManageButtonClick;
        public event RoutedEventHandler NewButtonClick;
        public event RoutedEventHandler ComboBoxOpened;

        public SelectionAtom()
        {
            DockPanel panel = new DockPanel { Margin = new Thickness(4, 2, 4, 2) };
            _label = new Label { MinWidth = 160 };
            _newButton = new Button { Margin = new Thickness(4, 0, 0, 0), MinWidth = 70 };
            _manageButton = new Button { Margin = new Thickness(4, 0, 0, 0), MinWidth = 70 };
            PresetsBox = new ComboBox { DisplayMemberPath = "Metadata.Name" };
            PresetsBox.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Presets"));
            PresetsBox.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, new Binding("SelectedPreset") { Mode = BindingMode.TwoWay });

            DockPanel.SetDock(_label, Dock.Left);
            DockPanel.SetDock(_manageButton, Dock.Right);
            DockPanel.SetDock(_newButton, Dock.Right);
            panel.Children.Add(_label);
            panel.Children.Add(_manageButton);
            panel.Children.Add(_newButton);
            panel.Children.Add(PresetsBox);
            Content = panel;

            _newButton.Click += (s, e) => NewButtonClick?.Invoke(this, e);
            _manageButton.Click += (s, e) => ManageButtonClick?.Invoke(this, e);
            PresetsBox.DropDownOpened += (s, e) => ComboBoxOpened?.Invoke(this, new RoutedEventArgs());
            PresetsBox.SelectionChanged += PresetsBox_SelectionChanged;
            DataContextChanged += SelectionAtom_DataContextChanged;
            Loaded += (s, e) =>
            {
                _label.Content = FindString(LabelKey);
                _newButton.Content = FindString("SelectionNewButton");
                _manageButton.Content = FindString("SelectionManageButton");
            };
        }

        public ComboBox PresetsBox { get; private set; }

        public Visibility ManageButtonVisibility
        {
            get { return _manageButton.Visibility; }
            set { _manageButton.Visibility = value; }
        }

        public override void FocusDefault()
        {
            PresetsBox.Focus();
        }

        private void PresetsBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Component component = DataContext as Component;
            if (e.AddedItems.Count > 0 && (component == null || component.StoreEnabled))
            {
                PresetSelectionChanged?.Invoke(this, e);
            }
        }

        private void SelectionAtom_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Component component = e.NewValue as Component;
            if (component != null)
            {
                SelectionAtom previous = component.Selection as SelectionAtom;
                if (previous != null && previous != this)
                {
                    ManageButtonVisibility = previous.ManageButtonVisibility;
                }
                component.Selection = this;
            }
        }
    }
}
