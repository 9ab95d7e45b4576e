/*
 * Converts ratios stored as plain fractions to and from text, scaled for percent or permille.
 * ToString chooses the scaling and symbol from Unit. TryParse reads a number and a suffix, and
 * ConvertValue divides the number back to a fraction.
 */
namespace Fusion.Formatting
{
    using System;

    public sealed class RatioFormatter : QuantityFormatter<double, RatioUnit>
    {
        public static readonly string NamePrefix = "RatioFormatter.";
        public static readonly RatioFormatter Default = new RatioFormatter();

        public RatioFormatter()
            : this(RatioUnit.Percent)
        {
        }

        public RatioFormatter(RatioUnit unit)
            : this(unit, unit)
        {
        }

        public RatioFormatter(RatioUnit unit, RatioUnit formatUnit)
            : this(unit, formatUnit, null, null)
        {
        }

        public RatioFormatter(RatioUnit unit, RatioUnit formatUnit, string formatString, IFormatProvider formatProvider)
            : base(unit, formatUnit, formatString, formatProvider)
        {
        }

        /// <summary>
        /// None prints the fraction unscaled, with no separator or symbol. For example, 0.125
        /// prints as 12.5 with Percent and as 125 with Permille, each followed by the separator and
        /// symbol.
        /// </summary>
        public override string ToString(double value, UnitSymbols symbols)
        {
            switch (this.Unit)
            {
                case RatioUnit.None:
                {
                    return value.ToString(this.FormatString, this.FormatProvider);
                }
                case RatioUnit.Percent:
                {
                    return string.Format("{0}{1}{2}", (value * 100).ToString(this.FormatString, this.FormatProvider), symbols.SeparatorBetweenNumberAndUnitSymbol, symbols.Percent);
                }
                case RatioUnit.Permille:
                {
                    return string.Format("{0}{1}{2}", (value * 1000).ToString(this.FormatString, this.FormatProvider), symbols.SeparatorBetweenNumberAndUnitSymbol, symbols.Permille);
                }
                // Any RatioUnit value without a case here throws.
                default:
                {
                    throw new ArgumentException("symbol");
                }
            }
        }

        public override bool TryParse(string text, UnitSymbols symbols, out double value)
        {
            // Whitespace-only text is rejected with ArgumentNullException, just like null. value
            // stays NaN when the regex does not match.
            if (string.IsNullOrWhiteSpace(text))
            {
                throw new ArgumentNullException("text");
            }

            value = double.NaN;

            var match = Regexes.DecimalFormat.Match(text);
            var parsed = match.Success && TryParseDouble(match.Groups[1].Value, out value);
            if (parsed)
            {
                var unitSymbol = match.Groups[3].Value;
                // A percent or permille suffix decides the scaling by itself. Any other suffix
                // means the number is in Unit, so with the default Percent unit "12.5" becomes
                // 0.125.
                if (unitSymbol == symbols.Percent || unitSymbol == symbols.Permille)
                {
                    value = this.ConvertValue(value, unitSymbol == symbols.Percent ? RatioUnit.Percent : RatioUnit.Permille);
                }
                else
                {
                    value = this.ConvertValue(value, this.Unit);
                }
            }

            return parsed;
        }

        /// <summary>
        /// Divides by 100 for Percent and by 1000 for Permille. None returns the value as it is.
        /// </summary>
        private double ConvertValue(double value, RatioUnit ratioUnit)
        {
            switch (ratioUnit)
            {
                case RatioUnit.Percent:
                {
                    return value / 100;
                }
                case RatioUnit.Permille:
                {
                    return value / 1000;
                }
                default:
                {
                    return value;
                }
            }
        }
    }
}
