/*
 * A text box that adds a help-text string, a border-visibility flag and a read-only HasText flag
 * for its style to use. The static constructor points the default style lookup at this type and
 * hooks changes to Text, so HasText follows each edit, including programmatic ones.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace Obrotro.Console.CommonControls.Chrome
{
    public class InfoTextBox : TextBox
    {
        static InfoTextBox()
        {
            // Overriding the default style key makes WPF look for a style keyed by InfoTextBox
            // instead of using the TextBox style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof (InfoTextBox),
                                                     new FrameworkPropertyMetadata(typeof (InfoTextBox)));
            // This adds a change callback to Text for this type only, so ordinary TextBox
            // instances are unaffected.
            TextProperty.OverrideMetadata(typeof (InfoTextBox),
                                          new FrameworkPropertyMetadata(TextPropertyChanged));
        }

        public static readonly DependencyProperty HelpTextProperty =
            DependencyProperty.Register("HelpText", typeof (string),
                                        typeof (InfoTextBox), new UIPropertyMetadata(string.Empty));

        public string HelpText
        {
            get { return (string) GetValue(HelpTextProperty); }
            set { SetValue(HelpTextProperty, value); }
        }

        /// <summary>
        /// Registered read-only: only code holding this key, which is private to the class, can set
        /// HasText, while styles and bindings can read it through HasTextProperty.
        /// </summary>
        private static readonly DependencyPropertyKey HasTextPropertyKey =
            DependencyProperty.RegisterReadOnly("HasText", typeof (bool),
                                                typeof (InfoTextBox),
                                                new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty HasTextProperty = HasTextPropertyKey.DependencyProperty;

        public bool HasText
        {
            get { return (bool) GetValue(HasTextProperty); }
            private set { SetValue(HasTextPropertyKey, value); }
        }

        /// <summary>
        /// Called after each Text change to keep HasText equal to Text.Length &gt; 0. Whitespace
        /// counts as text, so " " gives true.
        /// </summary>
        private void UpdateHasProperty()
        {
            bool hasText = Text.Length > 0;
            // Writing only when the value changes avoids redundant property-change notifications
            // while typing.
            if (hasText != HasText)
            {
                HasText = hasText;
            }
        }

        private static void TextPropertyChanged(DependencyObject sender,
                                                DependencyPropertyChangedEventArgs args)
        {
            ((InfoTextBox)sender).UpdateHasProperty();
        }

        /// <summary>
        /// Defaults to true, so the border shows unless it is turned off.
        /// </summary>
        public static readonly DependencyProperty IsBorderVisibleProperty =
            DependencyProperty.Register("IsBorderVisible", typeof (bool),
                                        typeof (InfoTextBox), new UIPropertyMetadata(true));

        public bool IsBorderVisible
        {
            get { return (bool) GetValue(IsBorderVisibleProperty); }
            set { SetValue(IsBorderVisibleProperty, value); }
        }

    }
}
