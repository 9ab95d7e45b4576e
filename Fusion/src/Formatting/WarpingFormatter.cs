/*
 * Converts values stored in millimetres to the sixth power between text and a double. ToString
 * scales the stored value into Unit and appends that unit's symbol. TryParse converts a number
 * back to mm⁶ only when its suffix is the centimetre or inch symbol.
 */
namespace Fusion.Formatting
{
    using System;

    public class WarpingFormatter : QuantityFormatter<double, WarpingUnit>
    {
        public static readonly string NamePrefix = "WarpingFormatter.";
        public static WarpingFormatter Default = new WarpingFormatter();

        /// <summary>
        /// One in⁶ is 25.4⁶ ≈ 2.6854e8 mm⁶, so this reciprocal is about 3.7239e-9 in⁶ per mm⁶.
        /// </summary>
        private const double In6InMm6 = 1.0 / (25.4 * 25.4 * 25.4 * 25.4 * 25.4 * 25.4);

        public WarpingFormatter()
            : this(WarpingUnit.Millimeter)
        {
        }

        public WarpingFormatter(WarpingUnit unit)
            : this(unit, unit)
        {
        }

        public WarpingFormatter(WarpingUnit unit, WarpingUnit formatUnit)
            : this(unit, formatUnit, null)
        {
        }

        public WarpingFormatter(WarpingUnit unit, WarpingUnit formatUnit, string formatString)
            : this(unit, formatUnit, formatString, null)
        {
        }

        public WarpingFormatter(WarpingUnit unit, WarpingUnit formatUnit, string formatString, IFormatProvider formatProvider)
            : base(unit, formatUnit, formatString, formatProvider)
        {
        }

        /// <summary>
        /// The output unit is chosen by Unit, not FormatUnit. For example, 3000000 prints as 3 with
        /// Centimeter, because 1 cm⁶ = 10⁶ mm⁶.
        /// </summary>
        public override string ToString(double value, UnitSymbols symbols)
        {
            switch (Unit)
            {
                case WarpingUnit.Millimeter:
                    {
                        return string.Format("{0}{1}{2}", value.ToString(FormatString, FormatProvider), symbols.SeparatorBetweenNumberAndUnitSymbol, symbols.WarpingMillimeter);
                    }
                case WarpingUnit.Centimeter:
                    {
                        return string.Format("{0}{1}{2}", (value / 1000000.0).ToString(FormatString, FormatProvider), symbols.SeparatorBetweenNumberAndUnitSymbol, symbols.WarpingCentimeter);
                    }
                case WarpingUnit.Inch:
                    {
                        return string.Format("{0}{1}{2}", (value * In6InMm6).ToString(FormatString, FormatProvider), symbols.SeparatorBetweenNumberAndUnitSymbol, symbols.WarpingInch);
                    }
                // Any WarpingUnit value without a case here throws.
                default:
                    {
                        throw new NotSupportedException();
                    }
            }
        }

        public override bool TryParse(string text, UnitSymbols symbols, out double value)
        {
            // Only null is rejected here. Empty or blank text fails to match the regex and returns
            // false, with value left at NaN.
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }

            if (symbols == null)
            {
                throw new ArgumentNullException("symbols");
            }

            value = double.NaN;

            var match = Regexes.DecimalFormat.Match(text);
            var parsed = match.Success && TryParseDouble(match.Groups[1].Value, out value);
            if (parsed)
            {
                var unitSymbol = match.Groups[3].Value;
                // Only the centimetre and inch symbols trigger conversion. Any other suffix leaves
                // the number in mm⁶ whatever Unit is.
                if (unitSymbol == symbols.WarpingCentimeter)
                {
                    value = this.ConvertValue(value, WarpingUnit.Centimeter);
                }
                else if (unitSymbol == symbols.WarpingInch)
                {
                    value = this.ConvertValue(value, WarpingUnit.Inch);
                }
            }

            return parsed;
        }

        /// <summary>
        /// Reverses ToString's scaling. For example, 3 cm⁶ gives 3000000 mm⁶. Other units return
        /// the value unchanged.
        /// </summary>
        private double ConvertValue(double value, WarpingUnit warpingUnit)
        {
            switch (warpingUnit)
            {
                case WarpingUnit.Centimeter:
                    {
                        return value * 1000000.0;
                    }
                case WarpingUnit.Inch:
                    {
                        return value / In6InMm6;
                    }
                default:
                    {
                        return value;
                    }
            }
        }
    }
}
