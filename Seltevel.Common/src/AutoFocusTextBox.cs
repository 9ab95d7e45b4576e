namespace Seltevel.Common
{
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// A text box that takes the keyboard focus, with its text selected, when it is loaded.
    /// </summary>
    public class AutoFocusTextBox : TextBox
    {
        public AutoFocusTextBox()
        {
            Loaded += (s, e) =>
            {
                Keyboard.Focus(this);
                SelectAll();
            };
        }
    }
}
