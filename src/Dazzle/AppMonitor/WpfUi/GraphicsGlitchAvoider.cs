using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace Dazzle.AppMonitor.WpfUi
{
    /// <summary>
    /// Effects (shadows, blurs) on the windows glitch while an icon is animated over them: they
    /// are taken off the elements of the program's windows while an animation runs, and put back
    /// when the last one ends.
    /// </summary>
    public static class GraphicsGlitchAvoider
    {
        private static int suspended;
        private static readonly Dictionary<UIElement, Effect> effects = new Dictionary<UIElement, Effect>();

        public static void SuspendEffects()
        {
            if (suspended++ > 0)
                return;
            foreach (Window window in Application.Current.Windows)
                Suspend(window);
        }

        public static void ResumeEffects()
        {
            if (--suspended > 0)
                return;
            foreach (var pair in effects)
                pair.Key.Effect = pair.Value;
            effects.Clear();
        }

        private static void Suspend(DependencyObject element)
        {
            var uiElement = element as UIElement;
            if (uiElement != null && uiElement.Effect != null)
            {
                effects[uiElement] = uiElement.Effect;
                uiElement.Effect = null;
            }
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
                Suspend(VisualTreeHelper.GetChild(element, i));
        }
    }
}
