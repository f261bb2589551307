/*
 * Byte-size units in ascending order, so the underlying values 0 through 3 grow with the unit,
 * from Bytes to GB.
 */
using Microsoft.Win32;
using System.Runtime.CompilerServices;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using UserControl = System.Windows.Controls.UserControl;

namespace Dazzle.AppMonitor.WpfUi.UserControls
{
    public enum SizeUnit
    {
        Bytes,
        KB,
        MB,
        GB 
    }


}
