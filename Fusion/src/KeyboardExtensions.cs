using System.Windows.Input;

namespace Fusion
{
    /// <summary>
    /// Helpers on keyboard input.
    /// </summary>
    public static class KeyboardExtensions
    {
        /// <summary>
        /// Determines whether the key was pressed with exactly the given modifiers.
        /// </summary>
        public static bool Match(this KeyEventArgs e, Key key, ModifierKeys modifiers)
        {
            // With Alt held, WPF reports Key.System and gives the real key in SystemKey.
            var pressed = e.Key == Key.System ? e.SystemKey : e.Key;
            return pressed == key && Keyboard.Modifiers == modifiers;
        }
    }
}
