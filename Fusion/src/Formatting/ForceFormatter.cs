/*
 * Converts Force values to and from text, and saves or loads named force formatter configurations
 * in a string dictionary. ToString writes the zero, NaN and infinity symbols directly. Otherwise
 * it converts to FormatUnit and appends the matching symbol, unless UnitSymbols.None is given.
 * TryParse checks those special symbols against the whole text, then splits the rest with
 * Regexes.DecimalFormat and picks the unit from the suffix, falling back to Unit. ReadSettings and
 * WriteSettings share NamePrefix + name keys and take their fallbacks from Default, which uses
 * newtons for both units.
 */
namespace Fusion.Formatting
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;

    public sealed class ForceFormatter : QuantityFormatter<Force, ForceUnit>
    {
        public static readonly string NamePrefix = "ForceFormatter.";
        public static readonly ForceFormatter Default = new ForceFormatter();

        public ForceFormatter()
            : this(ForceUnit.Newton)
        {
        }

        public ForceFormatter(ForceUnit unit)
            : this(unit, unit)
        {
        }

        public ForceFormatter(ForceUnit unit, ForceUnit formatUnit)
            : this(unit, formatUnit, null, null)
        {
        }

        public ForceFormatter(ForceUnit unit, string formatString, IFormatProvider formatProvider)
            : this(unit, unit, formatString, formatProvider)
        {
        }

        public ForceFormatter(ForceUnit unit, ForceUnit formatUnit, string formatString, IFormatProvider formatProvider)
            : base(unit, formatUnit, formatString, formatProvider)
        {
        }

        /// <summary>
        /// The result is keyed by the bare formatter name. Default.Unit and Default.FormatUnit are
        /// passed to the readers as fallbacks. Duplicate names make ToDictionary throw.
        /// </summary>
        public static IDictionary<string, ForceFormatter> ReadSettings(IDictionary<string, string> settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            return ReadFormatterNames(NamePrefix, settings)
                .Select(name => new { name, prefixedName = NamePrefix + name })
                .Select(a =>
                    new
                    {
                        a.name,
                        formatter = new ForceFormatter(
                            ReadUnit(a.prefixedName, settings, Default.Unit),
                            ReadFormatUnit(a.prefixedName, settings, Default.FormatUnit),
                            ReadFormatString(a.prefixedName, settings),
                            ReadFormatProvider(a.prefixedName, settings))
                    })
                .ToDictionary(e => e.name, e => e.formatter);
        }
        /// <summary>
        /// Writes every formatter under NamePrefix + name, the keys ReadSettings reads back. The
        /// Default units passed in are the same fallbacks ReadSettings uses.
        /// </summary>
        public static void WriteSettings(IDictionary<string, ForceFormatter> formatters, IDictionary<string, string> settings)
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

        /// <summary>
        /// Special values are handled before any conversion, so zero, NaN and the infinities never
        /// reach FormatString.
        /// </summary>
        public override string ToString(Force value, UnitSymbols symbols)
        {
            if (symbols == null)
            {
                throw new ArgumentNullException("symbols");
            }

            // When symbols.Zero is null, a zero force is printed as an ordinary number with its
            // unit. NaN never equals 0, so it falls through to the next check.
            if (value.Newtons == 0 && symbols.Zero != null)
            {
                return symbols.Zero;
            }

            if (Force.IsNaN(value))
            {
                return symbols.NaN;
            }

            // Positive infinity is written with the Infinity symbol. TryParse accepts both
            // Infinity and PositiveInfinity.
            if (Force.IsPositiveInfinity(value))
            {
                return symbols.Infinity;
            }

            if (Force.IsNegativeInfinity(value))
            {
                return symbols.NegativeInfinity;
            }

            // For example, 2500 N with FormatUnit Kilonewton is converted to 2.5 before
            // FormatString is applied.
            var text = value.To(this.FormatUnit).ToString(this.FormatString, this.FormatProvider);
            // With UnitSymbols.None the switch is skipped, and the final return gives the bare
            // number.
            if (symbols != UnitSymbols.None)
            {
                switch (this.FormatUnit)
                {
                    // The default label shares this branch, so a FormatUnit value not named below
                    // gets the newton symbol.
                    case ForceUnit.Newton:
                    default:
                    {
                        return text + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.Newton;
                    }
                    case ForceUnit.Decanewton:
                    {
                        return string.Format("{0}{1}{2}", text, symbols.SeparatorBetweenNumberAndUnitSymbol, symbols.Decanewton);
                    }
                    case ForceUnit.Kilonewton:
                    {
                        return string.Format("{0}{1}{2}", text, symbols.SeparatorBetweenNumberAndUnitSymbol, symbols.Kilonewton);
                    }
                    case ForceUnit.PoundForce:
                    {
                        return text + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.PoundForce;
                    }
                    case ForceUnit.KiloPound:
                    {
                        return text + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.KiloPound;
                    }
                    case ForceUnit.KilogramForce:
                    {
                        return text + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.KilogramForce;
                    }
                    // TonneForce is always written with the capitalized symbol. TryParse maps both
                    // the plain and the capitalized tonne symbol to TonneForce, so this output
                    // parses back.
                    case ForceUnit.TonneForce:
                    {
                        return string.Format("{0}{1}{2}", text, symbols.SeparatorBetweenNumberAndUnitSymbol, symbols.TonneCapitalized);
                    }
                }
            }

            return text;
        }

        /// <summary>
        /// Returns true with a value for a special symbol or for any text that starts with a
        /// number. Otherwise it returns false with default(Force). Null text or null symbols throw.
        /// </summary>
        public override bool TryParse(string text, UnitSymbols symbols, out Force value)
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
            // non-null text.
            if (text == symbols.Zero)
            {              
                value = new Force(0);
                return true;
            }

            if (text == symbols.NaN)
            {
                value = new Force(Double.NaN);
                return true;
            }

            if (text == symbols.Infinity || text == symbols.PositiveInfinity)
            {
                value = new Force(Double.PositiveInfinity);
                return true;
            }

            if (text == symbols.NegativeInfinity)
            {
                value = new Force(Double.NegativeInfinity);
                return true;
            }

            // text is known to be non-null here, so this only sends empty text straight to the
            // false result.
            if (!string.IsNullOrEmpty(text))
            {
                double doubleValue;
                // Group 1 holds the number, which may use a comma or a dot and an exponent. Group
                // 3 holds the suffix after any whitespace. For example, "-3.2 xyz" gives "-3.2"
                // and "xyz".
                var match = Regexes.DecimalFormat.Match(text);
                if (match.Success && TryParseDouble(match.Groups[1].Value, out doubleValue))
                {
                    // The suffix must equal a symbol exactly. The symbols are tried in this order
                    // and the first match wins.
                    var unitSymbol = match.Groups[3].Value;
                    if (unitSymbol == symbols.Newton)
                    {
                        value = Force.From(doubleValue, ForceUnit.Newton);
                        return true;
                    }

                    if (unitSymbol == symbols.Decanewton)
                    {
                        value = Force.From(doubleValue, ForceUnit.Decanewton);
                        return true;
                    }

                    if (unitSymbol == symbols.Kilonewton)
                    {
                        value = Force.From(doubleValue, ForceUnit.Kilonewton);
                        return true;
                    }

                    if (unitSymbol == symbols.PoundForce)
                    {
                        value = Force.From(doubleValue, ForceUnit.PoundForce);
                        return true;
                    }

                    if (unitSymbol == symbols.KiloPound)
                    {
                        value = Force.From(doubleValue, ForceUnit.KiloPound);
                        return true;
                    }

                    if (unitSymbol == symbols.KilogramForce)
                    {
                        value = Force.From(doubleValue, ForceUnit.KilogramForce);
                        return true;
                    }

                    if (unitSymbol == symbols.Tonne)
                    {
                        value = Force.From(doubleValue, ForceUnit.TonneForce);
                        return true;
                    }

                    if (unitSymbol == symbols.TonneCapitalized)
                    {
                        value = Force.From(doubleValue, ForceUnit.TonneForce);
                        return true;
                    }

                    // An unrecognised suffix is not an error. The number is taken to be in Unit,
                    // not FormatUnit.
                    value = Force.From(doubleValue, this.Unit);
                    return true;
                }
            }

            // Reached when the text has no leading number or TryParseDouble rejects group 1.
            value = default(Force);
            return false;
        }
    }
}
