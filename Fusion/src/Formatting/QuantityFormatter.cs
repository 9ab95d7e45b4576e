/*
 * Base for quantity formatters holding two units: Unit is used for text read without a unit
 * symbol, and FormatUnit is used for writing. The one-argument overloads inherited from Formatter
 * pass a shared default UnitSymbols. The IQuantityFormatter members box and unbox values, so
 * callers need not know T. Helpers store both units in settings beside the format string and
 * provider.
 */
namespace Fusion.Formatting
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    /// <summary>
    /// Writes and reads quantities: text without a unit symbol is read in <see cref="Unit"/>, and values are written in <see cref="FormatUnit"/>.
    /// </summary>
    public abstract class QuantityFormatter<T, TUnit> : Formatter<T>, IQuantityFormatter where TUnit : struct
    {
        /// <summary>
        /// This is a separate instance from UnitSymbols.None, so the one-argument ToString writes
        /// unit symbols.
        /// </summary>
        private static readonly UnitSymbols DefaultSymbols = new UnitSymbols();

        protected QuantityFormatter(TUnit unit, TUnit formatUnit, string formatString, IFormatProvider formatProvider)
            : base(formatString, formatProvider)
        {
            this.Unit = unit;
            this.FormatUnit = formatUnit;
        }

        public TUnit Unit { get; private set; }

        public TUnit FormatUnit { get; private set; }

        public abstract string ToString(T value, UnitSymbols symbols);

        public abstract bool TryParse(string text, UnitSymbols symbols, out T value);

        public override string ToString(T value)
        {
            return this.ToString(value, DefaultSymbols);
        }

        public override bool TryParse(string text, out T value)
        {
            return this.TryParse(text, DefaultSymbols, out value);
        }

        string IQuantityFormatter.ToString(object value, UnitSymbols symbols)
        {
            // A value of a type other than T throws InvalidCastException.
            return this.ToString((T)value, symbols);
        }

        bool IQuantityFormatter.TryParse(string text, UnitSymbols symbols, out object value)
        {
            var parsed = this.TryParse(text, symbols, out T quantity);
            value = quantity;
            return parsed;
        }

        /// <summary>
        /// Reads a number written with either a decimal point or a decimal comma.
        /// </summary>
        protected static bool TryParseDouble(string text, out double value)
        {
            // Every comma becomes a point, so "1,5" reads as 1.5, while text with both, such as
            // "1,234.5", fails.
            return double.TryParse(text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        protected static TUnit ReadUnit(string name, IDictionary<string, string> settings, TUnit defaultValue)
        {
            // A missing key, or text that is neither a TUnit name nor a number, gives the default.
            return ReadEnum(name + ".Unit", settings, defaultValue);
        }

        protected static TUnit ReadFormatUnit(string name, IDictionary<string, string> settings, TUnit defaultValue)
        {
            return ReadEnum(name + ".FormatUnit", settings, defaultValue);
        }

        protected void WriteUnit(string name, IDictionary<string, string> settings, TUnit defaultValue)
        {
            // Writes a unit only when it differs from the default, so reading with that same
            // default restores it.
            if (!EqualityComparer<TUnit>.Default.Equals(this.Unit, defaultValue))
            {
                settings[name + ".Unit"] = this.Unit.ToString();
            }
        }

        protected void WriteFormatUnit(string name, IDictionary<string, string> settings, TUnit defaultValue)
        {
            if (!EqualityComparer<TUnit>.Default.Equals(this.FormatUnit, defaultValue))
            {
                settings[name + ".FormatUnit"] = this.FormatUnit.ToString();
            }
        }
    }
}
