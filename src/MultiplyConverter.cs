/*
 * A multi-value binding converter that returns the product of the bound values that are boxed
 * doubles; converting back is not supported.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Gesture2Launch
{
    public class MultiplyConverter : IMultiValueConverter {

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            double result = 1.0;

            // Entries that are not doubles, such as DependencyProperty.UnsetValue, are skipped. So
            // {2.0, "x", 3.5} gives 7.0, and a list with no doubles gives 1.0.
            for (var i = 0; i < values.Length; i++) {
                if (values[i] is Double)
                    result *= (Double)values[i];
            }

            return result;
        }

        /// <summary>
        /// Only one-way bindings can use this converter, since converting back always throws.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotSupportedException("Not implemented");
        }
    }
}
