/*
 * Backs a window for editing a coordinate system: it holds the zone, datum and geoid being edited,
 * the lists they are picked from, and the values for the horizontal, vertical and local site
 * adjustments. Many public properties wrap a field of the current ZoneInfo or DatumInfo, turning
 * stored doubles (metres, radians or degrees, with null or MISSING_VALUE meaning absent) into
 * Length and Angle values for bindings and back, calling Validate before each write. Picking a
 * standard system or assigning ZoneInfo flows into the other properties and raises change
 * notifications so bound fields re-read. The zone type decides which field groups are shown or
 * editable, and a dispatcher timer and background tasks handle delayed filter refreshes and ground
 * scale factor recomputation.
 */
using Autofac;
using Seltevel.ConnectAPI;
using Seltevel.Jobs.JobXMLSchema;
using Seltevel.OtherAPIs;
using Seltevel.Utils;
using Fusion;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Brimeto.Coordinates.Model;
using Enum = System.Enum;
using ZoneKind = Brimeto.Coordinates.Model.ZoneType;

namespace Seltevel.CoordinateSystemUI
{
    public partial class CoordinateSystemViewModel : WindowViewModel
    {
        private readonly Common.ILogger log;
        private readonly Common.IApplicationState applicationState;
        
        private readonly ICoordinatesApiClient coordinatesAPIClient;
        private readonly IAttributesClient attributesClient;

        private readonly IJsonSerializerUtility jsonSerializer;

        /// <summary>
        /// Raw lists as loaded; the Zones, Datums and Geoids getters merge them with the default
        /// entries on each read.
        /// </summary>
        private IEnumerable<ZoneInfo> zones;
        private IEnumerable<DatumX> datums;
        private IEnumerable<GeoidX> geoids;
        /// <summary>
        /// The zone being edited; assigning it through the ZoneInfo property re-initialises the
        /// adjustment fields below and refreshes every zone-related binding.
        /// </summary>
        private ZoneInfo zoneInfo;
        private DatumInfo datumInfo;
        private GeoidX geoidInfo;

        private MapControl.Location mapCenter;
        /// <summary>
        /// One-shot delay timer: each Start runs ReapplyFilters once, two seconds later, and then
        /// stops itself.
        /// </summary>
        private DispatcherTimer latentRefreshTimer;

        private bool searchInProgress;

        private bool isInitializing;
        private bool isBusy;

        private Progress searchProgress;
        private Progress groundScaleFactorComputeProgress;

        private uint validationErrorCount;

        public ObservableCollection<StandardSystemItem> StandardSystems { get; } = new ObservableCollection<StandardSystemItem>();
        
        private StandardSystemItem standardSystemSelection;

        // Blank and Custom systems are special items for the Standard Systems drop down. The values do not represent
        // any coordinate system in the CoordinateSystemHelper.
        const int BlankSystemID = unchecked((int)0xFFFFFFFe);
        /// <summary>
        /// Both IDs fall outside the range used by the systems loaded into StandardSystems, so the
        /// two special items can be told apart from real entries by ID alone.
        /// </summary>
        const int CustomSystemID = unchecked((int)0xFFFFFFFd);

        private double zoneHorizontalAdjustmentScale = 1;
        /// <summary>
        /// NullLength and NullAngle mark a value that is not set; the setters in this class store
        /// null when they receive a NaN value, and the getters hand back NullLength or NullAngle
        /// when the stored value is null.
        /// </summary>
        private Length zoneHorizontalAdjustmentOriginEast = NullLength;
        private Length zoneHorizontalAdjustmentOriginNorth = NullLength;
        private Length zoneHorizontalAdjustmentTranslationEast = NullLength;
        private Length zoneHorizontalAdjustmentTranslationNorth = NullLength;
        private Angle zoneHorizontalAdjustmentRotation = NullAngle;

        private horizAdjType selectedHorizontalAdjustmentType;
        private Length zoneVerticalAdjustmentOriginEast = NullLength;
        private Length zoneVerticalAdjustmentOriginNorth = NullLength;
        /// <summary>
        /// Slope values are kept as text rather than Length, so "?" stands for an unset slope until
        /// a value is entered.
        /// </summary>
        private string zoneVerticalAdjustmentSlopeEastPpm = "?";
        private string zoneVerticalAdjustmentSlopeNorthPpm = "?";
        private Length zoneVerticalAdjustmentConstantAdjustment = NullLength;
        private VerticalAdjustmentType selectedVerticalAdjustmentType;

