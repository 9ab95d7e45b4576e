/*
 * Formats and parses doubles. Writing uses the inherited format string and provider; reading uses
 * the same provider with the NumberStyles kept here, so the styles affect parsing only.
 */
namespace Fusion.Formatting
{
    using System;
    using System.Globalization;

    /// <summary>
    /// Writes and reads plain numbers.
    /// </summary>
    public sealed class DoubleFormatter : Formatter<double>
    {
        public DoubleFormatter(NumberStyles numberStyles, string formatString, IFormatProvider formatProvider)
            : base(formatString, formatProvider)
        {
            this.NumberStyles = numberStyles;
        }

        public NumberStyles NumberStyles { get; private set; }

        public override string ToString(double value)
        {
            return value.ToString(this.FormatString, this.FormatProvider);
        }

        public override bool TryParse(string text, out double value)
        {
            // On text that does not fit the styles this returns false and sets value to 0.
            return double.TryParse(text, this.NumberStyles, this.FormatProvider, out value);
        }
    }
}
