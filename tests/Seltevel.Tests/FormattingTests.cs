/*
 * Checks the Fusion formatters that turn stored quantities into text and back. Each formatter is
 * built with a storage unit, a display unit or format string, and a culture. It is then written
 * with ToString against a UnitSymbols set and read back with TryParse. The tests cover metres, US
 * survey feet and feet with fractional inches, five angle layouts, areas, forces, fourth- and
 * sixth-power lengths, and density. They also cover refusing text that is not a quantity, writing
 * NaN, zero and infinities as symbols, and saving formatter settings to a string dictionary and
 * reading them back.
 */
using System.Collections.Generic;
using System.Globalization;
using Fusion;
using Fusion.Formatting;
using Xunit;

namespace Seltevel.Tests
{
    public class FormattingTests
    {
        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        /// <summary>
        /// Custom symbols show which symbol the output came from: "ift" for feet, "sft" for US
        /// survey feet, and replacements for NaN and zero.
        /// </summary>
        private static readonly UnitSymbols FeetSymbols = new UnitSymbols { Foot = "ift", USSurveyFoot = "sft", NaN = "?", Zero = "0" };

        [Fact]
        public void LengthsAreWrittenAndReadBackInMetresAndFeet()
        {
            // With "F3" the value 12.3456 m is rounded to 12.346, so the value read back is the
            // rounded one, not the original.
            var metres = new LengthFormatter(LengthUnit.Metre, "F3", Invariant);
            Assert.Equal("12.346 m", metres.ToString(Length.From(12.3456, LengthUnit.Metre), FeetSymbols));
            Assert.True(metres.TryParse("12.346 m", FeetSymbols, out var parsed));
            Assert.Equal(12.346, parsed.Metres, 9);
            // A feet symbol is accepted even by a metre formatter, and 10 ift is converted as 10 ×
            // 0.3048 = 3.048 m.
            Assert.True(metres.TryParse("10 ift", FeetSymbols, out parsed));
            Assert.Equal(3.048, parsed.Metres, 9);

            // One US survey foot is 1200/3937 m, so 1200 m is exactly 3937 survey feet. A bare
            // number with no symbol is read in the formatter's own unit.
            var surveyFeet = new LengthFormatter(FeetUnit.USSurveyFoot, "F2", Invariant);
            Assert.Equal("3937.00 sft", surveyFeet.ToString(Length.From(1200, LengthUnit.Metre), FeetSymbols));
            Assert.True(surveyFeet.TryParse("3937", FeetSymbols, out parsed));
            Assert.Equal(1200, parsed.Metres, 9);
        }

        [Fact]
        public void FeetAreWrittenWithFractionalInches()
        {
            // A format string of the form "1/n" writes feet and inches, with the inches rounded to
            // the nearest 1/n.
            var eighths = new LengthFormatter(LengthUnit.Foot, "1/8", Invariant);
            // This is 12 ft plus 6.625 in, so at eighths the inch part shows as 6 5/8.
            var length = Length.From(12 + 6.625 / 12, LengthUnit.Foot);
            Assert.Equal("12 ift 6 5/8\"", eighths.ToString(length, FeetSymbols));

            var halves = new LengthFormatter(LengthUnit.Foot, "1/2", Invariant);
            // 12.99 ft is 12 ft 11.88 in. To the nearest half inch that is 12 in, which carries
            // into the feet to give 13 ft 0 in.
            Assert.Equal("13 ift 0\"", halves.ToString(Length.From(12.99, LengthUnit.Foot), FeetSymbols));

            // With the unit symbol on the right, the foot symbol follows the whole value and no
            // inch mark is written.
            var onRight = new UnitSymbols { Foot = "ift", InchSymbolPlacement = InchSymbolPlacement.UnitSymbolOnRight };
            Assert.Equal("12 6 5/8 ift", eighths.ToString(length, onRight));

            Assert.True(eighths.TryParse("12 ift 6 5/8\"", FeetSymbols, out var parsed));
            Assert.Equal(length.Metres, parsed.Metres, 9);
            // A leading minus applies to the whole value, so "-2 6" is read as 2 ft 6 in negated,
            // or -2.5 ft. The symbols may also be left out.
            Assert.True(eighths.TryParse("-2 6", FeetSymbols, out parsed));
            Assert.Equal(-2.5, parsed.To(LengthUnit.Foot), 9);
        }

