/*
 * Intercepts Enter in Chromium: a raw Enter key-down is replaced by a synthesized Enter character
 * event sent to the browser host, while every other key and every pre-key event pass through
 * untouched.
 */
using System;
using CefSharp;
using CefSharp.Wpf;
using Dazzle.DB;

namespace Dazzle.AppMonitor.WpfUi.Web.Handlers
{
    class KeyboardHandler : IKeyboardHandler
    {
        // Virtual key code of the Enter key
        private const int VK_RETURN = 13;

        public bool OnKeyEvent(IWebBrowser chromiumWebBrowser, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey)
        {
            
            if (windowsKeyCode == VK_RETURN && type == KeyType.RawKeyDown)
            {
                //send the enter key
                KeyEvent ke = new KeyEvent();

                ke.WindowsKeyCode = VK_RETURN;
                ke.FocusOnEditableField = true;
                ke.IsSystemKey = false;
                ke.Type = KeyEventType.Char;

                Tracer.Web.Trace("OnKeyEvent : Sending the Key Event Enter");

                chromiumWebBrowser.GetBrowser().GetHost().SendKeyEvent(ke);
                // Returning true marks the raw key-down as handled so it is not processed a second
                // time; if the synthesized Char event comes back here, the RawKeyDown check lets
                // it through.
                return true;
            }
                return false;
        }



        public bool OnPreKeyEvent(IWebBrowser chromiumWebBrowser, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey, ref bool isKeyboardShortcut)
        {
            return false;
        }
    }
}
