/*
 * Keeps Text and Value in step through Formatter and Symbols. A change of Value, Formatter or
 * Symbols rewrites Text through ShowValue. Typed text is read back only when focus is lost or
 * Enter is pressed, never on each keystroke. If the text does not parse, or there is no formatter,
 * Value stays as it was and Text is reset to show it, so the typed text is dropped. When Symbols
 * is null, a new UnitSymbols is made for each call.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Fusion.Formatting;

namespace Fusion.UI
{
    /// <summary>
    /// Edits a quantity (a length, an angle, ...) as text written and read by its formatter, e.g.
    /// <c>&lt;fusion:QuantityBox Value="{Binding Height}" Formatter="{Binding HeightFormatter}" Symbols="{Binding HeightSymbols}"/&gt;</c>.
    /// </summary>
    public class QuantityBox : TextBox
    {
        /// <summary>
        /// This binds two-way by default, so {Binding Height} writes back without Mode=TwoWay.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(object), typeof(QuantityBox),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((QuantityBox)d).ShowValue()));

        public static readonly DependencyProperty FormatterProperty = DependencyProperty.Register(
            nameof(Formatter), typeof(IQuantityFormatter), typeof(QuantityBox), new PropertyMetadata(null, (d, e) => ((QuantityBox)d).ShowValue()));

        public static readonly DependencyProperty SymbolsProperty = DependencyProperty.Register(
            nameof(Symbols), typeof(UnitSymbols), typeof(QuantityBox), new PropertyMetadata(null, (d, e) => ((QuantityBox)d).ShowValue()));

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public IQuantityFormatter Formatter
        {
            get { return (IQuantityFormatter)GetValue(FormatterProperty); }
            set { SetValue(FormatterProperty, value); }
        }

        public UnitSymbols Symbols
        {
            get { return (UnitSymbols)GetValue(SymbolsProperty); }
            set { SetValue(SymbolsProperty, value); }
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            ReadValue();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Enter commits without leaving the box; other keys only edit the text.
            if (e.Key == Key.Enter)
            {
                ReadValue();
            }
        }

        private void ReadValue()
        {
            // A successful parse sets Value. If the new value differs from the old one, the change
            // callback rewrites Text.
            if (Formatter != null && Formatter.TryParse(Text, Symbols ?? new UnitSymbols(), out var value))
            {
                Value = value;
            }
            // This runs after a success too. When the parsed value equals the current one, no
            // change callback fires, so this call still puts the text in the formatter's form.
            ShowValue();
        }

        private void ShowValue()
        {
            // A null Value gives empty text. With no formatter, or one that returns null,
            // Value.ToString() is shown.
            Text = Value == null ? string.Empty : Formatter?.ToString(Value, Symbols ?? new UnitSymbols()) ?? Value.ToString();
        }
    }
}
