/*
 * Turns a ProductEdition value plus a section name, given as the converter parameter, into Visible
 * or Collapsed; converting back yields no value.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Ops
{
    public class EditionToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A section is Visible only when both inputs are set and a rule matches. For example,
            // parameter "Tools" with edition special gives Collapsed, and so does any unlisted
            // parameter. "Password" is hidden for just one edition.
            if (value != null && parameter != null)
                if ((parameter as string) == "GettingStarted" && (ProductEdition)value != ProductEdition.special ||
                    (parameter as string) == "Tools" && (ProductEdition)value != ProductEdition.special ||
                    (parameter as string) == "Password" && (ProductEdition)value != ProductEdition.doPDF)
                    return Visibility.Visible;
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
