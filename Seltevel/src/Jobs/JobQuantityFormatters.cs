/*
 * Turns raw JobXML values, parsed as metres or decimal degrees in the invariant culture, into
 * display strings in the job's chosen units and precision using the current culture. The caller
 * sets the unit and precision properties. Each formatter property builds a new formatter from them
 * every time it is read, and private helpers map the precision enums to format strings. Each
 * GetFormatted method parses with a fixed metre or degree formatter, then renders with the
 * matching display formatter; null, empty or unparseable input comes back unchanged.
 * GetPrecisionFromJxlDisplayDPs converts a JobXML decimal-places string to a DecimalPrecision.
 */
using System;
using System.Globalization;
using Fusion.Formatting;
using Fusion;
using Seltevel.Utils;
using System.Security.Policy;
using Seltevel.Jobs;

namespace Seltevel.Jobs
{
	public class JobQuantityFormatters
	{
		public JobXMLSchema.distUnitsType DistanceUnit { get; set; }
		public JobXMLSchema.distUnitsType HeightUnit { get; set; }
		public JobXMLSchema.angleUnitsType AngleUnits { get; set; }
		public JobXMLSchema.angleUnitsType LatLonUnit { get; set; }
		/// <summary>
		/// Read only by CoordinateFormatString, where fractional values fall back to three
		/// decimals.
		/// </summary>
		public DecimalPrecision GridCoordinatePrecision { get; set; }
		/// <summary>
		/// Drives both DistanceFormatString and HeightFormatString.
		/// </summary>
		public DecimalPrecision DistancePrecision { get; set; }
		/// <summary>
		/// Affects AzimuthFormatter only; RotationFormatter uses six decimals for every unit.
		/// </summary>
		public JobXMLSchema.angleDPs AnglePrecision { get; set; }

		/// <summary>
		/// The unit comes from DistanceUnit: US survey feet, international feet, otherwise metres.
		/// For example, USSurveyFeet with GridCoordinatePrecision Two renders a parsed 1000 m as
		/// about 3280.83 survey feet.
		/// </summary>
		public IQuantityFormatter CoordinateFormatter
		{
			get
			{
				switch (DistanceUnit)
				{
					case JobXMLSchema.distUnitsType.USSurveyFeet:
						return new LengthFormatter(LengthUnit.USSurveyFoot, CoordinateFormatString, CultureInfo.CurrentCulture);
					case JobXMLSchema.distUnitsType.InternationalFeet:
						return new LengthFormatter(LengthUnit.Foot, CoordinateFormatString, CultureInfo.CurrentCulture);
					default:
						return new LengthFormatter(LengthUnit.Metre, CoordinateFormatString, CultureInfo.CurrentCulture);
				}
			}
		}

		/// <summary>
		/// The unit follows DistanceUnit, as for coordinates; HeightUnit only decides whether
		/// HeightFormatString may return a fraction.
		/// </summary>
		public IQuantityFormatter HeightFormatter
		{
			get
			{
				switch (DistanceUnit)
				{
					case JobXMLSchema.distUnitsType.USSurveyFeet:
						return new LengthFormatter(LengthUnit.USSurveyFoot, HeightFormatString, CultureInfo.CurrentCulture);
					case JobXMLSchema.distUnitsType.InternationalFeet:
						return new LengthFormatter(LengthUnit.Foot, HeightFormatString, CultureInfo.CurrentCulture);
					default:
						return new LengthFormatter(LengthUnit.Metre, HeightFormatString, CultureInfo.CurrentCulture);
				}
			}
		}

		public IQuantityFormatter DistanceFormatter
		{
			get
			{
				switch (DistanceUnit)
				{
					case JobXMLSchema.distUnitsType.USSurveyFeet:
						return new LengthFormatter(LengthUnit.USSurveyFoot, DistanceFormatString, CultureInfo.CurrentCulture);
					case JobXMLSchema.distUnitsType.InternationalFeet:
						return new LengthFormatter(LengthUnit.Foot, DistanceFormatString, CultureInfo.CurrentCulture);
					default:
						return new LengthFormatter(LengthUnit.Metre, DistanceFormatString, CultureInfo.CurrentCulture);
				}
			}
		}

