/*
 * Negates a bool in both directions, so it can serve two-way bindings. A null or non-bool value
 * throws ArgumentException rather than passing through.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DrameVia.Converters
{
    public class InvertBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if(value is bool)
            {
                return !(bool)value;
            }
            
            throw new ArgumentException("Value must be of the type bool");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool)
            {
                return !(bool)value;
            }
            
            throw new ArgumentException();
        }
    }
}
