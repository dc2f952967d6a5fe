using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using WAFramework;

namespace NovaPDFComponent
{
    /// <summary>
    /// A list of values of the component (ItemsSource bound to listView, SelectedItem to
    /// selectedView) under the atom's label, with buttons that call the component.
    /// </summary>
    public class ListAtom : Atom
    {
        private readonly Label _label = new Label();
        private readonly StackPanel _buttons = new StackPanel { Orientation = Orientation.Horizontal };

        public ListAtom(string listView, string selectedView)
        {
            List = new ListBox { MinHeight = 80, MaxHeight = 160 };
            List.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(listView));
            List.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, new Binding(selectedView) { Mode = BindingMode.TwoWay });
            StackPanel panel = new StackPanel { Margin = new Thickness(4, 2, 4, 2) };
            panel.Children.Add(_label);
            panel.Children.Add(List);
            panel.Children.Add(_buttons);
            Content = panel;
            Loaded += (s, e) => _label.Content = FindString(LabelKey);
        }

        public ListBox List { get; private set; }

        /// <summary>Adds a control before the buttons (e.g. the value a button adds).</summary>
        protected void AddControl(Control control)
        {
            control.Margin = new Thickness(0, 2, 4, 2);
            _buttons.Children.Add(control);
        }

        /// <summary>Adds a button labelled by the resource labelKey that calls click with the component.</summary>
        protected void AddButton(string labelKey, Action<Component> click)
        {
            Button button = new Button { MinWidth = 70 };
            button.Click += (s, e) =>
            {
                if (DataContext is Component)
                {
                    click((Component)DataContext);
                }
            };
            Loaded += (s, e) => button.Content = FindString(labelKey);
            AddControl(button);
        }

        public override void FocusDefault()
        {
            List.Focus();
        }
    }
}