		/// <summary>
		/// Gons and mils print as plain decimals; DMS and quadrant bearings both use the bearing
		/// format in degrees; any other unit prints decimal degrees.
		/// </summary>
		public IQuantityFormatter RotationFormatter
		{
			get
			{
				switch (AngleUnits)
				{
					case JobXMLSchema.angleUnitsType.Gons:
						return new AngleFormatter(AngleUnit.eGons, AngleFormat.ePlainDecimal, "F6", CultureInfo.CurrentCulture);
					case JobXMLSchema.angleUnitsType.Mils:
						return new AngleFormatter(AngleUnit.eMils, AngleFormat.ePlainDecimal, "F6", CultureInfo.CurrentCulture);
					case JobXMLSchema.angleUnitsType.DMSDegrees:
					case JobXMLSchema.angleUnitsType.QuadrantBearings:
						return new AngleFormatter(AngleUnit.eDegrees, AngleFormat.eBearing, "F6", CultureInfo.CurrentCulture);
					default:
						return new AngleFormatter(AngleUnit.eDegrees, AngleFormat.eDecimalDegrees, "F6", CultureInfo.CurrentCulture);
				}
			}
		}

		public IQuantityFormatter LatitudeFormatter
		{
			get
			{
				// Only DMSDegrees switches to the latitude format; every other LatLonUnit shows
				// decimal degrees with five decimals.
				switch (LatLonUnit)
				{
					case JobXMLSchema.angleUnitsType.DMSDegrees:
						return new AngleFormatter(AngleUnit.eDegrees, AngleFormat.eLatitude, "F5", CultureInfo.CurrentCulture);
					default:
						return new AngleFormatter(AngleUnit.eDegrees, AngleFormat.eDecimalDegrees, "F5", CultureInfo.CurrentCulture);
				}
			}
		}

		public IQuantityFormatter LongitudeFormatter
		{
			get
			{
				switch (LatLonUnit)
				{
					case JobXMLSchema.angleUnitsType.DMSDegrees:
						return new AngleFormatter(AngleUnit.eDegrees, AngleFormat.eLongitude, "F5", CultureInfo.CurrentCulture);
					default:
						return new AngleFormatter(AngleUnit.eDegrees, AngleFormat.eDecimalDegrees, "F5", CultureInfo.CurrentCulture);
				}
			}
		}

		/// <summary>
		/// Same unit mapping as RotationFormatter, but the decimals come from DegreesFormatString.
		/// </summary>
		public IQuantityFormatter AzimuthFormatter
		{
			get
			{
				switch (AngleUnits)
				{
					case JobXMLSchema.angleUnitsType.Gons:
						return new AngleFormatter(AngleUnit.eGons, AngleFormat.ePlainDecimal, DegreesFormatString, CultureInfo.CurrentCulture);
					case JobXMLSchema.angleUnitsType.Mils:
						return new AngleFormatter(AngleUnit.eMils, AngleFormat.ePlainDecimal, DegreesFormatString, CultureInfo.CurrentCulture);
					case JobXMLSchema.angleUnitsType.DMSDegrees:
					case JobXMLSchema.angleUnitsType.QuadrantBearings:
						return new AngleFormatter(AngleUnit.eDegrees, AngleFormat.eBearing, DegreesFormatString, CultureInfo.CurrentCulture);
					default:
						return new AngleFormatter(AngleUnit.eDegrees, AngleFormat.eDecimalDegrees, DegreesFormatString, CultureInfo.CurrentCulture);
				}
			}
		}

		/// <summary>
		/// Parses as metres in the invariant culture, so a dot decimal reads the same in every
		/// locale, then re-renders in the display unit. For example, "12.3456" with metres and
		/// DistancePrecision Two renders with two decimals as 12.35. Unparseable text is returned
		/// as it is.
		/// </summary>
		public string GetFormattedHeight(string xsdValue)
		{
			if (string.IsNullOrEmpty(xsdValue))
			{
				return xsdValue;
			}
			var formatter = new LengthFormatter(LengthUnit.Metre, HeightFormatString, CultureInfo.InvariantCulture);
			if (formatter.TryParse(xsdValue, HeightSymbols, out var result))
			{
				return HeightFormatter.ToString(result, HeightSymbols);
			}
			return xsdValue;
		}

