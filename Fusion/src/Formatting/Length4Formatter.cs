/*
 * Converts values stored in millimetres to the fourth power between text and a double. ToString
 * scales the stored value into Unit and appends that unit's symbol. TryParse converts a number
 * back to mm⁴ only when its suffix is the centimetre or inch symbol.
 */
namespace Fusion.Formatting
{
    using System;
    using System.Text.RegularExpressions;

    public class Length4Formatter : QuantityFormatter<double, Length4Units>
    {
        public static readonly string NamePrefix = "Length4Formatter.";
        public static Length4Formatter Default = new Length4Formatter();

        /// <summary>
        /// One in⁴ is 25.4⁴ = 416231.4256 mm⁴, so this reciprocal is about 2.4025e-6 in⁴ per mm⁴.
        /// </summary>
        private const double In4InMm4 = 1.0 / (25.4 * 25.4 * 25.4 * 25.4);

        public Length4Formatter()
            : this(Length4Units.Millimeter)
        {
        }

        public Length4Formatter(Length4Units unit)
            : this(unit, unit)
        {
        }

        public Length4Formatter(Length4Units unit, Length4Units formatUnit)
            : this(unit, formatUnit, null)
        {
        }

        public Length4Formatter(Length4Units unit, Length4Units formatUnit, string formatString)
            : this(unit, formatUnit, formatString, null)
        {
        }

        public Length4Formatter(Length4Units unit, Length4Units formatUnit, string formatString, IFormatProvider formatProvider)
            : base(unit, formatUnit, formatString, formatProvider)
        {
        }

        /// <summary>
        /// The output unit is chosen by Unit, not FormatUnit. For example, 20000 prints as 2 with
        /// Centimeter (1 cm⁴ = 10⁴ mm⁴), and 416231.4256 prints as 1 with Inch.
        /// </summary>
        public override string ToString(double value, UnitSymbols symbols)
        {
            switch (Unit)
            {
                case Length4Units.Millimeter:
                    {
                        return string.Format("{0}{1}{2}", value.ToString(FormatString, FormatProvider), symbols.SeparatorBetweenNumberAndUnitSymbol, symbols.Length4Millimeter);
                    }
                case Length4Units.Centimeter:
                    {
                        return string.Format("{0}{1}{2}", (value / 10000.0).ToString(FormatString, FormatProvider), symbols.SeparatorBetweenNumberAndUnitSymbol, symbols.Length4Centimeter);
                    }
                case Length4Units.Inch:
                    {
                        return string.Format("{0}{1}{2}", (value * In4InMm4).ToString(FormatString, FormatProvider), symbols.SeparatorBetweenNumberAndUnitSymbol, symbols.Length4Inch);
                    }
                // Any Length4Units value without a case here throws.
                default:
                    {
                        throw new NotSupportedException();
                    }
            }
        }

        public override bool TryParse(string text, UnitSymbols symbols, out double value)
        {
            // Whitespace-only text is rejected with ArgumentNullException, just like null.
            if (string.IsNullOrWhiteSpace(text))
            {
                throw new ArgumentNullException("text");
            }

            if (symbols == null)
            {
                throw new ArgumentNullException("symbols");
            }

            // value stays NaN when the regex does not match, because TryParseDouble is then never
            // called.
            value = double.NaN;

            var match = Regexes.DecimalFormat.Match(text);
            var parsed = match.Success && TryParseDouble(match.Groups[1].Value, out value);
            if (parsed)
            {
                // Only the centimetre and inch symbols trigger conversion. Any other suffix,
                // including the millimetre symbol, leaves the number in mm⁴ whatever Unit is.
                var unitSymbol = match.Groups[3].Value;
                if (unitSymbol == symbols.Length4Centimeter)
                {
                    value = this.ConvertValue(value, Length4Units.Centimeter);
                }
                else if (unitSymbol == symbols.Length4Inch)
                {
                    value = this.ConvertValue(value, Length4Units.Inch);
                }
            }

            return parsed;
        }

        /// <summary>
        /// Reverses ToString's scaling. For example, 2 cm⁴ gives 20000 mm⁴, and 1 in⁴ gives
        /// 416231.4256 mm⁴. Other units return the value unchanged.
        /// </summary>
        private double ConvertValue(double value, Length4Units length4Units)
        {
            switch (length4Units)
            {
                case Length4Units.Centimeter:
                    {
                        return value * 10000.0;
                    }
                case Length4Units.Inch:
                    {
                        return value / In4InMm4;
                    }
                default:
                    {
                        return value;
                    }
            }
        }
    }
}
