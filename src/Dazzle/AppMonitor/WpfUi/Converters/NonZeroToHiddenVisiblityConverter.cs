/*
 * Maps a bound value to Visibility. Zero, null, or a value whose text does not parse as a number
 * gives Hidden, which keeps the element's layout space. Any other number gives Visible, and
 * converting back is not supported.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Dazzle.AppMonitor.WpfUi.Converters
{
    public class NonZeroToHiddenVisiblityConverter : IValueConverter
    {
        public object Convert(
            object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            double d;
            if (value is double)
            {
                d = (double)value;
            }
            else if (value == null)
            {
                d = 0;
            }
            else
            {
                try
                {
                    // Other types go through their string form, parsed with the current culture
                    // rather than the culture argument; e.g. the int 3 becomes "3" and gives
                    // Visible.
                    d = double.Parse(value.ToString());
                }
                catch (Exception e)
                {
                    d = 0;
                }

            }

            // NaN never equals zero, so it gives Visible.
            if (d == 0)
                return Visibility.Hidden;

            return Visibility.Visible;
        }

        public object ConvertBack(
            object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only: a binding that writes back reaches this throw.
            throw new NotImplementedException();
        }
    }
}
