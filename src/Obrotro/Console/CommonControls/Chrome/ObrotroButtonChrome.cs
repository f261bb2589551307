/*
 * A content control that holds five boolean visual-state flags as dependency properties, each
 * false by default, for a template or style to draw focused, pressed, hover, default and checked
 * looks. The class sets none of them itself, so whatever hosts it must set or bind them.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.Console.CommonControls.Chrome
{
    public class ObrotroButtonChrome : ContentControl
    {
        /// <summary>
        /// Each registration name must match its CLR wrapper's name, because XAML bindings and
        /// setters find the property by that string.
        /// </summary>
        public static readonly DependencyProperty RenderFocusedProperty =
            DependencyProperty.Register("RenderFocused", typeof(bool),
                                        typeof(ObrotroButtonChrome), new UIPropertyMetadata(false));

        public static readonly DependencyProperty RenderPressedProperty =
            DependencyProperty.Register("RenderPressed", typeof(bool),
                                        typeof(ObrotroButtonChrome), new UIPropertyMetadata(false));
        public static readonly DependencyProperty RenderMouseOverProperty =
            DependencyProperty.Register("RenderMouseOver", typeof(bool),
                                        typeof(ObrotroButtonChrome), new UIPropertyMetadata(false));

        public static readonly DependencyProperty RenderDefaultProperty =
            DependencyProperty.Register("RenderDefault", typeof(bool),
                                        typeof(ObrotroButtonChrome), new UIPropertyMetadata(false));
        public static readonly DependencyProperty RenderCheckedProperty =
            DependencyProperty.Register("RenderChecked", typeof(bool),
                                        typeof(ObrotroButtonChrome), new UIPropertyMetadata(false));

        /// <summary>
        /// The wrappers only call GetValue and SetValue. Bindings and styles write to the
        /// dependency property directly and skip these setters, so any reaction to a change belongs
        /// in property metadata callbacks, not here.
        /// </summary>
        public bool RenderFocused
        {
            get { return (bool) GetValue(RenderFocusedProperty); }
            set { SetValue(RenderFocusedProperty, value); }
        }

        public bool RenderPressed
        {
            get { return (bool) GetValue(RenderPressedProperty); }
            set { SetValue(RenderPressedProperty, value); }
        }

        public bool RenderMouseOver
        {
            get { return (bool) GetValue(RenderMouseOverProperty); }
            set { SetValue(RenderMouseOverProperty, value); }
        }

        public bool RenderDefault
        {
            get { return (bool) GetValue(RenderDefaultProperty); }
            set { SetValue(RenderDefaultProperty, value); }
        }

        /// <summary>
        /// Unlike the other four, checked state is typically needed only by toggle-style buttons.
        /// Like them, it defaults to false until set.
        /// </summary>
        public bool RenderChecked
        {
            get { return (bool)GetValue(RenderCheckedProperty); }
            set { SetValue(RenderCheckedProperty, value); }
        }
    }
}