        private Angle zoneLocalSiteParametersLocationLatitude = NullAngle;
        private Angle zoneLocalSiteParametersLocationLongitude = NullAngle;
        private Length zoneLocalSiteParametersLocationNorthing = NullLength;
        private Length zoneLocalSiteParametersLocationEasting = NullLength;
        private Length zoneLocalSiteParametersLocationElevation = NullLength;
        private Length zoneLocalSiteParametersLocationHeight = NullLength;
        private Length zoneLocalSiteParametersNorthingOffset = NullLength;
        private Length zoneLocalSiteParametersEastingOffset = NullLength;
        private double zoneLocalSiteParametersGroundScalefactor = 1; // related to a combobox. This default value isn't used, but has been added to indicate the type of value.
        private localSiteType selectedLocalSiteType;

        private Length projectionOriginHeight = NullLength;
        private Length projectionOriginElevation = NullLength;
        private Length projectionOriginNorthingDelta = NullLength;
        private Length projectionOriginEastingDelta = NullLength;

        private EntryMethod selectedLocationType;

        private Task computeGroundScaleFactorTask = Task.FromResult(0); //initialise to an empty (successful) task.
        private Task computingNEDeltasTask = Task.FromResult(0);        //initialise to an empty (successful) task.

        // Properties for drag filter
        private double lastZoomLevel = 1.0;
        /// <summary>
        /// Written into the DatumInfo ellipse fields when the user clears a value; the ellipsoid
        /// getters treat it as absent and return NullLength or null instead of the number.
        /// </summary>
        private const double MISSING_VALUE = -9.99e27;
        private MapControl.Location lastTopLeft = new MapControl.Location();
        private MapControl.Location lastBottomRight = new MapControl.Location();

        private ZoneInfo libraryZoneInfo;
        private DatumInfo libraryDatumInfo;

        private string searchText;
        private bool useMapFilter = true;
        private double mapZoomLevel;

        private distUnitsType distanceUnit;

        // Local Coordinate System - Ellipsoid parameters validation
        private const double MinFlattening = 0.0025;
        private const double MaxFlattening = 0.005;
        private const double MinInverseFlattening = 200.0;
        private const double MaxInverseFlattening = 400.0;

        private distUnitsType heightUnit;
        private latLongUnitsType latlonUnit;
        /// <summary>
        /// Precisions are kept as digit-count strings, defaulting to three decimal places.
        /// </summary>
        private string distancePrecision = "3";
        private string coordinatePrecision = "3";

        private angleUnitsType angleUnit = angleUnitsType.DecimalDegrees;
        /// <summary>
        /// Holds one file name per file type, so adding a second file of the same type replaces the
        /// first.
        /// </summary>
        private Dictionary<CoordinateSystemFileTypes, string> files = new Dictionary<CoordinateSystemFileTypes, string>();

        /// <summary>
        /// This constructor sets up no logger, services or refresh timer, so only members that
        /// avoid them can be used on an instance built this way.
        /// </summary>
        public CoordinateSystemViewModel()
        {
            zoneInfo = new ZoneInfo { CanRectify = true, AzimuthType = Brimeto.Coordinates.Model.ZoneAzimuthType.None, OriginNorth = 23.34 };
            MapSituation = new MapSituation();
        }

