/*
 * When the config flag is set, switches a window to software-only rendering on its first Loaded
 * event by setting the render mode of its HWND composition target, logging any failure instead of
 * throwing.
 */
using Dazzle.Logger;
using System;
using System.Windows;
using System.Windows.Interop;

namespace Dazzle.AppMonitor.WpfUi.WpfUtils
{
    public static class WpfRenderer
    {
        public static void Init(Window window)
        {
            if (Config.UseSoftwareOnlyRendering)
            {
                DoOnceOnLoaded(window, () => SetSoftwareOnlyRenderMode(window));
            }
        }

        private static void DoOnceOnLoaded(Window window, Action action)
        {
            RoutedEventHandler loadedHandler = null;
            // The handler unsubscribes itself before running the action, so the action runs only
            // once even if Loaded fires again.
            loadedHandler = (_, __) =>
            {
                window.Loaded -= loadedHandler;
                action();
            };

            window.Loaded += loadedHandler;
        }

        private static void SetSoftwareOnlyRenderMode(Window window)
        {
            try
            {
                // If the window has no HWND source, the cast yields null and the next line throws,
                // which the catch logs.
                var source = PresentationSource.FromVisual(window) as HwndSource;
                var target = source.CompositionTarget;
                target.RenderMode = RenderMode.SoftwareOnly;
            }
            catch (Exception ex)
            {
                Tracer.UI.Error(ex, "Failed to enable software-only rendering.");
            }
        }
    }
}
