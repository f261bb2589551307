using CefSharp;
using CefSharp.Wpf;
using Dazzle.AppMonitor.WpfUi.Web.Handlers;
using Dazzle.DB;
using System.Windows;
using System.Windows.Forms.Integration;
using System.Windows.Interop;

namespace Dazzle.AppMonitor.WpfUi.Web.Handlers
{
    public class LifespanHandler : ILifeSpanHandler
    {
        #region - ILifeSpanHandler -

        /// <summary>
        /// Returning true cancels the pop-up; returning false with newBrowser set hosts it in the
        /// window built here.
        /// </summary>
        bool ILifeSpanHandler.OnBeforePopup(IWebBrowser browserControl, IBrowser browser, IFrame frame, string targetUrl, string targetFrameName,
            WindowOpenDisposition targetDisposition, bool userGesture, IPopupFeatures popupFeatures, IWindowInfo windowInfo, IBrowserSettings browserSettings,
            ref bool noJavascriptAccess, out IWebBrowser newBrowser)
        {
            // US93079 - Use CefSharp as browser for all store and help links
            // For links that have a browsable scheme (such as help links), we'll pop them up inside a separate window,
            // by processing the newpopup callback. For all others, we'll have ShellExecute process them, as they might
            // be file or other links requiring inline actions or rendering outside the browser (Skype, Outlook etc.)
            // Either way, we need to ensure that we're not forcibly supporting opening of random links with varying schemes,
            // which may open security vulnerabilities, so we only do so for trusted/explicitly added schemes.

            newBrowser = null;
            UrlHelper.SchemeReturnValues schemeCategory = UrlHelper.ValidateUrlScheme(targetUrl);

            if (schemeCategory == UrlHelper.SchemeReturnValues.SCHEME_DENIED)
            {
                Tracer.Web.Trace("Preventing the URL from being opened as it doesn't contain a whitelisted scheme");
                return true;
            }
            

            // Schemes such as mailto go to the system handler, not a window.
            if (schemeCategory == UrlHelper.SchemeReturnValues.SCHEME_WHITELISTED)
            {
                Tracer.Web.Trace("URL does not correspond a HTTP/HTTP request but has a whitelisted scheme - allowing it to be opened");
                UrlHelper.OpenUrlUsingProcessStart(targetUrl);
                return true;
            }
            

            // HTTP, about and whitelisted-file URLs reach this point and get their own window.
            ChromiumWebBrowser chromiumWebBrowser = (ChromiumWebBrowser)browserControl;
            ChromiumWebBrowser chromiumBrowser = null;

            // int.MinValue means the page gave no value; NaN makes WPF use the default position or
            // size.
            double windowX = windowInfo.X == int.MinValue ? double.NaN : windowInfo.X;
            double windowY = windowInfo.Y == int.MinValue ? double.NaN : windowInfo.Y;

            double windowWidth = windowInfo.Width == int.MinValue ? double.NaN : windowInfo.Width;
            double windowHeight = windowInfo.Height == int.MinValue ? double.NaN : windowInfo.Height;

            // WPF controls and windows must be created on the UI thread; this callback can arrive
            // on another thread.
            chromiumWebBrowser.Dispatcher.Invoke(() =>
            {
                var parentWindow = Window.GetWindow(chromiumWebBrowser);
                chromiumBrowser = new ChromiumWebBrowser();
                chromiumBrowser.SetAsPopup();
                // The same handler serves the pop-up, so pop-ups opened from a pop-up are checked
                // the same way.
                chromiumBrowser.LifeSpanHandler = this;
                chromiumBrowser.MenuHandler = new MenuHandler();
                chromiumBrowser.KeyboardHandler = new KeyboardHandler();
                chromiumBrowser.RequestHandler = new PopupRequestHandler();

                var popupWindow = new System.Windows.Window
                {
                    Left = windowX,
                    Top = windowY,
                    Width = windowWidth,
                    Height = windowHeight,
                    Content = chromiumBrowser,
                    Owner = parentWindow,
                    Title = targetFrameName
                };

                // Without this, keyboard input reaching the modeless window through the interop
                // host can be lost.
                ElementHost.EnableModelessKeyboardInterop(popupWindow);

                var windowInteropHelper = new WindowInteropHelper(popupWindow);
                // The HWND must exist before the window is shown so Chromium can render into it.
                var hwnd = windowInteropHelper.EnsureHandle();

                windowInfo.SetAsWindowless(hwnd);

                popupWindow.Closed += (o, e) =>
                {
                    if (o is Window closedPopupWindow && closedPopupWindow.Content is IWebBrowser)
                    {
                        /* We need to dispose the browser here to stop it from warning about the parent HWND being released before the child */
                        (closedPopupWindow.Content as IWebBrowser).Dispose();
                        closedPopupWindow.Content = null;
                    }
                };
            });
            // Set only after Invoke returns, which is synchronous, so chromiumBrowser is already
            // assigned.
            newBrowser = chromiumBrowser;
            return false;
        }

        void ILifeSpanHandler.OnAfterCreated(IWebBrowser browserControl, IBrowser browser)
        {
            // The window stays hidden until the pop-up browser exists, so an empty window is never
            // shown.
            if (!browser.IsDisposed && browser.IsPopup)
            {
                var chromiumBrowser = (ChromiumWebBrowser)browserControl;
                chromiumBrowser.Dispatcher.Invoke(() =>
                {
                    var popup = Window.GetWindow(chromiumBrowser);

                    // Acts only when the browser is the window's direct content, so the main
                    // window is never shown or closed here.
                    if (popup != null && popup.Content == browserControl)
                    {
                        popup.Show();
                    }
                });
            }
        }

        bool ILifeSpanHandler.DoClose(IWebBrowser browserControl, IBrowser browser)
        {
            // False lets Chromium carry on with its normal close.
            return false;
        }

        void ILifeSpanHandler.OnBeforeClose(IWebBrowser browserControl, IBrowser browser)
        {
            // Closing the pop-up browser also closes its window; the Closed handler then disposes
            // the browser.
            if (!browser.IsDisposed && browser.IsPopup)
            {
                var chromiumBrowser = (ChromiumWebBrowser)browserControl;
                chromiumBrowser.Dispatcher.Invoke(() =>
                {
                    var popup = Window.GetWindow(chromiumBrowser);

                    if (popup != null && popup.Content == browserControl)
                    {
                        popup.Close();
                    }
                });
            }
        }

        #endregion
    }
}
