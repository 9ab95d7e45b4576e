/*
 * Holds the coordinate system picker's range limits, its own zone, datum and geoid entries, and
 * validation wrappers that pass the view model's unit symbols to CoordinateSystemHelper. It also
 * holds the map-move check, the filtered re-search, and the three Save methods that copy the
 * screen's fields into ZoneInfo's horizontal adjustment, vertical adjustment and local site
 * parameters. A Save method returns false before touching ZoneInfo when a needed field is missing
 * or invalid. A "no adjustment" or grid choice sets the member to null and returns true. Lengths
 * are stored in metres and angles in radians.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Brimeto.Coordinates.Model;
using Fusion;
using Fusion.Formatting;
using MapControl;
using Seltevel.Jobs;
using Seltevel.Jobs.JobXMLSchema;

namespace Seltevel.CoordinateSystemUI
{
    /// <summary>
    /// The members the other pieces of the picker use and none of them holds: limits, validation, the picker's own
    /// library entries, the map filter, the saving of the adjustments and the local site.
    /// </summary>
    public partial class CoordinateSystemViewModel : WindowViewModel
    {
        private static readonly Length NullLength = JobBaseViewModel.NullLength;
        private static readonly Angle NullAngle = JobBaseViewModel.NullAngle;

        /// <summary>
        /// Fixed range limits are given with lengths in metres and angles in degrees.
        /// </summary>
        private static readonly Length MaxCoordinate = Length.From(1e8, LengthUnit.Metre);
        private static readonly Length Ten000 = Length.From(10000, LengthUnit.Metre);
        private static readonly Length One000 = Length.From(1000, LengthUnit.Metre);
        private static readonly Length OneMil = Length.From(1000000, LengthUnit.Metre);
        /// <summary>
        /// The ellipsoid's semi-major axis is bounded to 6,300 km through 6,400 km.
        /// </summary>
        private static readonly Length MinEllipseA = Length.From(6300000, LengthUnit.Metre);
        private static readonly Length MaxEllipseA = Length.From(6400000, LengthUnit.Metre);
        private static readonly Angle MaxLat = Angle.From(90, AngleUnit.eDegrees);
        private static readonly Angle MaxLon = Angle.From(180, AngleUnit.eDegrees);
        private static readonly Angle MaxBearing = Angle.From(360, AngleUnit.eDegrees);

        private const int suggestedDatumsLimit = 5;
        private const int suggestedGeoidsLimit = 5;

        /// <summary>
        /// These entries carry negative ids from the Known*SystemId enums, so they cannot clash
        /// with library entries, whose ids are positive.
        /// </summary>
        private static readonly ZoneInfo[] defaultZones =
        {
            new ZoneInfo { ZoneSystemId = (int)KnownZoneSystemId.GlobalSurfaceCoordinates, ZoneName = "Global surface coordinates", ZoneType = Brimeto.Coordinates.Model.ZoneType.Global },
            new ZoneInfo { ZoneSystemId = (int)KnownZoneSystemId.GlobalGeocentricCoordinates, ZoneName = "Global geocentric coordinates", ZoneType = Brimeto.Coordinates.Model.ZoneType.Zone },
        };

        /// <summary>
        /// "Local site" carries the Molodensky datum type, like the datums that MolodenskyDatumInfo
        /// describes.
        /// </summary>
        private static readonly DatumX[] defaultDatums =
        {
            new DatumX { DatumSystemId = (int)KnownDatumSystemId.NoDatum, DatumName = "No datum", DatumType = Brimeto.Coordinates.Model.DatumType.NoDatum },
            new DatumX { DatumSystemId = (int)KnownDatumSystemId.LocalSite, DatumName = "Local site", DatumType = Brimeto.Coordinates.Model.DatumType.Molodensky },
        };

        private static readonly GeoidX[] defaultGeoids =
        {
            new GeoidX { GeoidSystemId = (int)KnownGeoidSystemId.NoAdjustment, GeoidName = "No geoid" },
            new GeoidX { GeoidSystemId = (int)KnownGeoidSystemId.Custom2, GeoidName = "Custom geoid" },
        };

        /// <summary>
        /// GreatCircleDistance is an instance member of the helper, so it is reached through this
        /// field; the helper's static members are called on the class.
        /// </summary>
        private readonly CoordinateSystemHelper library = new CoordinateSystemHelper();
        /// <summary>
        /// ReapplyFilters sets these to the middle of the map's box, or to null when the map filter
        /// is off or the map is not zoomed.
        /// </summary>
        private double? searchLat;
        private double? searchLon;
        /// <summary>
        /// The suggestion lists start empty rather than null.
        /// </summary>
        private IList<DatumX> suggestedDatums = new List<DatumX>();
        private IList<GeoidX> suggestedGeoids = new List<GeoidX>();
        private DatumX suggestedDatum;
        private GeoidX suggestedGeoid;

        /// <summary>
        /// The as-cast gives null for any other kind of datum info instead of throwing.
        /// </summary>
        public MolodenskyDatumInfo MolodenskyDatumInfo => datumInfo as MolodenskyDatumInfo;

        public IList<DatumX> SuggestedDatums
        {
            get { return suggestedDatums; }
            set { SetValue(ref suggestedDatums, value); }
        }

        public IList<GeoidX> SuggestedGeoids
        {
            get { return suggestedGeoids; }
            set { SetValue(ref suggestedGeoids, value); }
        }

        public DatumX SuggestedDatum
        {
            get { return suggestedDatum; }
            set { SetValue(ref suggestedDatum, value); }
        }

        public GeoidX SuggestedGeoid
        {
            get { return suggestedGeoid; }
            set { SetValue(ref suggestedGeoid, value); }
        }

        /// <summary>
        /// Each wrapper throws ArgumentException with the allowed range when a value lies outside
        /// it. A null double, blank or "?" text, and NaN lengths or angles all count as no value
        /// and pass.
        /// </summary>
        private void Validate(double? value, double min, double max) => CoordinateSystemHelper.Validate(value, min, max);

        private void Validate(string value, double min, double max, string unit) => CoordinateSystemHelper.Validate(value, min, max, unit);

        private void Validate(Length value, Length min, Length max, IQuantityFormatter formatter) => CoordinateSystemHelper.Validate(value, min, max, formatter, DistanceSymbols);

        private void Validate(Angle value, Angle min, Angle max, IQuantityFormatter formatter) => CoordinateSystemHelper.Validate(value, min, max, formatter, AngleSymbols);

        /// <summary>
        /// Initialising the picker only reloads the coordinate system.
        /// </summary>
        private Task DoInit() => ReloadCoordinateSystem();

        /// <summary>
        /// Gets the id the coordinates service gives the system as it is now defined.
        /// </summary>
        private Task<string> GetCurrentCoordinateSystemId() => CreateXmlCoordinateSystem();

        /// <summary>
        /// Keeps a file the system names, by its kind; no file drops it.
        /// </summary>
        private void CaptureCoordinateSystemFile(CoordinateSystemFileTypes fileType, string filePath)
        {
            // A null or empty path removes the entry for that kind, so this method never stores an
            // empty path.
            if (string.IsNullOrEmpty(filePath))
            {
                files.Remove(fileType);
            }
            else
            {
                files[fileType] = filePath;
            }
        }

        private static string GetDistanceFormatString(distUnitsType unit, string precision)
        {
            // Fractions are used only for non-metric units with precision 8, 16 or 32. For
            // example, feet with "16" gives "1/16", metres with "16" gives "F16", and an empty
            // precision gives "F3".
            var fraction = unit != distUnitsType.Metres && (precision == "8" || precision == "16" || precision == "32");
            return fraction ? "1/" + precision : "F" + (string.IsNullOrEmpty(precision) ? "3" : precision);
        }

        private bool MapLocationHasChanged(double zoomLevel, Location topLeft, Location bottomRight)
        {
            // Values are compared with the relative 1e-9 tolerance of Double.IsEqual, so rounding
            // noise in map coordinates does not count as a move.
            var changed = !zoomLevel.IsEqual(lastZoomLevel)
                || !topLeft.Latitude.IsEqual(lastTopLeft.Latitude) || !topLeft.Longitude.IsEqual(lastTopLeft.Longitude)
                || !bottomRight.Latitude.IsEqual(lastBottomRight.Latitude) || !bottomRight.Longitude.IsEqual(lastBottomRight.Longitude);
            // The new view is stored even when nothing changed, so each call compares against the
            // call before it.
            lastZoomLevel = zoomLevel;
            lastTopLeft = topLeft;
            lastBottomRight = bottomRight;
            return changed;
        }

        /// <summary>
        /// Searches the library again with the search text, and around the middle of the map when the map filter is on.
        /// </summary>
        private async void ReapplyFilters(object sender, EventArgs e)
        {
            // The refresh timer is stopped so it does not fire again while this search runs.
            latentRefreshTimer.Stop();
            var box = UseMapFilter && MapIsZoomed ? MapSituation.BBox : null;
            // The box is read as west, south, east, north. For example, {10, 40, 20, 50} gives
            // searchLat 45 and searchLon 15.
            searchLat = box == null ? (double?)null : (box[1] + box[3]) / 2;
            searchLon = box == null ? (double?)null : (box[0] + box[2]) / 2;
            // A fresh Progress is shown for this search and is disposed and cleared in finally,
            // whether the search succeeds or fails.
            SearchProgress = new Progress();
            try
            {
                // Old results are cleared first so they do not mix with the new ones.
                StandardSystems.Clear();
                await Search(!string.IsNullOrEmpty(SearchText));
            }
            catch (Exception ex)
            {
                log.Error("Coordinate system search failed", ex);
            }
            finally
            {
                SearchProgress?.Dispose();
                SearchProgress = null;
            }
        }

        private bool SaveHorizontalAdjustment()
        {
            if (SelectedHorizontalAdjustmentType.Key == horizAdjType.NoAdjustment)
            {
                ZoneInfo.HorizontalAdjustment = null;
                return true;
            }

            // Both origin values, both translation values and the rotation must be set, and the
            // scale must be above zero.
            if (Length.IsNaN(ZoneHorizontalAdjustmentOriginNorth) || Length.IsNaN(ZoneHorizontalAdjustmentOriginEast) ||
                Length.IsNaN(ZoneHorizontalAdjustmentTranslationNorth) || Length.IsNaN(ZoneHorizontalAdjustmentTranslationEast) ||
                Angle.IsNaN(ZoneHorizontalAdjustmentRotation) || ZoneHorizontalAdjustmentScale <= 0)
            {
                return false;
            }

            // Lengths are converted to metres and the rotation to radians. The scale is stored as
            // entered.
            ZoneInfo.HorizontalAdjustment = new ZoneHorizontalAdjustment
            {
                OriginNorth = ZoneHorizontalAdjustmentOriginNorth.To(LengthUnit.Metre),
                OriginEast = ZoneHorizontalAdjustmentOriginEast.To(LengthUnit.Metre),
                TranslationNorth = ZoneHorizontalAdjustmentTranslationNorth.To(LengthUnit.Metre),
                TranslationEast = ZoneHorizontalAdjustmentTranslationEast.To(LengthUnit.Metre),
                Rotation = ZoneHorizontalAdjustmentRotation.To(AngleUnit.eRadians),
                Scale = ZoneHorizontalAdjustmentScale,
            };
            return true;
        }

        private bool SaveVerticalAdjustment()
        {
            // Only a constant-adjustment choice keeps a vertical adjustment; any other choice
            // clears it.
            if (!IsConstantAdjustmentVerticalAdjustment)
            {
                ZoneInfo.VerticalAdjustment = null;
                return true;
            }

            if (Length.IsNaN(ZoneVerticalAdjustmentConstantAdjustment))
            {
                return false;
            }

            var adjustment = new ZoneVerticalAdjustment { ConstantAdjustment = ZoneVerticalAdjustmentConstantAdjustment.To(LengthUnit.Metre) };
            // An inclined plane adds an origin and two slopes to the constant part.
            if (IsInclinedPlaneVerticalAdjustment)
            {
                if (Length.IsNaN(ZoneVerticalAdjustmentOriginNorth) || Length.IsNaN(ZoneVerticalAdjustmentOriginEast) ||
                    !TryParsePpm(ZoneVerticalAdjustmentSlopeNorthPpm, out var slopeNorth) || !TryParsePpm(ZoneVerticalAdjustmentSlopeEastPpm, out var slopeEast))
                {
                    return false;
                }

                adjustment.OriginNorth = ZoneVerticalAdjustmentOriginNorth.To(LengthUnit.Metre);
                adjustment.OriginEast = ZoneVerticalAdjustmentOriginEast.To(LengthUnit.Metre);
                // Parts per million become a plain ratio, for example 25 ppm becomes 0.000025. A
                // blank or "?" slope gives 0.
                adjustment.SlopeNorth = slopeNorth / 1000000;
                adjustment.SlopeEast = slopeEast / 1000000;
            }

            ZoneInfo.VerticalAdjustment = adjustment;
            return true;
        }

        private bool SaveLocalSite()
        {
            if (SelectedLocalSiteType.Key == localSiteType.Grid)
            {
                ZoneInfo.LocalSiteParameters = null;
                return true;
            }

            // A keyed-in ground scale factor must be above zero; a calculated one is not checked
            // here.
            if (SelectedLocalSiteType.Key == localSiteType.KeyedInGroundScaleFactor && ZoneLocalSiteParametersGroundScalefactor <= 0)
            {
                return false;
            }

            // An empty latitude, longitude or height is stored as null, while an empty northing or
            // easting offset is stored as 0.
            ZoneInfo.LocalSiteParameters = new ZoneLocalSiteParameters
            {
                LocationLatitude = Angle.IsNaN(ZoneLocalSiteParametersLocationLatitude) ? (double?)null : ZoneLocalSiteParametersLocationLatitude.To(AngleUnit.eRadians),
                LocationLongitude = Angle.IsNaN(ZoneLocalSiteParametersLocationLongitude) ? (double?)null : ZoneLocalSiteParametersLocationLongitude.To(AngleUnit.eRadians),
                LocationHeight = Length.IsNaN(ZoneLocalSiteParametersLocationHeight) ? (double?)null : ZoneLocalSiteParametersLocationHeight.To(LengthUnit.Metre),
                NorthingOffset = Length.IsNaN(ZoneLocalSiteParametersNorthingOffset) ? 0 : ZoneLocalSiteParametersNorthingOffset.To(LengthUnit.Metre),
                EastingOffset = Length.IsNaN(ZoneLocalSiteParametersEastingOffset) ? 0 : ZoneLocalSiteParametersEastingOffset.To(LengthUnit.Metre),
                GroundScalefactor = ZoneLocalSiteParametersGroundScalefactor,
                IsGroundScaleFactorComputed = SelectedLocalSiteType.Key == localSiteType.CalculatedGroundScaleFactor,
            };
            return true;
        }

        /// <summary>
        /// The text "ppm" and surrounding spaces are stripped, then the number is parsed in the
        /// current culture. For example, "12.5 ppm" gives 12.5. Null, empty or "?" input succeeds
        /// with 0, and unparsable text returns false.
        /// </summary>
        private static bool TryParsePpm(string text, out double ppm)
        {
            ppm = 0;
            var number = text?.Replace("ppm", string.Empty).Trim();
            return string.IsNullOrEmpty(number) || number == "?" || double.TryParse(number, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.CurrentCulture, out ppm);
        }
    }
}