        public CoordinateSystemViewModel(Common.ILogger logger, Common.IApplicationState applicationState, ICoordinatesApiClient coordinatesAPIClient, IAttributesClient attributesClient, IJsonSerializerUtility jsonSerializer)
        {
            this.log = logger;
            this.applicationState = applicationState;
            this.coordinatesAPIClient = coordinatesAPIClient;
            this.attributesClient = attributesClient;
            this.jsonSerializer = jsonSerializer;

            // This DispatcherTimer constructor starts the timer immediately and ties it to the
            // dispatcher of the constructing thread, so the view model must be built on the UI
            // thread for ReapplyFilters to run there.
            latentRefreshTimer = new DispatcherTimer(TimeSpan.FromSeconds(2), System.Windows.Threading.DispatcherPriority.Normal, ReapplyFilters, System.Windows.Threading.Dispatcher.CurrentDispatcher);
            // Handlers run in the order added, so on each tick ReapplyFilters runs first and then
            // this handler stops the timer, giving one refresh per Start.
            latentRefreshTimer.Tick += (object sender, EventArgs args) =>
            {
                (sender as DispatcherTimer).Stop();
            };
            // Cancels the start made by the constructor, so no refresh fires two seconds after the
            // window opens.
            latentRefreshTimer.Stop();

            MapSituation = new MapSituation();
        }

        public System.Xml.Linq.XDocument InitialJXL
        {
            get;
            set;
        }

        public override void WindowClosed()
        {
            // Stops a pending delayed refresh so ReapplyFilters does not run after the window has
            // closed.
            latentRefreshTimer.Stop();
            base.WindowClosed();
        }

        public bool IsInitializing
        {
            get { return isInitializing; }
            set { SetValue(ref isInitializing, value); }
        }

        public bool IsBusy
        {
            get { return isBusy; }
            // CanSave depends on IsBusy, so its binding is told to re-read whenever the busy flag
            // is set.
            set { SetValue(ref isBusy, value); RaisePropertyChanged("CanSave"); }
        }

        public Progress SearchProgress
        {
            get { return searchProgress; }
            set { SetValue(ref searchProgress, value); }
        }

        public bool SearchInProgress
        {
            get { return searchInProgress; }
            set { SetValue(ref searchInProgress, value); }
        }

        public Progress GroundScaleFactorComputeProgress
        {
            get { return groundScaleFactorComputeProgress; }
            set { SetValue(ref groundScaleFactorComputeProgress, value); }
        }

        public object SelectedTab
        {
            // Write-only: bound to the tab control's selection so the view model can react to tab
            // changes without exposing a value.
            set {
                //Special initialisation when the library is selected.
                if (value is TabItem && (value as TabItem).Name== "tabLibrary" ) {
                    // Re-raising the selection properties makes the library tab's lists re-read
                    // and highlight the current zone, datum and geoid when the tab is shown.
                    RaisePropertyChanged("SelectedZone","SelectedDatum","SelectedGeoid");
                }
            }
        }

        public object SelectedParametersTab
        {
            set
            {
                if (value is TabItem && (value as TabItem).Name == @"tabCoordinateType")
                {
                    if (SelectedLocalSiteType.Key == localSiteType.CalculatedGroundScaleFactor)
                    {
                        // A ground scale factor can only be computed from a full position, so
                        // nothing runs while latitude, longitude or height is unset.
                        if (!Angle.IsNaN(ZoneLocalSiteParametersLocationLatitude) && !Angle.IsNaN(ZoneLocalSiteParametersLocationLongitude) && !Length.IsNaN(ZoneLocalSiteParametersLocationHeight))
                        {
                            // Runs on the thread pool so the tab switch does not wait for the
                            // service calls; the task is not stored or awaited here.
                            Task.Run(async() =>
                            {
                                var csId = await GetCurrentCoordinateSystemId();
                                // The northing and easting deltas are recomputed only after the
                                // scale factor task has finished, whether it succeeded or failed,
                                // and both use the same coordinate system ID fetched once above.
                                await RecomputeLocalSiteGroundScaleFactor(csId).ContinueWith((t) => RecomputeLocalSiteNEDeltas(csId));
                            });
                        }
                    }
                }
            }
        }

        public uint ValidationErrorCount
        {
            get { return validationErrorCount; }
            set
            {
                // CanSave is recomputed from this count, so any change in the number of validation
                // errors refreshes the save command's state.
                SetValue(ref validationErrorCount, value);
                RaisePropertyChanged("CanSave");
            }
        }

        public bool CanSave
        {
            get
            {
                // Saving is allowed only when no background work is running and every field passed
                // validation, for example IsBusy false and count 0.
                return !IsBusy && (ValidationErrorCount == 0);
            }
        }

