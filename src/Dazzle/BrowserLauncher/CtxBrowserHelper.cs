using Dazzle.AppMonitor.Control;
using Dazzle.AppMonitor.WpfUi;

namespace Dazzle.BrowserLauncher
{
    public static class CtxBrowserHelper
    {
        /// <summary>
        /// Closes the store page of the main window, so that it no longer uses the store it shows.
        /// </summary>
        public static void ExitBrowser()
        {
            Controller.SafeWpfDispatcherInvoke(() => (Controller.MainWindow as WpfAppPicker)?.CloseStorePage());
        }
    }
}
