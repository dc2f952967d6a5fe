using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace NovaPDFUtils.BreadcrumbDefinition
{
    public delegate void BreadcrumbItemEventHandler(object sender, BreadcrumbItemEventArgs e);

    /// <summary>One crumb of the selected path: a data object of the tree under BreadcrumbBar.Root.</summary>
    public class BreadcrumbItem
    {
        public BreadcrumbItem(object data, BreadcrumbItem parent, string traceValue)
        {
            Data = data;
            ParentBreadcrumbItem = parent;
            TraceValue = traceValue;
        }

        public object Data { get; private set; }
        public BreadcrumbItem ParentBreadcrumbItem { get; private set; }

        /// <summary>The crumb's text, which is also its part of BreadcrumbBar.Path.</summary>
        public string TraceValue { get; private set; }
    }

    public class BreadcrumbItemEventArgs : RoutedEventArgs
    {
        public BreadcrumbItemEventArgs(RoutedEvent routedEvent, object source, BreadcrumbItem item)
            : base(routedEvent, source)
        {
            Item = item;
        }

        public BreadcrumbItem Item { get; private set; }
    }

    /// <summary>
    /// The button of one crumb. Executing SelectCommand on it selects its crumb in the bar
    /// (<c>BreadcrumbButton.SelectCommand.Execute(null, button)</c>); Click alone selects nothing.
    /// </summary>
    public class BreadcrumbButton : Button
    {
        public static readonly RoutedCommand SelectCommand = new RoutedCommand("Select", typeof(BreadcrumbButton));

        static BreadcrumbButton()
        {
            CommandManager.RegisterClassCommandBinding(typeof(BreadcrumbButton), new CommandBinding(SelectCommand, (s, e) =>
            {
                BreadcrumbButton button = (BreadcrumbButton)s;
                if (button.Bar != null)
                {
                    button.Bar.Select(button.Item);
                }
                e.Handled = true;
            }));
        }

        public BreadcrumbItem Item { get; internal set; }
        internal BreadcrumbBar Bar { get; set; }
    }

    /// <summary>
    /// A bar of crumbs for a path in a tree of data objects. Root is the tree's top object; the
    /// children of an object are the object itself when it is a list, else the list in its property
    /// named ChildrenPath; the text of an object is its ToString(). Path is the texts from the root
    /// down, each followed by "\" (e.g. "Profile\Save Options\"); setting it selects that crumb and
    /// raises SelectedBreadcrumbChanged. Each crumb with children has a drop-down of them: opening it
    /// raises BreadcrumbItemDropDownOpened before the list is read, closing it
    /// BreadcrumbItemDropDownClosed. A click on a crumb raises ButtonSelectionChanging (its
    /// OriginalSource is the crumb's BreadcrumbButton) and a choice in a drop-down raises
    /// MenuSelectionChanging (OriginalSource: the MenuItem); when they have handlers, the handlers
    /// carry the selection out (raise Click on the menu item, execute SelectCommand on the button),
    /// otherwise the bar selects at once.
    /// </summary>
    public class BreadcrumbBar : UserControl
    {
        public static readonly RoutedEvent SelectedBreadcrumbChangedEvent = EventManager.RegisterRoutedEvent("SelectedBreadcrumbChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(BreadcrumbBar));
        public static readonly RoutedEvent BreadcrumbItemDropDownOpenedEvent = EventManager.RegisterRoutedEvent("BreadcrumbItemDropDownOpened", RoutingStrategy.Bubble, typeof(BreadcrumbItemEventHandler), typeof(BreadcrumbBar));
        public static readonly RoutedEvent BreadcrumbItemDropDownClosedEvent = EventManager.RegisterRoutedEvent("BreadcrumbItemDropDownClosed", RoutingStrategy.Bubble, typeof(BreadcrumbItemEventHandler), typeof(BreadcrumbBar));
        public static readonly RoutedEvent ButtonSelectionChangingEvent = EventManager.RegisterRoutedEvent("ButtonSelectionChanging", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(BreadcrumbBar));
        public static readonly RoutedEvent MenuSelectionChangingEvent = EventManager.RegisterRoutedEvent("MenuSelectionChanging", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(BreadcrumbBar));

        private readonly StackPanel _panel = new StackPanel { Orientation = Orientation.Horizontal };
        private object _root;
        private int _buttonHandlers;
        private int _menuHandlers;

        public BreadcrumbBar()
        {
            Content = _panel;
        }

        #region events

        public event RoutedEventHandler SelectedBreadcrumbChanged
        {
            add { AddHandler(SelectedBreadcrumbChangedEvent, value); }
            remove { RemoveHandler(SelectedBreadcrumbChangedEvent, value); }
        }

        public event BreadcrumbItemEventHandler BreadcrumbItemDropDownOpened
        {
            add { AddHandler(BreadcrumbItemDropDownOpenedEvent, value); }
            remove { RemoveHandler(BreadcrumbItemDropDownOpenedEvent, value); }
        }

        public event BreadcrumbItemEventHandler BreadcrumbItemDropDownClosed
        {
            add { AddHandler(BreadcrumbItemDropDownClosedEvent, value); }
            remove { RemoveHandler(BreadcrumbItemDropDownClosedEvent, value); }
        }

        public event RoutedEventHandler ButtonSelectionChanging
        {
            add { AddHandler(ButtonSelectionChangingEvent, value); _buttonHandlers++; }
            remove { RemoveHandler(ButtonSelectionChangingEvent, value); _buttonHandlers--; }
        }

        public event RoutedEventHandler MenuSelectionChanging
        {
            add { AddHandler(MenuSelectionChangingEvent, value); _menuHandlers++; }
            remove { RemoveHandler(MenuSelectionChangingEvent, value); _menuHandlers--; }
        }

        #endregion

        #region properties

        /// <summary>The top object of the tree; setting it shows it as the only crumb (no event).</summary>
        public object Root
        {
            get { return _root; }
            set
            {
                _root = value;
                RootItem = value == null ? null : new BreadcrumbItem(value, null, Convert.ToString(value));
                Show(RootItem);
            }
        }

        public BreadcrumbItem RootItem { get; private set; }

        public BreadcrumbItem SelectedBreadcrumb { get; private set; }

        /// <summary>The name of the property holding an object's children (e.g. "Crumbs").</summary>
        public string ChildrenPath { get; set; }

        public string Path
        {
            get
            {
                string path = string.Empty;
                for (BreadcrumbItem item = SelectedBreadcrumb; item != null; item = item.ParentBreadcrumbItem)
                {
                    path = item.TraceValue + "\\" + path;
                }
                return path;
            }
            set
            {
                BreadcrumbItem item = RootItem;
                string[] parts = (value ?? string.Empty).Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; item != null && i < parts.Length; i++)
                {
                    if (i == 0 && string.Equals(parts[0], item.TraceValue, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    item = FindChild(item, parts[i]);
                }
                Select(item ?? RootItem);
            }
        }

        #endregion

        /// <summary>Makes the item the selected crumb and raises SelectedBreadcrumbChanged.</summary>
        public void Select(BreadcrumbItem item)
        {
            Show(item);
            if (RootItem != null)
            {
                RaiseEvent(new RoutedEventArgs(SelectedBreadcrumbChangedEvent, this));
            }
        }

        private void Show(BreadcrumbItem item)
        {
            SelectedBreadcrumb = item;
            _panel.Children.Clear();
            List<BreadcrumbItem> chain = new List<BreadcrumbItem>();
            for (; item != null; item = item.ParentBreadcrumbItem)
            {
                chain.Insert(0, item);
            }
            foreach (BreadcrumbItem crumb in chain)
            {
                BreadcrumbButton button = new BreadcrumbButton { Item = crumb, Bar = this, Content = crumb.TraceValue, Padding = new Thickness(4, 1, 4, 1) };
                button.PreviewMouseLeftButtonDown += Button_PreviewMouseLeftButtonDown;
                _panel.Children.Add(button);
                if (Children(crumb.Data) != null)
                {
                    _panel.Children.Add(CreateDropDown(crumb));
                }
            }
        }

        private Button CreateDropDown(BreadcrumbItem crumb)
        {
            Button arrow = new Button { Content = "\u203A", Padding = new Thickness(3, 1, 3, 1) };
            ContextMenu menu = new ContextMenu { PlacementTarget = arrow, Placement = PlacementMode.Bottom };
            arrow.Click += (s, e) =>
            {
                RaiseEvent(new BreadcrumbItemEventArgs(BreadcrumbItemDropDownOpenedEvent, this, crumb));
                menu.Items.Clear();
                foreach (object child in Children(crumb.Data))
                {
                    MenuItem entry = new MenuItem { Header = Convert.ToString(child), Tag = new BreadcrumbItem(child, crumb, Convert.ToString(child)) };
                    entry.Click += (ms, me) =>
                    {
                        menu.IsOpen = false;
                        Select((BreadcrumbItem)entry.Tag);
                    };
                    entry.PreviewMouseLeftButtonUp += MenuItem_PreviewMouseLeftButtonUp;
                    menu.Items.Add(entry);
                }
                menu.IsOpen = true;
            };
            menu.Closed += (s, e) => RaiseEvent(new BreadcrumbItemEventArgs(BreadcrumbItemDropDownClosedEvent, this, crumb));
            return arrow;
        }

        private void Button_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            if (_buttonHandlers > 0)
            {
                ((BreadcrumbButton)sender).RaiseEvent(new RoutedEventArgs(ButtonSelectionChangingEvent, sender));
            }
            else
            {
                SelectCommand(sender);
            }
        }

        private static void SelectCommand(object button)
        {
            BreadcrumbButton.SelectCommand.Execute(null, (BreadcrumbButton)button);
        }

        private void MenuItem_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_menuHandlers > 0)
            {
                e.Handled = true;
                RaiseEvent(new RoutedEventArgs(MenuSelectionChangingEvent, sender));
            }
        }

        private BreadcrumbItem FindChild(BreadcrumbItem parent, string trace)
        {
            IEnumerable children = Children(parent.Data);
            if (children != null)
            {
                foreach (object child in children)
                {
                    if (string.Equals(Convert.ToString(child), trace, StringComparison.OrdinalIgnoreCase))
                    {
                        return new BreadcrumbItem(child, parent, Convert.ToString(child));
                    }
                }
            }
            return null;
        }

        private IEnumerable Children(object data)
        {
            if (data is IEnumerable && !(data is string))
            {
                return (IEnumerable)data;
            }
            PropertyInfo property = (data == null || string.IsNullOrEmpty(ChildrenPath)) ? null : data.GetType().GetProperty(ChildrenPath);
            IEnumerable children = property == null ? null : property.GetValue(data, null) as IEnumerable;
            return children != null && children.GetEnumerator().MoveNext() ? children : null;
        }
    }
}