        public StandardSystemItem StandardSystemSelection
        {
            get { return standardSystemSelection; }
            set
            {
                // Copies the chosen system into the selection only on a real change; setting null
                // keeps the current zone, datum and geoid unchanged.
                if (SetValue(ref standardSystemSelection, value))
                {
                    if (value != null)
                    {
                        SelectedZone = value.CoordinateSystem.ZoneInfo;
                        SelectedDatum = value.CoordinateSystem.DatumInfo;
                        SelectedGeoid = value.CoordinateSystem.GeoidInfo;
                    }
                }
            }
        }

        public IEnumerable<ZoneInfo> Zones
        {
            get
            {
                if (zones != null)
                {
                    // Returns null until the list has been loaded; afterwards it yields the loaded
                    // zones followed by any default zones not already present, using each type's
                    // own equality, and recomputes this on every read.
                    return zones.Union(defaultZones);
                }

                return null;
            }
            set { SetValue(ref zones, value); }
        }

        public IEnumerable<DatumX> Datums
        {
            get
            {
                if (datums != null)
                {
                    return datums.Union(defaultDatums);
                }

                return null;
            }
            set { SetValue(ref datums, value); }
        }

        public IEnumerable<GeoidX> Geoids
        {
            get
            {
                if (geoids != null)
                {
                    return geoids.Union(defaultGeoids);
                }

                return null;
            }
            set { SetValue(ref geoids, value); }
        }

        public ZoneInfo ZoneInfo
        {
            get { return zoneInfo; }
            set
            {
                // All follow-up work runs only when a different ZoneInfo object is assigned;
                // reassigning the same instance does nothing.
                if (SetValue(ref zoneInfo, value))
                {
                    // The adjustment and local site fields are rebuilt from the new zone before
                    // any notifications go out, so bindings that re-read below see the new zone's
                    // values rather than the old ones.
                    InitHorizontalAdjustment();

                    InitVerticalAdjustment();

                    InitLocalSite();

                    RaisePropertyChanged("SelectedZone");

                    RaisePropertyChanged("ZoneInfo",
                        "ZoneType",
                        "ShowZoneOrigin",
                        "ShowZoneShiftGrid",
                        "CanEditZoneOrigin",
                        "ShowZoneOrientation",
                        "ShowParallels",
                        "ZoneDenmarkSystem");

                    RaisePropertyChanged("ZoneAzimuth",
                        "ZoneAzimuthType",
                        "ZoneOriginType",
                        "ZoneOriginNorth",
                        "ZoneOriginEast",
                        "ZoneOriginLatitude",
                        "ZoneOriginLongitude",
                        "ZoneOriginScale",
                        "ZoneRotation",
                        "ZoneParallel1",
                        "ZoneParallel2",
                        "ZoneFerroConstant");

                    RaisePropertyChanged("ZoneHorizontalAdjustmentScale",
                        "ZoneHorizontalAdjustmentOriginEast",
                        "ZoneHorizontalAdjustmentOriginNorth",
                        "ZoneHorizontalAdjustmentTranslationEast",
                        "ZoneHorizontalAdjustmentTranslationNorth",
                        "ZoneHorizontalAdjustmentRotation");

                    RaisePropertyChanged("ZoneLocalSiteParametersLocationLatitude",
                        "ZoneLocalSiteParametersLocationLongitude");

                    RaisePropertyChanged("ZoneVerticalAdjustmentOriginEast",
                        "ZoneVerticalAdjustmentOriginNorth",
                        "ZoneVerticalAdjustmentConstantAdjustment",
                        "ZoneLocalSiteParametersNorthingOffset",
                        "ZoneVerticalAdjustmentSlopeEastPpm",
                        "ZoneVerticalAdjustmentSlopeNorthPpm");

                    RaisePropertyChanged("ZoneLocalSiteParametersGroundScalefactor",
                        "ZoneLocalSiteParametersEastingOffset",
                        "ZoneLocalSiteParametersLocationHeight",
                        "ProjectionOriginNorthingDelta",
                        "ProjectionOriginEastingDelta");

                    RaisePropertyChanged("ZoneNorthGridFileViewParam",
                        "ZoneEastGridFileViewParam",
                        "ZoneGridFileViewParam",
                        "ZoneShiftGridFileViewParam",
                        "ZoneSnakeGridFileViewParam");

                    RaisePropertyChanged("ZoneIsPolarStereographic",
                        "PolarZoneName",
                        "ZoneIsPlaneZone",
                        "ZoneIsNoProjection",
                        "ZoneIsSnakeGrid",
                        "ZoneIsUKNationalGrid",
                        "ZoneIsProjectionGrid",
                        "ZoneIsDenmark",
                        "ZoneIsKrovak",
                        "ZoneIsObliqueMercator",
                        "ZoneIsLambert1Parallel");

                    RaisePropertyChanged("LocalEllipsoidName",
                        "LocalEllipsoidA",
                        "LocalEllipsoidFlattening",
                        "LocalEllipsoidInverseFlattening");
                }
            }
        }

