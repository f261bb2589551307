/*
 * Defines the renderer-neutral browser surface used by the UI and implemented by ChromeBrowser and
 * IEBrowser. Some members work in only one renderer: Chrome returns null for Document and
 * GetActiveXHandle and leaves Navigated unwired, while IE leaves TitleChanged and
 * DownloadHandlerEvent unwired, so callers must tolerate null results and events that never fire.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Markup;

namespace Dazzle.AppMonitor.WpfUi.Web
{
    public abstract class CtxWebBrowser
    {
        public abstract void LoadURL(String url);

        public abstract UIElement GetUIElement { get; }

        public abstract void Focus();

        public abstract object BindJavaScript { get; set; }

        public abstract Visibility Visibility { get; set; }

        public abstract string Address { get; set; }

        /// <summary>
        /// Width and Height report the laid-out size, which is zero before the first layout pass.
        /// </summary>
        public abstract double Width();

        public abstract double Height();

        public abstract void Refresh();

        public abstract UnsafeNativeMethods.ICustomDoc Document { get; }
        
        public abstract void Navigated(System.Windows.Navigation.NavigatedEventHandler eventHandler);

        public abstract void TitleChanged(EventHandler<DependencyPropertyChangedEventArgs> eventHandler);

        public abstract void InvokeScript(string name, object[] args);

        public abstract void LoadedEvent(System.Windows.RoutedEventHandler eventHandler);

        public abstract void DownloadHandlerEvent(object obj);

        public abstract SHDocVw.WebBrowser GetActiveXHandle();

        public abstract void CloseBrowser();
    }
}
