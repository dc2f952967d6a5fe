// Stand-in for DoubleUpDown of the old WPF toolkit (namespace Microsoft.Windows.Controls), which no
// package feed serves: a number box with up and down buttons that raises ValueChanged.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Microsoft.Windows.Controls
{
    public class DoubleUpDown : UserControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double?), typeof(DoubleUpDown),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<object>), typeof(DoubleUpDown));

        private readonly TextBox _text = new TextBox();

        public DoubleUpDown()
        {
            Increment = 1;
            RepeatButton up = new RepeatButton { Content = "\u25B4", FontSize = 8 };
            RepeatButton down = new RepeatButton { Content = "\u25BE", FontSize = 8 };
            up.Click += (s, e) => Value = (Value ?? 0) + Increment;
            down.Click += (s, e) => Value = (Value ?? 0) - Increment;
            UniformGrid buttons = new UniformGrid { Rows = 2, Width = 16 };
            buttons.Children.Add(up);
            buttons.Children.Add(down);
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Right);
            panel.Children.Add(buttons);
            panel.Children.Add(_text);
            Content = panel;
            _text.LostFocus += (s, e) =>
            {
                double typed;
                if (double.TryParse(_text.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out typed))
                    Value = typed;
                else
                    _text.Text = Convert.ToString(Value, CultureInfo.CurrentCulture);
            };
        }

        public double? Value
        {
            get { return (double?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public double Increment { get; set; }

        public event RoutedPropertyChangedEventHandler<object> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DoubleUpDown box = (DoubleUpDown)d;
            box._text.Text = Convert.ToString(e.NewValue, CultureInfo.CurrentCulture);
            box.RaiseEvent(new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue, ValueChangedEvent));
        }
    }
}
