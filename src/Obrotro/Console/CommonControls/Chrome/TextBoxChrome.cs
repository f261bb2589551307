/*
 * A content control that holds three visual flags for a text box template: focus, border and
 * error. HasBorder defaults to true and the other two default to false. The class only stores the
 * values and sets none of them itself.
 */
using System;
using System.Windows;
using System.Windows.Controls;


namespace Obrotro.Console.CommonControls.Chrome
{
    public class TextBoxChrome : ContentControl
    {
        public static readonly DependencyProperty RenderFocusedProperty =
             DependencyProperty.Register("RenderFocused", typeof(bool),
                                         typeof(TextBoxChrome), new UIPropertyMetadata(false));

        /// <summary>
        /// Defaults to true, so a border is drawn unless a user of the control sets this to false.
        /// </summary>
        public static readonly DependencyProperty HasBorderProperty =
            DependencyProperty.Register("HasBorder", typeof(bool),
                                        typeof(TextBoxChrome), new UIPropertyMetadata(true));

        public static readonly DependencyProperty HasErrorProperty =
            DependencyProperty.Register("HasError", typeof(bool),
                                        typeof(TextBoxChrome), new UIPropertyMetadata(false));

        /// <summary>
        /// As with all three wrappers, bindings and styles bypass this setter, so change logic must
        /// go in property metadata rather than here.
        /// </summary>
        public bool RenderFocused
        {
            get { return (bool)GetValue(RenderFocusedProperty); }
            set { SetValue(RenderFocusedProperty, value); }
        }

        public bool HasBorder
        {
            get { return (bool)GetValue(HasBorderProperty); }
            set { SetValue(HasBorderProperty, value); }
        }

        public bool HasError
        {
            get { return (bool)GetValue(HasErrorProperty); }
            set { SetValue(HasErrorProperty, value); }
        }

    }
}
