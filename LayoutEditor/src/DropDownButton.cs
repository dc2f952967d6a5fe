using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using WAFramework;

namespace LayoutEditor
{
    /// <summary>An item of a DropDownButton's list.</summary>
    public class DropDownItemTemplate
    {
        public string Name { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>A preset shown in a DropDownButton's list: its name, with the description as tool tip.</summary>
    public class OverlayItemTemplate : DropDownItemTemplate
    {
        public object Description { get; set; }
    }

    /// <summary>
    /// A toolbar button that drops down a list of presets with New and Manage links under it.
    /// A click raises DropDownButtonClick first (the handler fills ItemsList), then opens the list.
    /// Choosing an item raises DropDownListSelectionChanged with the list's own event arguments
    /// (OriginalSource is the ListBox; its logical parents are ScrollViewer, StackPanel, Border
    /// and the Popup). The face shows the resource keyed by the button's Name.
    /// </summary>
    public class DropDownButton : Atom
    {
        public static readonly RoutedEvent DropDownButtonClickEvent = EventManager.RegisterRoutedEvent("DropDownButtonClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DropDownButton));
        public static readonly RoutedEvent NewButtonClickEvent = EventManager.RegisterRoutedEvent("NewButtonClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DropDownButton));
        public static readonly RoutedEvent ManageButtonClickEvent = EventManager.RegisterRoutedEvent("ManageButtonClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DropDownButton));

        // Telemetry leaves a ToggleButton named "DropDownButton" out of its click records.
        private readonly ToggleButton _button = new ToggleButton { Name = "DropDownButton", MinWidth = 60, Padding = new Thickness(6, 2, 6, 2) };
        private readonly ListBox _list = new ListBox { MinWidth = 160, DisplayMemberPath = "Name" };
        private readonly StackPanel _links = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(4) };
        private readonly Hyperlink _newLink = new Hyperlink();
        private readonly Hyperlink _manageLink = new Hyperlink();
        private readonly Popup _popup;
        private Collection<DropDownItemTemplate> _itemsList;

        public event SelectionChangedEventHandler DropDownListSelectionChanged;

        public event RoutedEventHandler DropDownButtonClick
        {
            add { AddHandler(DropDownButtonClickEvent, value); }
            remove { RemoveHandler(DropDownButtonClickEvent, value); }
        }

        public event RoutedEventHandler NewButtonClick
        {
            add { AddHandler(NewButtonClickEvent, value); }
            remove { RemoveHandler(NewButtonClickEvent, value); }
        }

        public event RoutedEventHandler ManageButtonClick
        {
            add { AddHandler(ManageButtonClickEvent, value); }
            remove { RemoveHandler(ManageButtonClickEvent, value); }
        }

        public DropDownButton()
        {
            _list.ItemContainerStyle = new Style(typeof(ListBoxItem));
            _list.ItemContainerStyle.Setters.Add(new Setter(ToolTipProperty, new System.Windows.Data.Binding("Description")));
            _links.Children.Add(new TextBlock(_newLink) { Margin = new Thickness(0, 0, 12, 0) });
            _links.Children.Add(new TextBlock(_manageLink));
            StackPanel body = new StackPanel();
            body.Children.Add(new ScrollViewer { Content = _list, MaxHeight = 300, VerticalScrollBarVisibility = ScrollBarVisibility.Auto });
            body.Children.Add(_links);
            Border border = new Border { Child = body, BorderThickness = new Thickness(1), BorderBrush = System.Windows.SystemColors.ActiveBorderBrush, Background = System.Windows.SystemColors.WindowBrush };
            _popup = new Popup { PlacementTarget = _button, Placement = PlacementMode.Bottom, StaysOpen = false, Child = border };
            _popup.Closed += (s, e) => _button.IsChecked = false;

            _button.Click += Button_Click;
            _list.SelectionChanged += List_SelectionChanged;
            _newLink.Click += (s, e) => { _popup.IsOpen = false; Raise(NewButtonClickEvent); };
            _manageLink.Click += (s, e) => { _popup.IsOpen = false; Raise(ManageButtonClickEvent); };

            Grid grid = new Grid();
            grid.Children.Add(_button);
            grid.Children.Add(_popup);
            Content = grid;
            Loaded += (s, e) =>
            {
                _button.Content = FindString(string.IsNullOrEmpty(Name) ? LabelKey : Name);
                _newLink.Inlines.Clear();
                _newLink.Inlines.Add(FindString("SelectionNewButton"));
                _manageLink.Inlines.Clear();
                _manageLink.Inlines.Add(FindString("SelectionManageButton"));
            };
        }

        /// <summary>The items the list shows (set by the DropDownButtonClick handler).</summary>
        public Collection<DropDownItemTemplate> ItemsList
        {
            get { return _itemsList; }
            set
            {
                _itemsList = value;
                _list.ItemsSource = value;
                _list.SelectedIndex = -1;
            }
        }

        /// <summary>Centres the button in its toolbar cell and the list under it.</summary>
        public void SetCenterContainerStyle()
        {
            HorizontalAlignment = HorizontalAlignment.Center;
            _button.HorizontalContentAlignment = HorizontalAlignment.Center;
            _button.Margin = new Thickness(2);
            _popup.Placement = PlacementMode.Bottom;
        }

        /// <summary>Shows or hides the New and Manage links under the list.</summary>
        public void SetLinkVsibility(bool visible)
        {
            _links.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
        }

        public override void FocusDefault()
        {
            _button.Focus();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (_button.IsChecked == true)
            {
                _list.SelectedIndex = -1;
                Raise(DropDownButtonClickEvent);
                _popup.IsOpen = true;
            }
            else
            {
                _popup.IsOpen = false;
            }
        }

        private void List_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                DropDownListSelectionChanged?.Invoke(this, e);
                _popup.IsOpen = false;
            }
        }

        private void Raise(RoutedEvent routedEvent)
        {
            RaiseEvent(new RoutedEventArgs(routedEvent, this));
        }
    }
}