        public string LocalEllipsoidName
        {
            // Reads straight from the current datum and is null when no datum is set.
            get { return DatumInfo?.EllipseName; }
        }

        public Length LocalEllipsoidA
        {
            // Returns NullLength when there is no datum or the stored semi-major axis holds
            // MISSING_VALUE; otherwise the stored metre value is wrapped as a Length.
            get { return DatumInfo?.EllipseA != null && !Double.IsEqual(DatumInfo.EllipseA, MISSING_VALUE) ? Length.From(DatumInfo.EllipseA, LengthUnit.Meter) : NullLength; }

            set
            {
                Validate(value, MinEllipseA, MaxEllipseA, DistanceFormatter);

                if (DatumInfo?.EllipseA != null)
                {
                    // A cleared (NaN) entry is stored as MISSING_VALUE so the getter reads it back
                    // as unset; any other value is converted to metres first, whatever unit it was
                    // entered in.
                    DatumInfo.EllipseA = (Length.IsNaN(value) ? MISSING_VALUE : value.To(LengthUnit.Meter));
                    RaisePropertyChanged("LocalEllipsoidA");
                }
            }
        }

        public double? LocalEllipsoidFlattening
        {
            // Derived from the inverse flattening rather than stored: an inverse of 298.257 gives
            // about 0.0033528. An inverse of zero maps to flattening 0 instead of dividing by
            // zero, and an absent inverse gives null.
            get { return LocalEllipsoidInverseFlattening != null ? (Double.IsEqual((double)LocalEllipsoidInverseFlattening, 0.0) ? 0.0 :(double?)(1.0 / LocalEllipsoidInverseFlattening)) : null; }

            set
            {
                Validate(value, MinFlattening, MaxFlattening);
                // Writes through the inverse flattening property, so both range checks run: 0.004
                // becomes 250. A cleared value becomes MISSING_VALUE, which the inverse getter
                // later reads back as null.
                LocalEllipsoidInverseFlattening = !value.HasValue ? MISSING_VALUE : (Double.IsEqual((double)value, 0.0f) ? 0.0 : (double)(1.0 / value));
                // The inverse setter raises only the flattening notification, so this one covers
                // the inverse field, and editing either field refreshes both.
                RaisePropertyChanged("LocalEllipsoidInverseFlattening");
            }
        }

        public double? LocalEllipsoidInverseFlattening
        {
            get { return DatumInfo?.EllipseInverseFlat != null && !Double.IsEqual(DatumInfo.EllipseInverseFlat, MISSING_VALUE) ? (double?)DatumInfo.EllipseInverseFlat : null; }

            set
            {
                Validate(value, MinInverseFlattening, MaxInverseFlattening);

                if (DatumInfo?.EllipseInverseFlat != null)
                {
                    // A null value is stored as MISSING_VALUE, so the datum field always holds a
                    // number and the getter turns that sentinel back into null.
                    DatumInfo.EllipseInverseFlat = value ?? MISSING_VALUE;
                }

                RaisePropertyChanged("LocalEllipsoidFlattening");
            }
        }

