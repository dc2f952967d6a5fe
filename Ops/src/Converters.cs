/*
 * Provides two WPF binding converters. One takes five bools and a mode string and returns Visible
 * or Collapsed. The other prefixes a value with an opening bracket. Neither converts back.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace Ops
{
    public class Bool5ToVisibleConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Needs at least five values; if any of the first five is still unset, the result is
            // Collapsed.
            if (values != null)
                if (values[0] != DependencyProperty.UnsetValue &&
                    values[1] != DependencyProperty.UnsetValue &&
                    values[2] != DependencyProperty.UnsetValue &&
                    values[3] != DependencyProperty.UnsetValue &&
                    values[4] != DependencyProperty.UnsetValue)
                {
                    // The binding must supply values in this order, and each must be a bool for
                    // the casts to succeed.
                    bool easy = (bool)values[0];
                    bool advanced = (bool)values[1];
                    bool edition = (bool)values[2];
                    bool trial = (bool)values[3];
                    bool activated = (bool)values[4];
                    
                   

                    // The parameter must be non-null. For example, edition=false, trial=false,
                    // advanced=true and activated=true gives Visible; the same with
                    // activated=false gives Collapsed.
                    if (parameter.ToString() == "Edition")            
                    {
                        if ((edition == false && trial == false) && (advanced || easy)&&activated)
                        {
                            return Visibility.Visible;
                        }
                    }
                    else
                    {
                        // Here activated is ignored, and only all four other flags being false
                        // shows the element; any other parameter falls through to Collapsed.
                        if (parameter.ToString() == "NotEdition")
                        {
                            if (edition == false && easy == false && advanced == false && trial == false)
                            {
                                return Visibility.Visible;
                            }
                        }

                    }
                   
                }
            return Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            // Returns five nulls rather than recovering the inputs.
            return new object[5];
        }
    } 
    
    [ValueConversion(typeof(string), typeof(string))]
    public class OneBracketConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            if (value != null)
                if (value != DependencyProperty.UnsetValue)
                   return "(" + value.ToString()+" ";
            // Both null and UnsetValue produce an empty string.
            return string.Empty;
        }

        // No need to implement converting back on a one-way binding
        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        { return new object(); }
    }

   
}
