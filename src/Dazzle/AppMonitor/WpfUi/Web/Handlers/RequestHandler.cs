/*
 * Filters navigation in the main Chromium browser by URL scheme and logs render-process
 * terminations, logging crashes and out-of-memory as errors.
 */
using CefSharp;
using CefSharp.Handler;
using Dazzle.DB;
using System;
using System.Windows;

namespace Dazzle.AppMonitor.WpfUi.Web.Handlers
{
    internal class RequestHandler : DefaultRequestHandler
    {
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
            var uriSchemeResult = UrlHelper.ValidateUrlScheme(request.Url);

            // Returning false lets http, https, about and whitelisted-file URLs load; anything
            // else is cancelled by returning true. For example, a mailto link is
            // SCHEME_WHITELISTED, which is not a navigation category, so it is cancelled here.
            if (UrlHelper.IsUrlAllowedForNavigation(uriSchemeResult ))
                return false;

            Tracer.Web.Trace("RequestHandler::OnBeforeBrowse:Blocking URL from opening as it is either invalid or unsafe.");
            return true;
        }
    }
}