        public Angle ZoneAzimuth
        {
            // Azimuth is stored in radians, while the origin latitude and longitude below are
            // stored in degrees; each getter and setter converts with the unit that matches its
            // own field.
            get { return ZoneInfo?.Azimuth != null ? Angle.From((double)ZoneInfo.Azimuth, AngleUnit.eRadians) : NullAngle; }
            set
            {
                Validate(value, -MaxBearing, MaxBearing, RotationFormatter);

                if (ZoneInfo != null)
                {
                    // A NaN entry clears the stored azimuth to null, which the getter then shows
                    // as NullAngle.
                    ZoneInfo.Azimuth = Angle.IsNaN(value) ? (double?)null : value.To(AngleUnit.eRadians);
                    RaisePropertyChanged("ZoneAzimuth");
                }
            }
        }

        public bool ShowZoneOrigin
        {
            get
            {
                var type = ZoneType;

                // These zone types have an origin to display; CanEditZoneOrigin below allows
                // editing for only some of them, so Transverse_Mercator, Lambert1Parallel,
                // Swedish, NewZealand, Polar, BritishNationalGrid and
                // TransverseCylindricalEqualArea show an origin that cannot be edited.
                switch (type.Key)
                {
                    case ZoneKind.Angular:
                    case ZoneKind.UTM:
                    case ZoneKind.Transverse_Mercator:
                    case ZoneKind.Lambert:
                    case ZoneKind.Stereographic:
                    case ZoneKind.Lambert1Parallel:
                    case ZoneKind.Local:
                    case ZoneKind.StateStepout:
                    case ZoneKind.Zone45:
                    case ZoneKind.Oblique_Mercator:
                    case ZoneKind.Swedish:
                    case ZoneKind.NewZealand:
                    case ZoneKind.Britain_1936:
                    case ZoneKind.Polar:
                    case ZoneKind.BritishNationalGrid:
                    case ZoneKind.TransverseCylindricalEqualArea:
                    case ZoneKind.IBM:
                    case ZoneKind.CylindricalEqualArea:
                    case ZoneKind.Proposed:
                        return true;

                    default:
                        return false;
                }
            }
        }

        public bool ShowZoneShiftGrid
        {
            get
            {
                var type = ZoneType;

                // Opposite of the other visibility switches: every zone type gets the shift grid
                // option except the four listed here.
                switch (type.Key)
                {
                    case ZoneKind.None:
                    case ZoneKind.Polar:
                    case ZoneKind.SnakeGrid:
                    case ZoneKind.Krovak:
                        return false;

                    default:
                        return true;
                }
            }
        }

        public bool CanEditZoneOrigin
        {
            get
            {
                var type = ZoneType;

                // Every type listed here also appears in ShowZoneOrigin, so an editable origin is
                // always a visible one.
                switch (type.Key)
                {
                    case ZoneKind.Angular:
                    case ZoneKind.UTM:
                    case ZoneKind.Lambert:
                    case ZoneKind.Stereographic:
                    case ZoneKind.Local:
                    case ZoneKind.StateStepout:
                    case ZoneKind.Zone45:
                    case ZoneKind.Oblique_Mercator:
                    case ZoneKind.Britain_1936:
                    case ZoneKind.IBM:
                    case ZoneKind.CylindricalEqualArea:
                    case ZoneKind.Proposed:
                        return true;

                    default:
                        return false;
                }
            }
        }

        public Length ZoneOriginNorth
        {
            // Stored in metres and bounded by ±MaxCoordinate; a null origin shows as NullLength
            // and a NaN entry clears it.
            get { return ZoneInfo?.OriginNorth != null ? Length.From((double)ZoneInfo.OriginNorth, LengthUnit.Meter) : NullLength; }
            set
            {
                Validate(value, -MaxCoordinate, MaxCoordinate, CoordinateFormatter);

                if (ZoneInfo != null)
                {
                    ZoneInfo.OriginNorth = Length.IsNaN(value) ? (double?)null : value.To(LengthUnit.Meter);
                    RaisePropertyChanged("ZoneOriginNorth");
                }
            }
        }

        public Length ZoneOriginEast
        {
            get { return ZoneInfo?.OriginEast != null ? Length.From((double)ZoneInfo.OriginEast, LengthUnit.Meter) : NullLength; }
            set
            {
                Validate(value, -MaxCoordinate, MaxCoordinate, CoordinateFormatter);

                if (ZoneInfo != null)
                {
                    ZoneInfo.OriginEast = Length.IsNaN(value) ? (double?)null : value.To(LengthUnit.Meter);
                    RaisePropertyChanged("ZoneOriginEast");
                }
            }
        }

