/*
 * Converts a length between a stored base unit and the unit bound as the second value, and back
 * again. Convert divides by 1000, 10000 or 25400 for millimeters, centimeters or inches;
 * 25400/1000 gives 25.4 mm per inch, so all three share one base. For example, 210000 shown in
 * millimeters becomes 210, or 21 in centimeters. The last unit Convert saw is kept in the instance
 * for ConvertBack.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Ops
{
    public class UnitConverter : IMultiValueConverter
    {
        private Unit unit;

        public object Convert(object[] values, Type targetType, object parameter,
            CultureInfo culture)
        {
            // Returning UnsetValue when either bound value is unset, or when the unit matches none
            // of the three cases, leaves the target without a value.
            if (values != null && values[0] != System.Windows.DependencyProperty.UnsetValue && values[1] != System.Windows.DependencyProperty.UnsetValue)
            {
                if ((Unit)values[1] == Unit.Milimeters)
                {
                    unit = Unit.Milimeters;
                    return (double)values[0] / 1000;
                }
                else if ((Unit)values[1] == Unit.Centimeters)
                {
                    unit = Unit.Centimeters;
                    return (double)values[0] / 10000;
                }
                else if ((Unit)values[1] == Unit.Inches)
                {
                    unit = Unit.Inches;
                    return (double)values[0] / 25400;
                }
            }
            return System.Windows.DependencyProperty.UnsetValue;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter,
            CultureInfo culture)
        {
            // The second slot hands back the remembered unit, so the unit source receives the same
            // value it supplied. For example, 21 with centimeters returns 210000.
            object[] retValue = new object[2];
            retValue[1] = unit;
            if (unit == Unit.Milimeters)
            {
                retValue[0] = (double)value * 1000;
            }
            else if (unit == Unit.Centimeters)
            {
                retValue[0] = (double)value * 10000;
            }
            if (unit == Unit.Inches)
            {
                retValue[0] = (double)value * 25400;
            }
            return retValue;
        }
    }
}
