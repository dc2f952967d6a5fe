using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace ProfileManager
{
    /// <summary>
    /// Shows an element only when the bound version matches the version given as converter parameter.
    /// Elements stay visible when no version or no parameter is given.
    /// </summary>
    public class VersionToVisibilityConverter : IValueConverter
    {       
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null && parameter!=null)
            {
                // Throws if the value is not a Version or the parameter is not a string.
                if (((Version)value).ToString() == (string) parameter)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
            // A missing value or parameter keeps the element shown.
            return Visibility.Visible;
        }

        // ConvertBack is not supported in this implementation
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