        public Angle ZoneOriginLatitude
        {
            // Origin latitude is kept in degrees and checked against ±MaxLat.
            get { return ZoneInfo?.OriginLatitude != null ? Angle.From((double)ZoneInfo.OriginLatitude, AngleUnit.eDegrees) : NullAngle; }
            set
            {
                Validate(value, -MaxLat, MaxLat, LatitudeFormatter);

                if (ZoneInfo != null)
                {
                    ZoneInfo.OriginLatitude = Angle.IsNaN(value) ? (double?)null : value.To(AngleUnit.eDegrees);
                    RaisePropertyChanged("ZoneOriginLatitude");
                }
            }
        }

        public Angle ZoneOriginLongitude
        {
            // Origin longitude is kept in degrees and checked against ±MaxLon.
            get { return ZoneInfo?.OriginLongitude != null ? Angle.From((double)ZoneInfo.OriginLongitude, AngleUnit.eDegrees) : NullAngle; }
            set
            {
                Validate(value, -MaxLon, MaxLon, LongitudeFormatter);

                if (ZoneInfo != null)
                {
                    ZoneInfo.OriginLongitude = Angle.IsNaN(value) ? (double?)null : value.To(AngleUnit.eDegrees);
                    RaisePropertyChanged("ZoneOriginLongitude");
                }
            }
        }

        public double ZoneOriginScale
        {
            // An unset scale reads as 1.0, so the field never shows as empty.
            get { return ZoneInfo?.OriginScale != null ? (double)ZoneInfo.OriginScale : 1.0; }
            set
            {
                // The scale must lie between 0.75 and 1.25; unlike the length and angle setters,
                // there is no NaN case, so the value is stored as given.
                Validate(value, 0.75, 1.25);

                if (ZoneInfo != null)
                {
                    ZoneInfo.OriginScale = value;
                    RaisePropertyChanged("ZoneOriginScale");
                }
            }
        }

        public bool ShowParallels
        {
            get
            {
                var type = ZoneType;

                // Only these three zone types use standard parallels, so the parallel fields stay
                // hidden for every other type.
                switch (type.Key)
                {
                    case ZoneKind.Angular:
                    case ZoneKind.Lambert:
                    case ZoneKind.Proposed:
                        return true;

                    default:
                        return false;
                }
            }
        }

        public Angle ZoneParallel1
        {
            // Parallel 1 maps to the zone's NorthParallel field and is stored in radians, unlike
            // the origin latitude, which is kept in degrees.
            get { return ZoneInfo?.NorthParallel != null ? Angle.From((double)ZoneInfo.NorthParallel, AngleUnit.eRadians) : NullAngle; }
            set
            {
                Validate(value, -MaxLat, MaxLat, LatitudeFormatter);

                if (ZoneInfo != null)
                {
                    ZoneInfo.NorthParallel = Angle.IsNaN(value) ? (double?)null : value.To(AngleUnit.eRadians);
                    RaisePropertyChanged("ZoneParallel1");
                }
            }
        }

        public bool ShowZoneOrientation
        {
            get
            {
                var type = ZoneType;

                // Only the Oblique_Mercator zone type has an orientation to show; every other type
                // hides it.
                switch (type.Key)
                {
                    case ZoneKind.Oblique_Mercator:
                        return true;

                    default:
                        return false;
                }
            }
        }

        public Angle ZoneRotation
        {
            // Rotation is stored in radians and uses the same ±MaxBearing bound as the azimuth; a
            // NaN entry clears it to null.
            get { return ZoneInfo?.Rotation != null ? Angle.From((double)ZoneInfo.Rotation, AngleUnit.eRadians) : NullAngle; }
            set
            {
                Validate(value, -MaxBearing, MaxBearing, RotationFormatter);

                if (ZoneInfo != null)
                {
                    ZoneInfo.Rotation = Angle.IsNaN(value) ? (double?)null : value.To(AngleUnit.eRadians);
                    RaisePropertyChanged("ZoneRotation");
                }
            }
        }
    }
}
