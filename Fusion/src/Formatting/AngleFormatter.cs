/*
 * Formats and parses angles. ToString handles the zero and NaN symbols first, then writes a plain
 * number, decimal degrees, or degrees, minutes and seconds wrapped as a bearing, latitude or
 * longitude. TryParse accepts the zero and NaN symbols, degrees-minutes-seconds text with an
 * optional minus sign or hemisphere letter, or a decimal number with no unit or the degree symbol.
 */
namespace Fusion.Formatting
{
    using System;
    using System.Globalization;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Writes and reads angles in one of the <see cref="AngleFormat"/>s. For degrees, minutes and seconds, the digits of the
    /// numeric format string ("F5") less four give the decimals of the seconds.
    /// </summary>
    public sealed class AngleFormatter : QuantityFormatter<Angle, AngleUnit>
    {
        /// <summary>
        /// The groups are 1 a leading minus, 2 whole degrees, 3 minutes, 4 seconds with a dot or
        /// comma decimal, and 5 a hemisphere letter; the degree and minute marks may each be
        /// replaced by whitespace.
        /// </summary>
        private static readonly Regex DegreesMinutesSeconds = new Regex(
            @"^\s*(-)?(\d+)\s*(?:°|\s)\s*(\d+)\s*(?:'|\s)\s*(\d+(?:[.,]\d*)?)\s*""?\s*([NSEWnsew])?\s*$");

        public AngleFormatter(AngleUnit unit, AngleFormat format)
            : this(unit, format, null, null)
        {
        }

        public AngleFormatter(AngleUnit unit, AngleFormat format, string formatString, IFormatProvider formatProvider)
            : base(unit, unit, formatString, formatProvider)
        {
            this.Format = format;
        }

        public AngleFormat Format { get; private set; }

        public override string ToString(Angle value, UnitSymbols symbols)
        {
            if (symbols == null)
            {
                throw new ArgumentNullException("symbols");
            }

            // Zero is tested before NaN, and only when the symbols define a text for zero.
            if (value.Radians == 0 && symbols.Zero != null)
            {
                return symbols.Zero;
            }

            if (Angle.IsNaN(value))
            {
                return symbols.NaN;
            }

            var degrees = value.To(AngleUnit.Degrees);
            switch (this.Format)
            {
                case AngleFormat.ePlainDecimal:
                    return value.To(this.FormatUnit).ToString(this.FormatString, this.FormatProvider);
                case AngleFormat.eBearing:
                    // Wraps into [0, 360): for -90, -90 % 360 is -90, adding 360 gives 270, and %
                    // 360 keeps 270.
                    return this.DmsText(((degrees % 360) + 360) % 360, symbols);
                case AngleFormat.eLatitude:
                    return this.DmsText(Math.Abs(degrees), symbols) + (degrees < 0 ? "S" : "N");
                case AngleFormat.eLongitude:
                    // Wraps into [-180, 180): 190 gives (370 % 360 + 360) % 360 - 180 = -170,
                    // which is written with W.
                    var longitude = ((degrees + 180) % 360 + 360) % 360 - 180;
                    return this.DmsText(Math.Abs(longitude), symbols) + (longitude < 0 ? "W" : "E");
                default:
                    var text = degrees.ToString(this.FormatString, this.FormatProvider);
                    return symbols == UnitSymbols.None ? text : text + symbols.SeparatorBetweenNumberAndUnitSymbol + symbols.Degree;
            }
        }

        public override bool TryParse(string text, UnitSymbols symbols, out Angle value)
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }

            if (symbols == null)
            {
                throw new ArgumentNullException("symbols");
            }

            value = default(Angle);
            if (text == symbols.Zero)
            {
                return true;
            }

            if (text == symbols.NaN)
            {
                value = new Angle(double.NaN);
                return true;
            }

            var dms = DegreesMinutesSeconds.Match(text);
            if (dms.Success && TryParseDouble(dms.Groups[4].Value, out var seconds))
            {
                // "41 17 0S" gives 41 + 17/60 + 0/3600 ≈ 41.2833, which the S then negates.
                var degrees = int.Parse(dms.Groups[2].Value, CultureInfo.InvariantCulture) + int.Parse(dms.Groups[3].Value, CultureInfo.InvariantCulture) / 60.0 + seconds / 3600;
                // PadRight(1) turns a missing letter into a space, since Contains with an empty
                // string is always true and would make every angle negative.
                var negative = dms.Groups[1].Success || "SsWw".Contains(dms.Groups[5].Value.PadRight(1));
                value = Angle.From(negative ? -degrees : degrees, AngleUnit.Degrees);
                return true;
            }

            var match = Regexes.DecimalFormat.Match(text.Trim());
            if (match.Success && TryParseDouble(match.Groups[1].Value, out var number))
            {
                var unitSymbol = match.Groups[3].Value.Trim();
                // A bare number is taken in the formatter's unit and a degree symbol means
                // degrees; any other symbol makes the parse fail.
                if (unitSymbol.Length == 0)
                {
                    value = Angle.From(number, this.Unit);
                    return true;
                }

                if (unitSymbol == symbols.Degree)
                {
                    value = Angle.From(number, AngleUnit.Degrees);
                    return true;
                }
            }

            return false;
        }

        private string DmsText(double degrees, UnitSymbols symbols)
        {
            // "F5" gives 5 digits and therefore 1 decimal of seconds; a missing or unreadable
            // format string defaults to 5.
            var digits = this.FormatString != null && this.FormatString.Length > 1 && int.TryParse(this.FormatString.Substring(1), out var formatDigits) ? formatDigits : 5;
            var secondDecimals = Math.Max(0, digits - 4);
            // Rounding the total seconds before splitting them makes 59.96 seconds carry into the
            // minutes instead of showing as 60.0. For example, 123.4567° with "F5" is 444444.12 s,
            // rounded to 444444.1, which gives 123°27'24.1".
            var totalSeconds = Math.Round(degrees * 3600, secondDecimals);
            var wholeDegrees = Math.Floor(totalSeconds / 3600);
            var minutes = Math.Floor((totalSeconds - wholeDegrees * 3600) / 60);
            var seconds = totalSeconds - wholeDegrees * 3600 - minutes * 60;
            var secondsFormat = secondDecimals == 0 ? "00" : "00." + new string('0', secondDecimals);
            return string.Format(CultureInfo.InvariantCulture, "{0}{1}{2:00}'{3}\"", wholeDegrees, symbols.Degree, minutes, seconds.ToString(secondsFormat, this.FormatProvider));
        }
    }
}
