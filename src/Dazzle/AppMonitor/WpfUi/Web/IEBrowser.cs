/*
 * Wraps the WPF WebBrowser control, which hosts the Internet Explorer engine, behind the
 * CtxWebBrowser contract. Most members forward directly to the control: script binding uses
 * ObjectForScripting, scripts run through the control's synchronous InvokeScript, and the ActiveX
 * object is read by reflection. No scheme filtering is attached, unlike the Chromium renderer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Dazzle.DB;

namespace Dazzle.AppMonitor.WpfUi.Web
{
    /// <summary>
    /// IE Browser Renderer
    /// </summary>
    class IEBrowser : CtxWebBrowser
    {
        private WebBrowser browser;

        public IEBrowser()
        {
            browser = new WebBrowser();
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
            try
            {
                // Null or empty URLs are skipped; a relative or malformed URL makes the Uri
                // constructor throw, which is caught and logged along with any Navigate error, so
                // callers see no exception.
                if (!String.IsNullOrEmpty(url))
                {
                    Tracer.Web.Trace("IE: Loading the URL: {0}", url);
                    browser.Navigate(new Uri(url));
                }

            }
            catch (Exception exc)
            {
                Tracer.Web.Error("Exception occur inside LoadURL " + exc.ToString());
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
                return (browser.ObjectForScripting);
            }
            set
            {
                // WPF requires a public, COM-visible object here; otherwise the setter throws.
                browser.ObjectForScripting = value;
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
                // Source is null before the first navigation, and the getter then returns null
                // instead of throwing.
                if (null == browser.Source)
                {
                    return null;
                }
                else
                {
                    return browser.Source.ToString();
                }
            }
            set
            {
                // Unlike LoadURL, this has no guard: a null, empty or relative value throws from
                // the Uri constructor.
                browser.Source = new Uri(value);
            }
        }

        public override UnsafeNativeMethods.ICustomDoc Document
        {
            get { return ((UnsafeNativeMethods.ICustomDoc)browser.Document); }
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
            browser.Refresh();
        }

        public override void Navigated(System.Windows.Navigation.NavigatedEventHandler navigatedEventHandler)
        {
            browser.Navigated += navigatedEventHandler;
        }

        

        public override void InvokeScript(string name, object[] args)
        {
            // Runs the named page function synchronously and discards its result; a script error
            // throws back to the caller.
            browser.InvokeScript(name, args);
        }

        public override void LoadedEvent(System.Windows.RoutedEventHandler eventHandler)
        {
            browser.Loaded += eventHandler;
        }

        public override void DownloadHandlerEvent(object obj)
        {
            
        }

        public override void TitleChanged(EventHandler<DependencyPropertyChangedEventArgs> eventHandler)
        {
            
        }

        public override SHDocVw.WebBrowser GetActiveXHandle()
        {
            // The result is null when the control has no ActiveX instance yet or the object is not
            // an SHDocVw.WebBrowser.
            return (browser.GetType().InvokeMember(
                                "ActiveXInstance",
                                System.Reflection.BindingFlags.Instance |
                                System.Reflection.BindingFlags.NonPublic |
                                System.Reflection.BindingFlags.GetProperty,
                                null,
                                browser,
                                new object[] { }
                    )) as SHDocVw.WebBrowser;
        }

        public override void CloseBrowser()
        {
            // Closing only navigates to about:blank and leaves the control alive.
            LoadURL("about:blank");
        }
    }
}
