/*
 * Converter that labels a list item as a marker or a resource so a view can pick a template for
 * it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Data;
using Dazzle.AppMonitor.WpfUi.Windows.G2M;
using Dazzle.BaseClassLibrary.IO;
using Dazzle.Install;
using Dazzle.Launcher;
using Dazzle.Model;
using File = System.IO.File;
using Path = System.IO.Path;

namespace Dazzle.AppMonitor.WpfUi
{
    public class MarkerConverter : IValueConverter
    {
        /// <summary>
        /// MarkerResource is tested first and gets "Marker", any other IResource gets "Resource",
        /// and anything else, null included, gets an empty string.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is MarkerResource)
            {
                return "Marker";
            }
            else if (value is IResource)
            {
                return "Resource";
            }

            return "";
        }

        /// <summary>
        /// One-way only; converting back always throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
