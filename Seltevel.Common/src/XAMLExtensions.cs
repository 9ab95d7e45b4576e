/*
 * Adds an attached bool AutoSelectAll for WPF text boxes. The change callback wires focus,
 * keyboard focus and mouse capture to one handler, and that handler selects all the text only
 * while the value is true.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Seltevel.Common
{
    public static class XAMLExtensions
    {
        public static readonly DependencyProperty AutoSelectAllProperty = DependencyProperty.RegisterAttached("AutoSelectAll", typeof(bool), typeof(XAMLExtensions), new PropertyMetadata(false, OnAutoSelectAllPropertyPropertyChanged));
        
        public static bool GetAutoSelectAll(TextBoxBase textBox)
        {
            return (bool)textBox?.GetValue(AutoSelectAllProperty);
        }

        public static void SetAutoSelectAll(TextBoxBase element, bool value)
        {
            element?.SetValue(AutoSelectAllProperty, value);
        }

        static void OnAutoSelectAllPropertyPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            UIElement uiElement = dependencyObject as UIElement;

            if (uiElement == null)
            {
                return;
            }

            // OldValue and NewValue are boxed bools here, so they are never null and both blocks
            // run on every change; removing the handlers first keeps them from being attached
            // twice.
            if (e.OldValue != null)
            {
                uiElement.GotFocus -= HandleGotFocus;
                uiElement.GotKeyboardFocus -= HandleGotFocus;
                uiElement.GotMouseCapture -= HandleGotFocus;
            }

            if (e.NewValue != null)
            {
                uiElement.GotFocus += HandleGotFocus;
                uiElement.GotKeyboardFocus += HandleGotFocus;
                uiElement.GotMouseCapture += HandleGotFocus;
            }
        }

        static void HandleGotFocus(object sender, RoutedEventArgs e)
        {
            TextBoxBase textBox = sender as TextBoxBase;

            if (textBox == null)
            {
                return;
            }

            // Reading the value here is what turns the feature off, since the handlers stay
            // attached after it is set back to false.
            bool autoSelectAll = (bool)textBox.GetValue(AutoSelectAllProperty);

            if (autoSelectAll)
            {
                textBox.SelectAll();
            }
        }
    }
}