        [Fact]
        public void AnglesAreWrittenAndReadInEachFormat()
        {
            // An empty separator puts the degree sign directly against the number.
            var symbols = new UnitSymbols { SeparatorBetweenNumberAndUnitSymbol = string.Empty, Degree = "°" };
            var angle = Angle.From(123.456789, AngleUnit.eDegrees);

            Assert.Equal("123.45679°", new AngleFormatter(AngleUnit.eDegrees, AngleFormat.eDecimalDegrees, "F5", Invariant).ToString(angle, symbols));
            // Gons divide the circle into 400, so 123.456789 × 400/360 = 137.174210. Mils divide
            // it into 6400, giving 2194.787.
            Assert.Equal("137.174210", new AngleFormatter(AngleUnit.eGons, AngleFormat.ePlainDecimal, "F6", Invariant).ToString(angle, symbols));
            Assert.Equal("2194.787", new AngleFormatter(AngleUnit.eMils, AngleFormat.ePlainDecimal, "F3", Invariant).ToString(angle, symbols));
            // Bearings use degrees, minutes and seconds: 0.456789° is 27.407 min, and 0.407 min is
            // 24.44 s. With "F6" the seconds carry two decimals; with "F5" they carry one.
            Assert.Equal("123°27'24.44\"", new AngleFormatter(AngleUnit.eDegrees, AngleFormat.eBearing, "F6", Invariant).ToString(angle, symbols));
            // A negative angle is written as a bearing between 0 and 360: -123.456789 + 360 =
            // 236.543211°.
            Assert.Equal("236°32'35.6\"", new AngleFormatter(AngleUnit.eDegrees, AngleFormat.eBearing, "F5", Invariant).ToString(Angle.From(-123.456789, AngleUnit.eDegrees), symbols));
            // Latitude and longitude drop the sign and add a hemisphere letter: S for a negative
            // latitude and E for a positive longitude.
            Assert.Equal("41°17'00.0\"S", new AngleFormatter(AngleUnit.eDegrees, AngleFormat.eLatitude, "F5", Invariant).ToString(Angle.From(-41.2833333, AngleUnit.eDegrees), symbols));
            Assert.Equal("174°46'00.0\"E", new AngleFormatter(AngleUnit.eDegrees, AngleFormat.eLongitude, "F5", Invariant).ToString(Angle.From(174.7666667, AngleUnit.eDegrees), symbols));

            // This reader's own format is decimal degrees, yet it accepts the hemisphere form and
            // turns S back into a negative value.
            var reader = new AngleFormatter(AngleUnit.eDegrees, AngleFormat.eDecimalDegrees);
            Assert.True(reader.TryParse("41°17'00.0\"S", symbols, out var parsed));
            Assert.Equal(-41.2833333, parsed.To(AngleUnit.eDegrees), 6);
            Assert.True(reader.TryParse("12.5°", symbols, out parsed));
            Assert.Equal(12.5, parsed.To(AngleUnit.Degrees), 9);
            // A plain number is read in the formatter's unit, so 100 gons is a quarter circle, or
            // 90°.
            Assert.True(new AngleFormatter(AngleUnit.eGons, AngleFormat.ePlainDecimal).TryParse("100", symbols, out parsed));
            Assert.Equal(90, parsed.To(AngleUnit.eDegrees), 9);
        }

