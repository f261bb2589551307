/*
 * Governs navigation inside a pop-up window that LifespanHandler creates with its own instance of
 * this handler, so popupAllowed belongs to that one window. The first ordinary navigation closes
 * the pop-up and hands the URL to the shell, while a POST, and any navigation after an accepted
 * one, stays in the window and shows it.
 */
using CefSharp;
using CefSharp.Handler;
using CefSharp.Wpf;
using Dazzle.AppMonitor.WpfUi.Web.Handlers;
using Dazzle.DB;
using System;
using System.Diagnostics;
using System.Windows;

namespace Dazzle.AppMonitor.WpfUi.Web.Handlers
{
    class PopupRequestHandler : DefaultRequestHandler
    {
        /// <summary>
        /// Set once a navigation has been accepted into this window; from then on, GET navigations
        /// stay here instead of being handed off.
        /// </summary>
        private bool popupAllowed = false;
        public override void OnRenderProcessTerminated(IWebBrowser chromiumWebBrowser, IBrowser browser, CefTerminationStatus status)
        {
            switch (status)
            {
                case CefTerminationStatus.ProcessCrashed:
                    Tracer.Web.Error("CefBrowser crashed");
                    break;

                case CefTerminationStatus.OutOfMemory:
                    Tracer.Web.Error("CefBrowser Out of Memory");
                    break;
                default:
                    Tracer.Web.Trace(String.Format("Browser terminated with status '{0}'", status));
                    break;
            }
        }

        public override bool OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect)
        {
            // about:blank passes without touching the window, so the pop-up's initial blank page
            // can load.
            if (request.Url == "about:blank")
                return false;

            var cwb = (ChromiumWebBrowser)chromiumWebBrowser;
            
            // A POST, such as a form posting into the pop-up, keeps the content in this window and
            // shows it. Each navigation in it passes the main browser's scheme check first.
            if ( popupAllowed || request.Method == "POST")
            {
                if (!UrlHelper.IsUrlAllowedForNavigation(UrlHelper.ValidateUrlScheme(request.Url)))
                {
                    Tracer.Web.Trace("PopupRequestHandler::OnBeforeBrowse:Blocking URL from opening as it is either invalid or unsafe.");
                    return true;
                }
                popupAllowed = true;
                cwb.Dispatcher.Invoke(() =>
                {
                    Window.GetWindow(cwb).Show();
                });
                return false;
                
            }
            // Example: a link that opens an https page in a new tab arrives as a GET with
            // popupAllowed false, so the window is closed, the shell opens the URL, and returning
            // true cancels the navigation here.
            cwb.Dispatcher.Invoke(() =>
            {
                System.Windows.Window.GetWindow(cwb).Close();
            });

            // Only http, https and mailto URLs are started; anything else is refused and only
            // traced.
            if (!UrlHelper.OpenUrlUsingProcessStart(request.Url))
            {
                Tracer.Web.Trace("PopupRequestHandler::OnBeforeBrowse:Blocking URL from opening as it is either invalid or unsafe.");
            }

            return true;
        }
    }
}
