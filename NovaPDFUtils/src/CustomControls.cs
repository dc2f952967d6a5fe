/*
 * Builds three WPF controls in code, each assembling its child controls in its constructor.
 * NumericSpin holds a double in a dependency property whose coerce callback clamps and rounds
 * every write, and keeps a text box and two repeat buttons in step with it. TimePicker maps a
 * TimeSpan onto an hours and a minutes combo box by selected index, with a flag that stops its own
 * index changes from being read back. ImageDropDownButton binds a toggle button's IsChecked
 * two-way to a popup's IsOpen and forwards choices in the popup's list as its own event.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace CustomControls
{
    /// <summary>A number box with up and down buttons, kept between Minimum and Maximum (unbounded unless set) and rounded to DecimalPlaces.</summary>
    public class NumericSpin : UserControl
    {
        public delegate void ValueChangedDelegate(object sender, EventArgs e);

        /// <summary>
        /// Every write, whether from code, a binding or the repeat buttons, passes through Clamp
        /// before it is stored. The change callback runs only when the stored value actually
        /// differs, which is why ReadText redraws the text itself.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(NumericSpin),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((NumericSpin)d).OnValueChanged(), (d, v) => ((NumericSpin)d).Clamp((double)v)));

        private readonly TextBox _text = new TextBox { VerticalContentAlignment = VerticalAlignment.Center };

        public event ValueChangedDelegate ValueChangedEvent;

        public NumericSpin()
        {
            // double.MinValue is the most negative double, so by default no bound applies.
            // Changing Minimum, Maximum or DecimalPlaces later does not re-clamp the current
            // Value; the change takes effect at the next write.
            Minimum = double.MinValue;
            Maximum = double.MaxValue;
            Increment = 1;
            RepeatButton up = new RepeatButton { Content = "\u25B4", FontSize = 8 };
            RepeatButton down = new RepeatButton { Content = "\u25BE", FontSize = 8 };
            up.Click += (s, e) => Value += Increment;
            down.Click += (s, e) => Value -= Increment;
            UniformGrid buttons = new UniformGrid { Rows = 2, Width = 16 };
            buttons.Children.Add(up);
            buttons.Children.Add(down);
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Right);
            panel.Children.Add(buttons);
            panel.Children.Add(_text);
            Content = panel;
            _text.LostFocus += (s, e) => ReadText();
            _text.KeyDown += (s, e) =>
            {
                if (e.Key == System.Windows.Input.Key.Enter)
                {
                    ReadText();
                }
            };
            // The default 0.0 never fires the change callback, so the text box is filled once
            // here.
            ShowValue();
        }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public double Minimum { get; set; }
        public double Maximum { get; set; }
        public double Increment { get; set; }
        public int DecimalPlaces { get; set; }

        /// <summary>
        /// Clamps first, then rounds half to even at DecimalPlaces. With the default DecimalPlaces
        /// of 0 and an Increment of 0.5, 0 + 0.5 rounds back to 0, so the up button has no effect;
        /// with Minimum 0, Maximum 10 and DecimalPlaces 1, 10.46 becomes 10 and 3.46 becomes 3.5.
        /// </summary>
        private double Clamp(double value)
        {
            return Math.Round(Math.Max(Minimum, Math.Min(Maximum, value)), DecimalPlaces);
        }

        private void ReadText()
        {
            double value;
            // Text that does not parse in the current culture leaves Value unchanged, and the
            // following ShowValue replaces the typed text with the last good value.
            if (double.TryParse(_text.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out value))
            {
                Value = value;
            }
            ShowValue();
        }

        private void ShowValue()
        {
            // Formats with exactly DecimalPlaces digits in the current culture, the same culture
            // ReadText parses with: 3.5 with DecimalPlaces 2 shows as "3.50", or "3,50" where the
            // culture uses a comma.
            _text.Text = Value.ToString("F" + DecimalPlaces, CultureInfo.CurrentCulture);
        }

        private void OnValueChanged()
        {
            ShowValue();
            // Raised for every effective change, from code and bindings as well as from typing or
            // the buttons, after the text has been updated.
            ValueChangedEvent?.Invoke(this, EventArgs.Empty);
        }
    }

    public delegate void TimeSelectedChangedEventHandler(object sender, TimeSelectedChangedRoutedEventArgs e);

    public class TimeSelectedChangedRoutedEventArgs : RoutedEventArgs
    {
        public TimeSelectedChangedRoutedEventArgs(RoutedEvent routedEvent, TimeSpan oldTime, TimeSpan newTime)
            : base(routedEvent)
        {
            OldTime = oldTime;
            NewTime = newTime;
        }

        public TimeSpan OldTime { get; private set; }
        public TimeSpan NewTime { get; private set; }
    }

    /// <summary>A time of day chosen as hours and minutes.</summary>
    public class TimePicker : UserControl
    {
        public static readonly RoutedEvent SelectedTimeChangedEvent = EventManager.RegisterRoutedEvent("SelectedTimeChanged", RoutingStrategy.Bubble, typeof(TimeSelectedChangedEventHandler), typeof(TimePicker));

        public static readonly DependencyProperty SelectedTimeProperty = DependencyProperty.Register("SelectedTime", typeof(TimeSpan), typeof(TimePicker),
            new FrameworkPropertyMetadata(TimeSpan.Zero, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((TimePicker)d).OnSelectedTimeChanged((TimeSpan)e.OldValue, (TimeSpan)e.NewValue)));

        private readonly ComboBox _hours = new ComboBox { Width = 50 };
        private readonly ComboBox _minutes = new ComboBox { Width = 50 };
        private bool _updating;

        public TimePicker()
        {
            // Each item's index equals the number it shows (index 7 is "07"), which lets ReadTime
            // and OnSelectedTimeChanged use SelectedIndex directly as hours and minutes.
            for (int i = 0; i < 60; i++)
            {
                if (i < 24)
                {
                    _hours.Items.Add(i.ToString("00"));
                }
                _minutes.Items.Add(i.ToString("00"));
            }
            // Set before the SelectionChanged handlers are attached, so these assignments do not
            // call ReadTime.
            _hours.SelectedIndex = 0;
            _minutes.SelectedIndex = 0;
            _hours.SelectionChanged += (s, e) => ReadTime();
            _minutes.SelectionChanged += (s, e) => ReadTime();
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(_hours);
            panel.Children.Add(new TextBlock { Text = ":", Margin = new Thickness(2, 0, 2, 0), VerticalAlignment = VerticalAlignment.Center });
            panel.Children.Add(_minutes);
            Content = panel;
        }

        public event TimeSelectedChangedEventHandler SelectedTimeChanged
        {
            add { AddHandler(SelectedTimeChangedEvent, value); }
            remove { RemoveHandler(SelectedTimeChangedEvent, value); }
        }

        public TimeSpan SelectedTime
        {
            get { return (TimeSpan)GetValue(SelectedTimeProperty); }
            set { SetValue(SelectedTimeProperty, value); }
        }

        private void ReadTime()
        {
            if (!_updating && _hours.SelectedIndex >= 0 && _minutes.SelectedIndex >= 0)
            {
                SelectedTime = new TimeSpan(_hours.SelectedIndex, _minutes.SelectedIndex, 0);
            }
        }

        private void OnSelectedTimeChanged(TimeSpan oldTime, TimeSpan newTime)
        {
            // Without the flag, setting the hours index would run ReadTime with the old minutes:
            // going from 10:30 to 11:45 would first write 11:30 back into SelectedTime.
            _updating = true;
            // Only the Hours and Minutes components are shown, so the days and seconds of the
            // TimeSpan stay in SelectedTime but not in the combo boxes; ReadTime always writes
            // seconds as 0.
            _hours.SelectedIndex = newTime.Hours;
            _minutes.SelectedIndex = newTime.Minutes;
            _updating = false;
            RaiseEvent(new TimeSelectedChangedRoutedEventArgs(SelectedTimeChangedEvent, oldTime, newTime));
        }
    }

    /// <summary>A button showing an image that drops down a list; choosing in the list raises DropDownListSelectionChanged.</summary>
    public class ImageDropDownButton : UserControl
    {
        private readonly ToggleButton _button = new ToggleButton();
        private readonly Image _image = new Image { Width = 16, Height = 16 };
        private readonly ListBox _list = new ListBox { MinWidth = 120 };

        public event SelectionChangedEventHandler DropDownListSelectionChanged;

        public ImageDropDownButton()
        {
            StackPanel face = new StackPanel { Orientation = Orientation.Horizontal };
            face.Children.Add(_image);
            face.Children.Add(new TextBlock { Text = "\u25BE", Margin = new Thickness(3, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center });
            _button.Content = face;
            Popup popup = new Popup { PlacementTarget = _button, Placement = PlacementMode.Bottom, StaysOpen = false, Child = _list };
            // Two-way, so clicking the toggle opens the popup, and a click outside closes the
            // popup (StaysOpen is false), which unchecks the toggle.
            popup.SetBinding(Popup.IsOpenProperty, new System.Windows.Data.Binding("IsChecked") { Source = _button, Mode = System.Windows.Data.BindingMode.TwoWay });
            _list.SelectionChanged += (s, e) =>
            {
                // Unchecking closes the popup through the binding before the choice is passed on
                // with the list's own event args.
                _button.IsChecked = false;
                DropDownListSelectionChanged?.Invoke(this, e);
            };
            Grid grid = new Grid();
            grid.Children.Add(_button);
            grid.Children.Add(popup);
            Content = grid;
        }

        public ImageSource ImageSource
        {
            get { return _image.Source; }
            set { _image.Source = value; }
        }

        public IEnumerable ItemsSource
        {
            get { return _list.ItemsSource; }
            set { _list.ItemsSource = value; }
        }

        public object SelectedItem
        {
            get { return _list.SelectedItem; }
            // Setting this from code also fires the list's SelectionChanged, so it too closes the
            // popup and raises DropDownListSelectionChanged.
            set { _list.SelectedItem = value; }
        }
    }
}
