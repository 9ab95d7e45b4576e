/*
 * Converts Area values to and from text, and saves or loads named area formatter configurations in
 * a flat string dictionary. ToString handles the zero, NaN and infinity symbols first. Otherwise
 * it converts the value to FormatUnit and appends that unit's symbol, unless UnitSymbols.None is
 * given. TryParse accepts those special symbols only as the whole text. Otherwise it uses
 * Regexes.DecimalFormat to split the text into a number and a suffix, and picks the unit from the
 * suffix, falling back to Unit. ReadSettings and WriteSettings pass NamePrefix plus the formatter
 * name to the shared base helpers, and both take their fallback values from Default.
 */
namespace Fusion.Formatting
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Unit is the unit given to a parsed number whose suffix matches no symbol. FormatUnit is the
    /// unit ToString converts to before printing. The one-unit constructors use the same unit for
    /// both.
    /// </summary>
    public sealed class AreaFormatter : QuantityFormatter<Area, AreaUnit>
    {
        public static readonly string NamePrefix = "AreaFormatter.";
        /// <summary>
        /// Supplies the square-millimetre fallbacks for Unit and FormatUnit used by ReadSettings
        /// and WriteSettings.
        /// </summary>
        public static readonly AreaFormatter Default = new AreaFormatter();

        public AreaFormatter()
            : this(AreaUnit.SquareMillimeter)
        {
        }

        public AreaFormatter(AreaUnit unit)
            : this(unit, unit)
        {
        }

        public AreaFormatter(AreaUnit unit, AreaUnit formatUnit)
            : this(unit, formatUnit, null, null)
        {
        }

        public AreaFormatter(AreaUnit unit, string formatString, IFormatProvider formatProvider)
            : this(unit, unit, formatString, formatProvider)
        {
        }

        public AreaFormatter(AreaUnit unit, AreaUnit formatUnit, string formatString, IFormatProvider formatProvider)
            : base(unit, formatUnit, formatString, formatProvider)
        {
        }

        /// <summary>
        /// The result is keyed by the bare formatter name, without NamePrefix. ToDictionary throws
        /// ArgumentException if the same name is produced twice.
        /// </summary>
        public static IDictionary<string, AreaFormatter> ReadSettings(IDictionary<string, string> settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            // Each formatter is read from settings under NamePrefix + name. Default.Unit and
            // Default.FormatUnit are handed to the unit readers as fallbacks.
            return ReadFormatterNames(NamePrefix, settings)
                .Select(name => new { name, prefixedName = NamePrefix + name })
                .Select(a =>
                    new
                    {
                        a.name,
                        formatter = new AreaFormatter(
                            ReadUnit(a.prefixedName, settings, Default.Unit),
                            ReadFormatUnit(a.prefixedName, settings, Default.FormatUnit),
                            ReadFormatString(a.prefixedName, settings),
                            ReadFormatProvider(a.prefixedName, settings))
                    })
                .ToDictionary(e => e.name, e => e.formatter);
        }

        /// <summary>
        /// Writes each formatter under the same NamePrefix + name keys that ReadSettings reads, so
        /// a written dictionary can be read back.
        /// </summary>
        public static void WriteSettings(IDictionary<string, AreaFormatter> formatters, IDictionary<string, string> settings)
        {
            if (formatters == null)
            {
                throw new ArgumentNullException("formatters");
            }

            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            formatters.ForEach((name, formatter) =>
            {
                var prefixedName = NamePrefix + name;
                formatter.WriteFormatString(prefixedName, settings);
                formatter.WriteFormatProvider(prefixedName, settings);
                formatter.WriteUnit(prefixedName, settings, Default.Unit);
                formatter.WriteFormatUnit(prefixedName, settings, Default.FormatUnit);
            });
        }

        public override string ToString(Area value, UnitSymbols symbols)
        {
            if (symbols == null)
            {
                throw new ArgumentNullException("symbols");
            }

            // Zero is optional. When symbols.Zero is null, a zero area is printed as an ordinary
            // number with its unit. NaN never equals 0, so a NaN value passes this test and
            // reaches the next check.
            if (value.SquareMillimeters == 0 && symbols.Zero != null)
            {
                return symbols.Zero;
            }

            if (Area.IsNaN(value))
            {
                return symbols.NaN;
            }

            // Positive infinity is written with the Infinity symbol. TryParse accepts both
            // Infinity and PositiveInfinity.
            if (Area.IsPositiveInfinity(value))
            {
                return symbols.Infinity;
            }

            if (Area.IsNegativeInfinity(value))
            {
                return symbols.NegativeInfinity;
            }

            // Conversion happens before formatting. For example, with FormatUnit SquareCentimeter
            // a value of 250 mm² becomes 2.5, and FormatString is applied to 2.5.
            var text = value.To(this.FormatUnit).ToString(this.FormatString, this.FormatProvider);
            // With UnitSymbols.None the bare number is returned, with no separator or symbol.
            if (symbols == UnitSymbols.None)
            {
                return text;
            }

            switch (FormatUnit)
            {
                // The default label shares this branch, so any FormatUnit value not named below is
                // printed with the square-millimetre symbol.
                case AreaUnit.SquareMillimeter:
                default:
                    {
                        return text + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.SquareMillimeter;
                    }
                case AreaUnit.SquareCentimeter:
                    {
                        return text + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.SquareCentimeter;
                    }
                case AreaUnit.SquareMeter:
                    {
                        return text + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.SquareMeter;
                    }
                case AreaUnit.SquareInch:
                    {
                        return text + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.SquareInch;
                    }
                case AreaUnit.SquareFoot:
                    {
                        return text + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.SquareFoot;
                    }
                case AreaUnit.SquareYard:
                    {
                        return text + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.SquareYard;
                    }
            }
        }

        /// <summary>
        /// Returns true with a value for a special symbol or for any text that starts with a
        /// number. Otherwise it returns false with default(Area). Null text or null symbols throw
        /// instead of returning false.
        /// </summary>
        public override bool TryParse(string text, UnitSymbols symbols, out Area value)
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }

            if (symbols == null)
            {
                throw new ArgumentNullException("symbols");
            }

            // Each special symbol must equal the whole text. A null symbol never equals the
            // non-null text, so an unset symbol is simply skipped.
            if (text == symbols.Zero)
            {
                value = new Area(0);
                return true;
            }

            if (text == symbols.NaN)
            {
                value = new Area(Double.NaN);
                return true;
            }

            if (text == symbols.Infinity || text == symbols.PositiveInfinity)
            {
                value = new Area(Double.PositiveInfinity);
                return true;
            }

            if (text == symbols.NegativeInfinity)
            {
                value = new Area(Double.NegativeInfinity);
                return true;
            }

            double doubleValue;
            // Group 1 holds the number, including any exponent. Group 3 holds everything after it,
            // minus the whitespace in between; any trailing whitespace stays in group 3. For
            // example, "2,5 xyz" gives "2,5" and "xyz", because a comma is allowed as the decimal
            // mark. Text that starts with whitespace or a letter does not match.
            var match = Regexes.DecimalFormat.Match(text);
            if (match.Success && TryParseDouble(match.Groups[1].Value, out doubleValue))
            {
                // The suffix must equal a symbol exactly. Symbols are tried in this order, and the
                // first match picks the unit passed to Area.From.
                var unitSymbol = match.Groups[3].Value;
                if (unitSymbol == symbols.SquareMillimeter)
                {
                    value = Area.From(doubleValue, AreaUnit.SquareMillimeter);
                    return true;
                }

                if (unitSymbol == symbols.SquareCentimeter)
                {
                    value = Area.From(doubleValue, AreaUnit.SquareCentimeter);
                    return true;
                }

                if (unitSymbol == symbols.SquareMeter)
                {
                    value = Area.From(doubleValue, AreaUnit.SquareMeter);
                    return true;
                }

                if (unitSymbol == symbols.SquareInch)
                {
                    value = Area.From(doubleValue, AreaUnit.SquareInch);
                    return true;
                }

                if (unitSymbol == symbols.SquareFoot)
                {
                    value = Area.From(doubleValue, AreaUnit.SquareFoot);
                    return true;
                }

                if (unitSymbol == symbols.SquareYard)
                {
                    value = Area.From(doubleValue, AreaUnit.SquareYard);
                    return true;
                }

                // An unrecognised suffix is not an error. The number is taken to be in Unit, not
                // FormatUnit.
                value = Area.From(doubleValue, this.Unit);
                return true;
            }

            // Reached when the regex finds no leading number or TryParseDouble rejects group 1.
            value = default(Area);
            return false;
        }
    }
}
