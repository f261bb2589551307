/*
 * Suppresses the Chromium context menu by emptying its model before it is shown; the other
 * callbacks return false or do nothing, which leaves default handling in place.
 */
using CefSharp;

namespace Dazzle.AppMonitor.WpfUi.Web.Handlers
{
    internal class MenuHandler : IContextMenuHandler
    {
        public bool OnContextMenuCommand(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags)
        {
            return false;
        }

        public bool RunContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback)
        {
            return false;
        }

        public void OnContextMenuDismissed(IWebBrowser browserControl, IBrowser browser, IFrame frame)
        {
        }

        public void OnBeforeContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model)
        {
            // With no items left, right-clicking shows no menu at all.
            model.Clear();
        }
    }
}
