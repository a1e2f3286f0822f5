/*
 * Prepares bound text for display by replacing each carriage return with Environment.NewLine;
 * ConvertBack always returns null, so a two-way binding writes null back.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DrameVia.Behaviors
{

    public class NewLineConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                value = (value as string).Replace("\r", Environment.NewLine);
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
