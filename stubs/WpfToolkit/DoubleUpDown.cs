// Stand-in for DoubleUpDown of the old WPF toolkit (namespace Microsoft.Windows.Controls), which no
// package feed serves: only what telemetry uses, the control's type and its ValueChanged event.
// Nothing in the suite creates one.
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Windows.Controls
{
    public class DoubleUpDown : UserControl
    {
        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<object>), typeof(DoubleUpDown));

        public event RoutedPropertyChangedEventHandler<object> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }
    }
}
