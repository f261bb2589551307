/*
 * Picks the rendering engine: when Config.PwaSupport is on, GetBrowser returns a new
 * Chromium-based ChromeBrowser; for any other setting it returns a new IEBrowser.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

using Dazzle.DB;
using System.Windows.Threading;

namespace Dazzle.AppMonitor.WpfUi.Web
{
    public class CTXBrowserFactory
    {
        public CtxWebBrowser GetBrowser()
        {
            if (Config.PwaSupport == Config.PwaSupportCapability.on)
            {
                return new ChromeBrowser();
            }
            else
            {
                return new IEBrowser();
            }
        }
    }
}
