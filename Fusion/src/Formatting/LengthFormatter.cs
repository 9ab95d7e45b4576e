/*
 * Writes lengths as text in FormatUnit and reads text back into a Length, with UnitSymbols
 * supplying every unit and special-value text. Writing handles zero, NaN and the infinities first.
 * When the format string is a fraction "1/N" and the unit is a foot, it prints feet and inches;
 * otherwise it prints the number and the unit symbol. Reading tries the special texts, then a
 * decimal number with an optional unit symbol, then a feet-and-inches form.
 */
namespace Fusion.Formatting
{
    using System;
    using System.Globalization;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Writes and reads lengths in metres or feet. Format strings are numeric ("F3"), or for feet a fraction of an inch
    /// ("1/2" to "1/32"), which writes feet and inches: 12 ft 6 1/8".
    /// </summary>
    public sealed class LengthFormatter : QuantityFormatter<Length, LengthUnit>
    {
        /// <summary>
        /// Matches a fraction format string such as "1/8"; group 1 is the denominator.
        /// </summary>
        private static readonly Regex Fraction = new Regex(@"^1/(\d+)$");
        /// <summary>
        /// An optional minus and whole feet, then optional whole inches and either a fraction a/b
        /// or a plain number of inches, with spaces between the parts.
        /// </summary>
        private static readonly Regex FeetAndInches = new Regex(@"^\s*(-)?(\d+)\s+(?:(\d+)\s+)?(?:(\d+)\s*/\s*(\d+)|(\d+))?\s*$");

        public LengthFormatter(LengthUnit unit, string formatString, IFormatProvider formatProvider)
            : base(unit, unit, formatString, formatProvider)
        {
        }

        /// <summary>
        /// Reads and writes in the same unit; a US survey foot maps to LengthUnit.USSurveyFoot and
        /// any other value to LengthUnit.Foot.
        /// </summary>
        public LengthFormatter(FeetUnit unit, string formatString, IFormatProvider formatProvider)
            : this(unit == FeetUnit.USSurveyFoot ? LengthUnit.USSurveyFoot : LengthUnit.Foot, formatString, formatProvider)
        {
        }

        public override string ToString(Length value, UnitSymbols symbols)
        {
            if (symbols == null)
            {
                throw new ArgumentNullException("symbols");
            }

            if (value.Metres == 0 && symbols.Zero != null)
            {
                return symbols.Zero;
            }

            if (Length.IsNaN(value))
            {
                return symbols.NaN;
            }

            // This method writes the Infinity text; TryParse also accepts PositiveInfinity.
            if (Length.IsPositiveInfinity(value))
            {
                return symbols.Infinity;
            }

            if (Length.IsNegativeInfinity(value))
            {
                return symbols.NegativeInfinity;
            }

            var number = value.To(this.FormatUnit);
            var unitSymbol = this.UnitSymbol(this.FormatUnit, symbols);
            var fraction = Fraction.Match(this.FormatString ?? string.Empty);
            // With metres a fraction format falls through to the number path, and the number is
            // then written with no format string.
            if (fraction.Success && this.FormatUnit != LengthUnit.Metre)
            {
                return this.FeetAndInchesText(number, int.Parse(fraction.Groups[1].Value, CultureInfo.InvariantCulture), unitSymbol, symbols);
            }

            var text = number.ToString(fraction.Success ? null : this.FormatString, this.FormatProvider);
            // The unit is dropped only for the UnitSymbols.None instance itself, compared by
            // reference; another instance with the same texts still appends it.
            return symbols == UnitSymbols.None ? text : text + symbols.SeparatorBetweenNumberAndUnitSymbol + unitSymbol;
        }

        public override bool TryParse(string text, UnitSymbols symbols, out Length value)
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }

            if (symbols == null)
            {
                throw new ArgumentNullException("symbols");
            }

            value = default(Length);
            // When Zero is null it cannot equal the non-null text, so zero is read as an ordinary
            // number.
            if (text == symbols.Zero)
            {
                value = Length.Zero;
                return true;
            }

            if (text == symbols.NaN)
            {
                value = new Length(double.NaN);
                return true;
            }

            if (text == symbols.Infinity || text == symbols.PositiveInfinity || text == symbols.NegativeInfinity)
            {
                value = new Length(text == symbols.NegativeInfinity ? double.NegativeInfinity : double.PositiveInfinity);
                return true;
            }

            var match = Regexes.DecimalFormat.Match(text.Trim());
            // Group 1 is read as the number, with a decimal comma or point, and group 3 as the
            // unit symbol. An unknown symbol falls through to the feet-and-inches reading.
            if (match.Success && TryParseDouble(match.Groups[1].Value, out var number))
            {
                var unit = this.ParseUnit(match.Groups[3].Value.Trim(), symbols);
                if (unit.HasValue)
                {
                    value = Length.From(number, unit.Value);
                    return true;
                }
            }