		public string GetFormattedLongitude(string xsdValue)
		{
			if (string.IsNullOrEmpty(xsdValue))
			{
				return xsdValue;
			}
			// JobXML angles are read as decimal degrees; only the output formatter depends on
			// LatLonUnit.
			var formatter = new AngleFormatter(AngleUnit.eDegrees, AngleFormat.eDecimalDegrees);
			if (formatter.TryParse(xsdValue, AngleSymbols, out var result))
			{
				return LongitudeFormatter.ToString(result, AngleSymbols);
			}
			return xsdValue;
		}

		public string GetFormattedLatitude(string xsdValue)
		{
			if (string.IsNullOrEmpty(xsdValue))
			{
				return xsdValue;
			}
			var formatter = new AngleFormatter(AngleUnit.eDegrees, AngleFormat.eDecimalDegrees);
			if (formatter.TryParse(xsdValue, AngleSymbols, out var result))
			{
				return LatitudeFormatter.ToString(result, AngleSymbols);
			}
			return xsdValue;
		}

		public string GetFormattedRotation(string xsdValue)
		{
			if (string.IsNullOrEmpty(xsdValue))
			{
				return xsdValue;
			}
			// Parsed as decimal degrees, then rendered by RotationFormatter at six decimals.
			var formatter = new AngleFormatter(AngleUnit.eDegrees, AngleFormat.eDecimalDegrees);
			if (formatter.TryParse(xsdValue, AngleSymbols, out var result))
			{
				return RotationFormatter.ToString(result, AngleSymbols);
			}
			return xsdValue;
		}

		public string GetFormattedAzimuth(string xsdValue)
		{
			if (string.IsNullOrEmpty(xsdValue))
			{
				return xsdValue;
			}
			var formatter = new AngleFormatter(AngleUnit.eDegrees, AngleFormat.eDecimalDegrees);
			if (formatter.TryParse(xsdValue, AngleSymbols, out var result))
			{
				return AzimuthFormatter.ToString(result, AngleSymbols);
			}
			return xsdValue;
		}

		public string GetFormattedDistance(string xsdValue)
		{
			if (string.IsNullOrEmpty(xsdValue))
			{
				return xsdValue;
			}
			var formatter = new LengthFormatter(LengthUnit.Metre, DistanceFormatString, CultureInfo.InvariantCulture);
			// Unlike heights, distances are parsed without unit symbols.
			if (formatter.TryParse(xsdValue, out var result))
			{
				return DistanceFormatter.ToString(result, DistanceSymbols);
			}
			return xsdValue;
		}

		public string GetFormattedCoordinate(string xsdValue)
		{
			if (string.IsNullOrEmpty(xsdValue))
			{
				return xsdValue;
			}
			// Parses with the distance format string but renders with CoordinateFormatter, so
			// GridCoordinatePrecision sets the decimals shown.
			var formatter = new LengthFormatter(LengthUnit.Metre, DistanceFormatString, CultureInfo.InvariantCulture);
			if (formatter.TryParse(xsdValue, out var result))
			{
				return CoordinateFormatter.ToString(result, DistanceSymbols);
			}
			return xsdValue;

		}

		/// <summary>
		/// A new symbol set on each read: international feet print as "ift", survey feet as "sft",
		/// NaN as "?".
		/// </summary>
		public UnitSymbols DistanceSymbols
		{
			get
			{
				return new UnitSymbols
				{
					InchSymbolPlacement = InchSymbolPlacement.Inline,
					SeparatorBetweenFeetAndInches = " ",
					Foot = "ift",
					USSurveyFoot = "sft",
					NaN = "?",
					Zero = "0"
				};
			}
		}

		/// <summary>
		/// The same symbols as DistanceSymbols, used when heights are parsed and printed.
		/// </summary>
		public UnitSymbols HeightSymbols
		{
			get
			{
				return new UnitSymbols
				{
					InchSymbolPlacement = InchSymbolPlacement.Inline,
					SeparatorBetweenFeetAndInches = " ",
					Foot = "ift",
					USSurveyFoot = "sft",
					NaN = "?",
					Zero = "0"
				};
			}
		}

		/// <summary>
		/// No gap is placed between the number and the degree sign.
		/// </summary>
		public UnitSymbols AngleSymbols
		{
			get
			{
				return new UnitSymbols
				{
					SeparatorBetweenNumberAndUnitSymbol = string.Empty,
					Degree = "°",
					NaN = "?",
					Zero = "0",
				};
			}
		}

		#region Helpers

