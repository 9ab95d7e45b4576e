/*
 * Converts densities held in kilograms per cubic meter to text in one of five units and parses
 * such text back. ToString scales the value by the factor for the formatter's Unit and appends
 * that unit's symbol from the supplied UnitSymbols. TryParse reads a number and a symbol, then
 * ConvertValue divides by the same factor to return kilograms per cubic meter, so both directions
 * must keep using each constant inversely.
 */
namespace Fusion.Formatting
{
    using System;
    using System.Text.RegularExpressions;

    public class DensityFormatter : QuantityFormatter<double, DensityUnit>
    {
        public static readonly string NamePrefix = "DensityFormatter.";
        /// <summary>
        /// Shared instance that uses kilograms per cubic meter both as the unit and as the format
        /// unit, with no format string or provider.
        /// </summary>
        public static readonly DensityFormatter Default = new DensityFormatter();

        /// <summary>
        /// Formatting multiplies a kilograms-per-cubic-meter value by these factors and parsing
        /// divides by them; the kilonewton factor is the newton factor divided by 1000.
        /// </summary>
        private const double NewtonsInKilogram = 9.80665002864;
        private const double KilonewtonsInKilogram = 0.00980665002864;
        private const double PoundsForcePerCubicFootInKilogramsPerCubicMeter = 0.0624279606;

        public DensityFormatter()
            : this(DensityUnit.KilogramsPerCubicMeter)
        {
        }

        /// <summary>
        /// Uses the same unit for the value and for formatting.
        /// </summary>
        public DensityFormatter(DensityUnit unit)
            : this(unit, unit)
        {
        }

        public DensityFormatter(DensityUnit unit, DensityUnit formatUnit)
            : this(unit, formatUnit, null, null)
        {
        }


        public DensityFormatter(DensityUnit unit, DensityUnit formatUnit, string formatString, IFormatProvider formatProvider)
            : base(unit, formatUnit, formatString, formatProvider)
        {
        }

        /// <summary>
        /// Scales the value into this.Unit, formats the number with FormatString and
        /// FormatProvider, and joins it to the unit symbol with the separator. For example, 2400
        /// gives 2.4 with TonsPerCubicMeter and about 23.54 with KilonewtonsPerCubicMeter. A unit
        /// without a case throws ArgumentException.
        /// </summary>
        public override string ToString(double value, UnitSymbols symbols)
        {
            switch (this.Unit)
            {
                case DensityUnit.KilogramsPerCubicMeter: 
                {
                    return string.Format("{0}{1}{2}", value.ToString(this.FormatString, this.FormatProvider), symbols.SeparatorBetweenNumberAndUnitSymbol, symbols.KilogramsPerCubicMeter);
                }
                case DensityUnit.TonsPerCubicMeter:
                {
                    return string.Format("{0}{1}{2}", (value / 1000d).ToString(this.FormatString, this.FormatProvider), symbols.SeparatorBetweenNumberAndUnitSymbol, symbols.TonsPerCubicMeter);
                }
                case DensityUnit.NewtonsPerCubicMeter:
                {
                    return string.Format("{0}{1}{2}", (value * NewtonsInKilogram).ToString(this.FormatString, this.FormatProvider), symbols.SeparatorBetweenNumberAndUnitSymbol, symbols.NewtonsPerCubicMeter);
                }
                case DensityUnit.KilonewtonsPerCubicMeter:
                {
                    return string.Format("{0}{1}{2}", (value * KilonewtonsInKilogram).ToString(this.FormatString, this.FormatProvider), symbols.SeparatorBetweenNumberAndUnitSymbol, symbols.KilonewtonsPerCubicMeter);
                }
                case DensityUnit.PoundForcePerCubicFoot:
                {
                    return string.Format("{0}{1}{2}", (value * PoundsForcePerCubicFootInKilogramsPerCubicMeter).ToString(this.FormatString, this.FormatProvider), symbols.SeparatorBetweenNumberAndUnitSymbol, symbols.PoundForcePerCubicFoot);
                }
                default:
                {
                    throw new ArgumentException("DensityUnit");
                }
            }
        }

        public override bool TryParse(string text, UnitSymbols symbols, out double value)
        {
            // Null or blank text throws rather than returning false, so callers must screen input
            // first.
            if (string.IsNullOrWhiteSpace(text))
            {
                throw new ArgumentNullException("text");
            }

            // The out value stays NaN when the regex does not match.
            value = Double.NaN;

            var match = Regexes.DecimalFormat.Match(text);
            var parsed = match.Success && TryParseDouble(match.Groups[1].Value, out value);
            if (parsed)
            {
                // Group 3 holds the unit symbol. Symbols are compared exactly in this order, and
                // the first equal one picks the conversion back to kilograms per cubic meter, so
                // 2.4 with the tons symbol yields 2400.
                var unitSymbol = match.Groups[3].Value;
                if (unitSymbol == symbols.TonsPerCubicMeter)
                {
                    value = this.ConvertValue(value, DensityUnit.TonsPerCubicMeter);
                }
                else if (unitSymbol == symbols.NewtonsPerCubicMeter)
                {
                    value = this.ConvertValue(value, DensityUnit.NewtonsPerCubicMeter);
                }
                else if (unitSymbol == symbols.KilonewtonsPerCubicMeter)
                {
                    value = this.ConvertValue(value, DensityUnit.KilonewtonsPerCubicMeter);
                }
                else if (unitSymbol == symbols.PoundForcePerCubicFoot)
                {
                    value = this.ConvertValue(value, DensityUnit.PoundForcePerCubicFoot);
                }
                else
                {
                    // Any other symbol, including an empty one, treats the number as being in the
                    // formatter's own Unit.
                    value = this.ConvertValue(value, this.Unit);
                }
            }

            return parsed;
        }

        /// <summary>
        /// Reverses the scaling in ToString, turning a value in densityUnit into kilograms per
        /// cubic meter. Units without a case pass through unchanged.
        /// </summary>
        private double ConvertValue(double value, DensityUnit densityUnit)
        {
            switch (densityUnit)
            {
                case DensityUnit.TonsPerCubicMeter:
                {
                    return value * 1000;
                }
                case DensityUnit.NewtonsPerCubicMeter:
                {
                    return value / NewtonsInKilogram;
                }
                case DensityUnit.KilonewtonsPerCubicMeter:
                {
                    return value / KilonewtonsInKilogram;
                }
                case DensityUnit.PoundForcePerCubicFoot:
                {
                    return value / PoundsForcePerCubicFootInKilogramsPerCubicMeter;
                }
                default:
                {
                    return value;
                }
            }
        }
    }
}
