/*
 * Turns a bound byte array into an image, opening a fresh MemoryStream over the same array each
 * time the image loads. A null or non-array value yields null, and the conversion works one way
 * only.
 */
using System;
using System.Globalization;
using System.IO;
using Xamarin.Forms;

namespace DrameVia.Converters
{
    public class ImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            byte[] image = (value as byte[]);
            if (image == null)
            {
                return null;
            }
            return ImageSource.FromStream(() => new MemoryStream(image));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
