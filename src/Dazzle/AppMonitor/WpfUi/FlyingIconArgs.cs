using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Dazzle.AppMonitor.WpfUi
{
    /// <summary>
    /// This holds the settings for one fly animation, and the caller fills in the fields directly.
    /// </summary>
    public class FlyingIconArgs
    {
        /// <summary>
        /// No Text for individual icons if set to true
        /// </summary>
        public bool MultipleIcons;

        /// <summary>
        /// If empty will not animate at all
        /// </summary>
        public IEnumerable<object> DataContextTargets;

        /// <summary>
        /// Visual icon ancester
        /// </summary>
        public FrameworkElement IconVisualAncestor;

        /// <summary>
        /// Root visual used to figure transforms
        /// </summary>
        public Visual AdornerLayerRoot;

        /// <summary>
        /// Destination control used as a target to go when drawer is closed
        /// </summary>
        public FrameworkElement Destination;

        /// <summary>
        /// iCON Template Used to animate
        /// </summary>
        public ControlTemplate IconTemplateForAnimation;

        /// <summary>
        /// Animations storyboard if any - only used when right clicking
        /// </summary>
        public Storyboard StoryboardForAnimation;

        /// <summary>
        /// Callback when animations complete
        /// </summary>
        public System.Action AnimationCompleteCallback;
    }
}
