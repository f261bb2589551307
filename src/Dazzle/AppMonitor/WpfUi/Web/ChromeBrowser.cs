/*
 * Wraps a CefSharp ChromiumWebBrowser behind the CtxWebBrowser contract so callers can host it as
 * a WPF element. The constructor attaches the menu, request, keyboard and lifespan handlers, which
 * empty the context menu, filter navigations by URL scheme, turn Enter key-downs into Enter
 * characters and open allowed pop-ups in owned windows. A load requested before the Chromium
 * instance is ready waits until its initialization flag turns true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CefSharp;
using CefSharp.Wpf;
using Dazzle.DB;

namespace Dazzle.AppMonitor.WpfUi.Web
{
    /// <summary>
    /// Chrome Browser Renderer
    /// </summary>
    class ChromeBrowser : CtxWebBrowser
    {
        private ChromiumWebBrowser browser;

        public ChromeBrowser()
        {
            // The handlers are attached before any URL is loaded, so the very first navigation
            // already passes RequestHandler's scheme check.
            browser = new ChromiumWebBrowser();

            // Add Handlers
            browser.MenuHandler = new Handlers.MenuHandler();
            browser.RequestHandler = new Handlers.RequestHandler();
            browser.KeyboardHandler = new Handlers.KeyboardHandler();
            browser.LifeSpanHandler = new Handlers.LifespanHandler();
        }

        public override UIElement GetUIElement
        {
            get
            {
                return browser;
            }
        }

        public override void LoadURL(String url)
        {
            if(browser.IsBrowserInitialized == true)
            {
                Tracer.Web.Trace("CefBrowser: Loading the URL: {0}",url);
                browser.Load(url);
            }
            else
            {
                Tracer.Web.Trace("Browser not yet Initialized");
                // Before initialization Load cannot be issued, so the URL is captured in a closure
                // and loaded from the initialization event; each early call adds its own
                // subscription, so two early calls load both URLs in turn.
                browser.IsBrowserInitializedChanged += (sender, e) => LoadOnBrowserInitialized(sender, e, url);
            }
            
        }

        private void LoadOnBrowserInitialized(object sender, DependencyPropertyChangedEventArgs e, String url)
        {
            // The event also fires when the flag drops back to false; only the change to true
            // triggers the load.
            if ((bool)e.NewValue)
            {
                Tracer.Web.Trace("Browser is now Initialized\n CefBrowser: Loading the URL: {0}", url);
                browser.Load(url);
            }
        }

        public override void Focus()
        {
            browser.Focus();
        }

        public override object BindJavaScript
        {
            get
            {
                return (browser.JavascriptObjectRepository);
            }
            set
            {
                // The object is registered under the script name external with synchronous
                // binding, and camel-casing is off so .NET member names reach script unchanged.
                // The getter returns the repository rather than the bound object.
                var bindingOptions = new BindingOptions()
                {
                        CamelCaseJavascriptNames = false                      
                };

                Tracer.Web.Trace("CefSharp : Registering Scripthost object for Javascript Binding");
                browser.JavascriptObjectRepository.Register("external", value, isAsync: false, options: bindingOptions);
                
            }
        }


        public override Visibility Visibility
        {
            get
            {
                return browser.Visibility;
            }
            set
            {
                browser.Visibility = value;
            }

        }

        public override string Address
        {
            get
            {
                return browser.Address;
            }
            set
            {
                browser.Address = value;
            }
        }

        // Issue only with IE so not implemented inside CEF
        public override UnsafeNativeMethods.ICustomDoc Document
        {
            get { return null; }
        }

        public override void DownloadHandlerEvent(object obj)
        {
            // Throws InvalidCastException unless obj is a CefDownloadHandler.
            browser.DownloadHandler = (CefDownloadHandler)obj;
        }

        public override double Width()
        {
            return browser.ActualWidth;
        }

        public override double Height()
        {
            return browser.ActualHeight;
        }

        public override void Refresh()
        {
            browser.Reload();
        }

        public override void Navigated(System.Windows.Navigation.NavigatedEventHandler navigatedEventHandler)
        {
        }

        public override void TitleChanged(EventHandler<DependencyPropertyChangedEventArgs> eventHandler)
        {
            browser.TitleChanged += (s, e) =>
            {
                eventHandler.Invoke(s, e);
            };
        }

        public override void InvokeScript(string name, object[] args)
        {
            try
            {
                Tracer.Web.Trace("CefInvokeScript begins");
                // The returned task is not awaited, so the catch sees only errors raised while
                // starting the call, and the end trace is written before the script finishes.
                browser.EvaluateScriptAsync(name, args);
            }
            catch (Exception ex)
            {
                Tracer.Web.Trace("CefInvokeScript Exception " + ex.Message);
                throw;
            }
            Tracer.Web.Trace("CefInvokeScript ends");
        }

        public override void LoadedEvent(System.Windows.RoutedEventHandler eventHandler)
        {
            browser.Loaded += eventHandler;
        }

        public override SHDocVw.WebBrowser GetActiveXHandle()
        {
            return null;
        }

        public override void CloseBrowser()
        {
            // GetBrowser returns null until the underlying browser exists; passing true closes it
            // without running the page's unload prompt.
            if (browser.GetBrowser() != null)
                browser.GetBrowser().CloseBrowser(true);
        }

    }
}
