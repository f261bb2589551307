/*
 * Three icon kinds for the custom message box: information, warning and error.
 */
using System.Windows;

namespace Dazzle.AppMonitor.WpfUi.Windows.CustomMessageBox
{
    public enum MessageBoxIconType
    {
        Information,
        Warning,
        Error
    }
}