        [Fact]
        public void AreasAndForcesConvertBetweenTheirUnits()
        {
            // The first unit is how values are taken in and the second is how they are shown. 1 m²
            // is 10.764 ft², and text in either symbol is read.
            var area = new AreaFormatter(AreaUnit.SquareMeter, AreaUnit.SquareFoot, "F2", Invariant);
            Assert.Equal("10.76 ft²", area.ToString(Area.From(1, AreaUnit.SquareMeter), new UnitSymbols()));
            Assert.True(area.TryParse("2.5 m²", new UnitSymbols(), out var parsedArea));
            Assert.Equal(2.5, parsedArea.To(AreaUnit.SquareMeter), 9);

            var force = new ForceFormatter(ForceUnit.Kilonewton, ForceUnit.PoundForce, "F1", Invariant);
            Assert.Equal("224.8 lbf", force.ToString(Force.From(1, ForceUnit.Kilonewton), new UnitSymbols()));
            // A bare 3 is taken in kilonewtons, the formatter's first unit, which gives 3000 N.
            Assert.True(force.TryParse("3", new UnitSymbols(), out var parsedForce));
            Assert.Equal(3000, parsedForce.Newtons, 9);

            var inches4 = new Length4Formatter(Length4Units.Inch, Length4Units.Inch, "F3", Invariant);
            // These formatters take a raw double in millimetre powers: 25.4⁴ mm⁴ is one in⁴, and
            // 25.4⁶ mm⁶ is one in⁶.
            Assert.Equal("1.000 in⁴", inches4.ToString(System.Math.Pow(25.4, 4), new UnitSymbols()));
            var inches6 = new WarpingFormatter(WarpingUnit.Inch, WarpingUnit.Inch, "F3", Invariant);
            Assert.Equal("1.000 in⁶", inches6.ToString(System.Math.Pow(25.4, 6), new UnitSymbols()));
            Assert.True(inches6.TryParse("2 in⁶", new UnitSymbols(), out var parsedWarping));
            Assert.Equal(2 * System.Math.Pow(25.4, 6), parsedWarping, 3);

            var density = new DensityFormatter(DensityUnit.PoundForcePerCubicFoot, DensityUnit.PoundForcePerCubicFoot, "F1", Invariant);
            // A raw value of 1000 shows as 62.4 lbf/ft³ with one decimal.
            Assert.Equal("62.4 lbf/ft³", density.ToString(1000d, new UnitSymbols()));
        }

        [Fact]
        public void TextThatIsNoQuantityIsRefused()
        {
            var length = new LengthFormatter(LengthUnit.Metre, "F3", Invariant);
            // "abc" has no number and "apples" is no known unit symbol, so both fail.
            Assert.False(length.TryParse("abc", FeetSymbols, out _));
            Assert.False(length.TryParse("12 apples", FeetSymbols, out _));
            Assert.False(new AngleFormatter(AngleUnit.eDegrees, AngleFormat.eDecimalDegrees).TryParse("north", new UnitSymbols(), out _));
            Assert.False(new AreaFormatter().TryParse("x", new UnitSymbols(), out _));
            // "1e999" is beyond the range of a double, and the ratio formatter refuses it rather
            // than returning a value.
            Assert.False(new RatioFormatter().TryParse("1e999", new UnitSymbols(), out _));
        }

        [Fact]
        public void SpecialValuesAreWrittenAsTheirSymbols()
        {
            // Each special value has its own symbol, which replaces both the number and the unit.
            var symbols = new UnitSymbols { NaN = "?", Zero = "0", Infinity = "inf", NegativeInfinity = "-inf" };
            var length = new LengthFormatter(LengthUnit.Metre, "F3", Invariant);
            Assert.Equal("?", length.ToString(new Length(double.NaN), symbols));
            Assert.Equal("0", length.ToString(Length.Zero, symbols));
            Assert.Equal("inf", length.ToString(new Length(double.PositiveInfinity), symbols));
            Assert.Equal("-inf", new AreaFormatter().ToString(new Area(double.NegativeInfinity), symbols));
            // The NaN symbol is also accepted on input and yields a NaN length.
            Assert.True(length.TryParse("?", symbols, out var parsed));
            Assert.True(Length.IsNaN(parsed));
        }

        [Fact]
        public void FormatterSettingsRoundTripAndOmitTheDefaults()
        {
            var settings = new Dictionary<string, string>();
            // Formatters are written under their names into one flat dictionary.
            AreaFormatter.WriteSettings(new Dictionary<string, AreaFormatter>
            {
                { "Plot", new AreaFormatter(AreaUnit.SquareMeter, AreaUnit.SquareYard, "F1", CultureInfo.GetCultureInfo("de-DE")) },
                { "Plain", new AreaFormatter() }
            }, settings);

            // A formatter built with the defaults leaves no key behind, so only Plot is stored.
            Assert.DoesNotContain(settings.Keys, key => key.StartsWith("AreaFormatter.Plain"));
            var restored = AreaFormatter.ReadSettings(settings)["Plot"];
            Assert.Equal(AreaUnit.SquareMeter, restored.Unit);
            Assert.Equal(AreaUnit.SquareYard, restored.FormatUnit);
            Assert.Equal("F1", restored.FormatString);
            // The de-DE culture is restored too: 1 m² is 1.196 yd², written with a decimal comma
            // as 1,2.
            Assert.Equal("1,2 yd²", restored.ToString(Area.From(1, AreaUnit.SquareMeter), new UnitSymbols()));
        }
    }
}