		/// <summary>
		/// "1" to "4" map to decimal places, and "8", "16" and "32" map to fractions of a unit. Any
		/// other text, null included, keeps Three. Half and Quarter are never returned.
		/// </summary>
		public static DecimalPrecision GetPrecisionFromJxlDisplayDPs(string displayDPs)
		{
			var result = DecimalPrecision.Three;
			if (displayDPs == "1")
			{
				result = DecimalPrecision.One;
			}
			if (displayDPs == "2")
			{
				result = DecimalPrecision.Two;
			}
			if (displayDPs == "3")
			{
				result = DecimalPrecision.Three;
			}
			if (displayDPs == "4")
			{
				result = DecimalPrecision.Four;
			}
			if (displayDPs == "8")
			{
				result = DecimalPrecision.Eighth;
			}
			if (displayDPs == "16")
			{
				result = DecimalPrecision.Sixteenth;
			}
			if (displayDPs == "32")
			{
				result = DecimalPrecision.ThirtySecond;
			}
			return result;
		}

		/// <summary>
		/// Metres only get decimal formats, so Sixteenth falls back to F3 in metres but gives
		/// "1/16" in feet.
		/// </summary>
		private string DistanceFormatString
		{
			get
			{
				switch (DistanceUnit)
				{
					case JobXMLSchema.distUnitsType.Metres:
						switch (DistancePrecision)
						{
							case DecimalPrecision.One:
								return "F1";
							case DecimalPrecision.Two:
								return "F2";
							case DecimalPrecision.Four:
								return "F4";
							default:
								return "F3";
						}
					default:
						switch (DistancePrecision)
						{
							case DecimalPrecision.One:
								return "F1";
							case DecimalPrecision.Two:
								return "F2";
							case DecimalPrecision.Four:
								return "F4";
							case DecimalPrecision.Half:
								return "1/2";
							case DecimalPrecision.Quarter:
								return "1/4";
							case DecimalPrecision.Eighth:
								return "1/8";
							case DecimalPrecision.Sixteenth:
								return "1/16";
							case DecimalPrecision.ThirtySecond:
								return "1/32";
							default:
								return "F3";
						}

				}
			}
		}

		/// <summary>
		/// Ignores the unit; only One, Two and Four change the default of three decimals.
		/// </summary>
		private string CoordinateFormatString
		{
			get
			{
				switch (GridCoordinatePrecision)
				{
					case DecimalPrecision.One:
						return "F1";
					case DecimalPrecision.Two:
						return "F2";
					case DecimalPrecision.Four:
						return "F4";
					default:
						return "F3";
				}
			}
		}

		/// <summary>
		/// HeightUnit picks between the metre and non-metre rules, but the precision comes from
		/// DistancePrecision.
		/// </summary>
		private string HeightFormatString
		{
			get
			{
				switch (HeightUnit)
				{
					case JobXMLSchema.distUnitsType.Metres:
						switch (DistancePrecision)
						{
							case DecimalPrecision.One:
								return "F1";
							case DecimalPrecision.Two:
								return "F2";
							case DecimalPrecision.Four:
								return "F4";
							default:
								return "F3";
						}
					default:
						switch (DistancePrecision)
						{
							case DecimalPrecision.One:
								return "F1";
							case DecimalPrecision.Two:
								return "F2";
							case DecimalPrecision.Four:
								return "F4";
							case DecimalPrecision.Half:
								return "1/2";
							case DecimalPrecision.Quarter:
								return "1/4";
							case DecimalPrecision.Eighth:
								return "1/8";
							case DecimalPrecision.Sixteenth:
								return "1/16";
							case DecimalPrecision.ThirtySecond:
								return "1/32";
							default:
								return "F3";
						}

				}
			}
		}

		/// <summary>
		/// Item2 has no case of its own, so it falls to the default like any other value and gives
		/// F5.
		/// </summary>
		private string DegreesFormatString
		{
			get
			{
				switch (AnglePrecision)
				{
					
					case JobXMLSchema.angleDPs.Item0:
						return "F0";
					case JobXMLSchema.angleDPs.Item1:
						return "F1";
					case JobXMLSchema.angleDPs.Item3:
						return "F3";
					case JobXMLSchema.angleDPs.Item4:
						return "F4";
					default:
						return "F5";
				}
			}
		}
		#endregion
	}
}