            return this.TryParseFeetAndInches(text, symbols, out value);
        }

        private string FeetAndInchesText(double feet, int denominator, string footSymbol, UnitSymbols symbols)
        {
            var sign = feet < 0 ? "-" : string.Empty;
            var wholeFeet = Math.Floor(Math.Abs(feet));
            // Counts the remainder in 1/denominator inches. For 12.53 ft with "1/8", 0.53 × 12 × 8
            // = 50.88, which rounds to 51 parts: 6 in and 3/8.
            var parts = (long)Math.Round((Math.Abs(feet) - wholeFeet) * 12 * denominator);
            // Rounding can reach a full foot: 12.999 ft with "1/2" gives 24 parts, which carries
            // into 13 ft and 0 inches.
            if (parts >= 12 * denominator)
            {
                wholeFeet++;
                parts -= 12 * denominator;
            }

            var inches = parts / denominator;
            var numerator = parts % denominator;
            // Reduces the fraction, so 4/8 is written 1/2.
            var divisor = Gcd(numerator, denominator);
            var inchesText = numerator == 0
                ? inches.ToString(CultureInfo.InvariantCulture)
                : (inches == 0 ? string.Empty : inches + " ") + (numerator / divisor) + "/" + (denominator / divisor);

            // With the default symbols, Inline gives 12 ft 6 3/8" and UnitSymbolOnRight gives 12 6
            // 3/8 ft.
            return symbols.InchSymbolPlacement == InchSymbolPlacement.Inline
                ? sign + wholeFeet + symbols.SeparatorBetweenNumberAndUnitSymbol + footSymbol + symbols.SeparatorBetweenFeetAndInches + inchesText + symbols.Inch
                : sign + wholeFeet + symbols.SeparatorBetweenFeetAndInches + inchesText + symbols.SeparatorBetweenNumberAndUnitSymbol + footSymbol;
        }

        private bool TryParseFeetAndInches(string text, UnitSymbols symbols, out Length value)
        {
            var unit = this.Unit;
            // The US survey symbol is checked first because the default "sft" contains "ft"; once
            // it is replaced, the foot check cannot match inside it.
            foreach (var symbol in new[] { symbols.USSurveyFoot, symbols.Foot })
            {
                if (!string.IsNullOrEmpty(symbol) && text.Contains(symbol))
                {
                    unit = symbol == symbols.USSurveyFoot ? LengthUnit.USSurveyFoot : LengthUnit.Foot;
                    text = text.Replace(symbol, " ");
                }
            }

            var match = FeetAndInches.Match(string.IsNullOrEmpty(symbols.Inch) ? text : text.Replace(symbols.Inch, " "));
            value = default(Length);
            // Without a foot symbol in the text, the formatter's own Unit is used, so a metre
            // formatter rejects feet-and-inches text.
            if (!match.Success || unit == LengthUnit.Metre)
            {
                return false;
            }

            double Group(int index) => match.Groups[index].Success ? double.Parse(match.Groups[index].Value, CultureInfo.InvariantCulture) : 0;
            var denominator = Group(5);
            // For "12 6 1/2" the groups give 6 + 1/2 = 6.5 inches and 12 + 6.5/12 feet. A zero
            // denominator drops the fraction.
            var inches = Group(3) + Group(6) + (denominator > 0 ? Group(4) / denominator : 0);
            var feet = Group(2) + inches / 12;
            value = Length.From(match.Groups[1].Success ? -feet : feet, unit);
            return true;
        }

        private LengthUnit? ParseUnit(string unitSymbol, UnitSymbols symbols)
        {
            if (unitSymbol.Length == 0)
            {
                return this.Unit;
            }

            if (unitSymbol == symbols.Metre)
            {
                return LengthUnit.Metre;
            }

            if (unitSymbol == symbols.Foot)
            {
                return LengthUnit.Foot;
            }

            if (unitSymbol == symbols.USSurveyFoot)
            {
                return LengthUnit.USSurveyFoot;
            }

            return null;
        }

        private string UnitSymbol(LengthUnit unit, UnitSymbols symbols)
        {
            switch (unit)
            {
                case LengthUnit.Foot:
                    return symbols.Foot;
                case LengthUnit.USSurveyFoot:
                    return symbols.USSurveyFoot;
                default:
                    return symbols.Metre;
            }
        }

        private static long Gcd(long a, long b)
        {
            // Euclid's algorithm; Math.Max keeps the result at least 1, so two zeros cannot give a
            // divisor of zero.
            return b == 0 ? Math.Max(a, 1) : Gcd(b, a % b);
        }
    }
}
