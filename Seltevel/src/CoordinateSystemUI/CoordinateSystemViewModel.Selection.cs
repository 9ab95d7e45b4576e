/*
 * Backs the coordinate system editor's selection state: datum, geoid, zone, projection origin,
 * search text, grid-file pickers and map viewport. For datum and zone it keeps a library item plus
 * an editable clone, and reports a library entry as selected only while the clone still equals it;
 * otherwise it reports a generic entry. Setting DatumInfo or GeoidInfo raises change events for
 * every dependent property and adjusts related choices: the local site type, the datum direction,
 * or the vertical adjustment type. Search, map-filter and viewport changes share one timer,
 * latentRefreshTimer, which is stopped, given a new interval and restarted, so a refresh runs only
 * once input settles.
 */
using Seltevel.Jobs.JobXMLSchema;
using Seltevel.UserControls;
using Seltevel.Utils;
using Fusion;
using Fusion.Formatting;
using MapControl;
using System;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Media;
using Brimeto.Coordinates.Model;
using Timer = System.Timers.Timer;

namespace Seltevel.CoordinateSystemUI
{
    public partial class CoordinateSystemViewModel : WindowViewModel
    {

        #region Datum Properties

        /// <summary>
        /// The working copy of the datum being edited; SelectedDatum sets it to a clone of the
        /// library datum, and the ellipsoid, translation, rotation and grid properties read from
        /// it.
        /// </summary>
        public DatumInfo DatumInfo
        {
            get
            {
                return datumInfo;
            }
            set
            {
                // SetValue returns true only when the value actually changed, so reassigning the
                // same datum raises no events and does not re-run the local-site or
                // reverse-direction steps below.
                if (SetValue(ref datumInfo, value, () => DatumInfo))
                {
                    // Every property computed from DatumInfo is notified here, because none of
                    // them have their own backing field and bindings would otherwise keep showing
                    // the previous datum.
                    RaisePropertyChanged(() => SelectedDatum, () => IsNoDatum);
                    RaisePropertyChanged(() => MolodenskyDatumInfo, () => DirectionIsLocalToWGS84, () => CanReverseDatumParams);
                    RaisePropertyChanged(() => SevenParameterDatumInfo, () => RotationX, () => RotationY, () => RotationZ, () => DatumScalePpm);
                    RaisePropertyChanged(() => GridDatumInfo, () => LatitudeShiftGridFileViewParam, () => LongitudeShiftGridFileViewParam, () => HeightShiftGridFileViewParam);
                    RaisePropertyChanged(() => RtcmDatumInfo, () => RtdFileViewParam);
                    RaisePropertyChanged(() => ShowTranslationXYZ, () => TranslationX, () => TranslationY, () => TranslationZ);
                    RaisePropertyChanged(() => DatumType);
                    RaisePropertyChanged(() => GlobalEllipsoidName, () => GlobalEllipsoidA, () => GlobalEllipsoidFlattening, () => GlobalEllipsoidInverseFlattening);
                    RaisePropertyChanged(() => LocalEllipsoidName, () => LocalEllipsoidA, () => LocalEllipsoidFlattening, () => LocalEllipsoidInverseFlattening);
                    RaisePropertyChanged(() => LocalSiteTypes);
                    // A datum-less system only supports the Grid local site type, so the selection
                    // is forced to it; Single throws if LocalSiteTypes does not contain exactly
                    // one Grid entry.
                    if (IsNoDatum)
                    {
                        SelectedLocalSiteType = LocalSiteTypes.Single(tt => tt.Key == localSiteType.Grid);
                    }
                    // This runs after the notifications above, so ReverseDatumDirection sees a
                    // DatumInfo whose dependent properties have already been raised.
                    if (CanReverseDatumParams)
                    {
                        ReverseDatumDirection();
                    }
                }
            }

        }

        /// <summary>
        /// Prefers the global ellipse name and falls back to the plain ellipse name when the global
        /// one is null or empty; returns null when DatumInfo is null.
        /// </summary>
        public string GlobalEllipsoidName
        {
            get
            {
                if (string.IsNullOrEmpty(DatumInfo?.GlobalEllipseName))
                {
                    return DatumInfo?.EllipseName;
                }
                else
                {
                    return DatumInfo.GlobalEllipseName;
                }
            }

        }

        /// <summary>
        /// Reads GlobalEllipseA first and falls back to EllipseA; a null result or the
        /// MISSING_VALUE sentinel gives NullLength instead of a length in metres.
        /// </summary>
        public Length GlobalEllipsoidA
        {
            get
            {
                double? val = DatumInfo?.GlobalEllipseA ?? DatumInfo?.EllipseA;
                if (val != null && !Double.IsEqual(val.Value, MISSING_VALUE))
                {
                    return Length.From(val.Value, LengthUnit.Metre);
                }
                return NullLength;
            }
            // The value goes to whichever field the getter reads from: GlobalEllipseA when it is
            // set, otherwise EllipseA. If both are null, nothing is stored.
            set
            {
                // Validate is called with the range MinEllipseA to MaxEllipseA before anything is
                // written.
                Validate(value, MinEllipseA, MaxEllipseA, DistanceFormatter);
                if (DatumInfo?.GlobalEllipseA is not null)
                {
                    // A NaN length is stored as the MISSING_VALUE sentinel, which the getter turns
                    // back into NullLength, so clearing the field round-trips.
                    DatumInfo.GlobalEllipseA = Length.IsNaN(value) ? MISSING_VALUE : value.To(LengthUnit.Metre);
                }
                else if (DatumInfo?.EllipseA is not null)
                {
                    DatumInfo.EllipseA = Length.IsNaN(value) ? MISSING_VALUE : value.To(LengthUnit.Metre);
                    RaisePropertyChanged(() => GlobalEllipsoidA);
                }
            }
        }

        #endregion

        #region Geoid Properties

        /// <summary>
        /// The geoid in use. Changing it also moves the vertical adjustment type between each plain
        /// variant and its geoid-based variant.
        /// </summary>
        public GeoidX GeoidInfo
        {
            get
            {
                return geoidInfo;
            }
            set
            {
                if (SetValue(ref geoidInfo, value, () => GeoidInfo))
                {
                    // With a named geoid, each non-geoid adjustment is promoted to its geoid
                    // counterpart; for example, InclinedPlane becomes GeoidInclinedPlane. Types
                    // without a counterpart are left unchanged.
                    if (!string.IsNullOrEmpty(GeoidInfo?.GeoidName))
                    {
                        if (SelectedVerticalAdjustmentType.Key == VerticalAdjustmentType.NoAdjustment)
                        {
                            SelectedVerticalAdjustmentType = VerticalAdjustmentTypes.Single(tt => tt.Key == VerticalAdjustmentType.GeoidModel);
                        }
                        else if (SelectedVerticalAdjustmentType.Key == VerticalAdjustmentType.InclinedPlane)
                        {
                            SelectedVerticalAdjustmentType = VerticalAdjustmentTypes.Single(tt => tt.Key == VerticalAdjustmentType.GeoidInclinedPlane);
                        }
                        else if (SelectedVerticalAdjustmentType.Key == VerticalAdjustmentType.ConstantAdjustment)
                        {
                            SelectedVerticalAdjustmentType = VerticalAdjustmentTypes.Single(tt => tt.Key == VerticalAdjustmentType.GeoidConstant);
                        }
                    }
                    else
                    {
                        if (SelectedVerticalAdjustmentType.Key == VerticalAdjustmentType.GeoidModel)
                        {
                            SelectedVerticalAdjustmentType = VerticalAdjustmentTypes.Single(tt => tt.Key == VerticalAdjustmentType.NoAdjustment);
                        }
                        else if (SelectedVerticalAdjustmentType.Key == VerticalAdjustmentType.GeoidInclinedPlane)
                        {
                            SelectedVerticalAdjustmentType = VerticalAdjustmentTypes.Single(tt => tt.Key == VerticalAdjustmentType.InclinedPlane);
                        }
                        else if (SelectedVerticalAdjustmentType.Key == VerticalAdjustmentType.GeoidConstant)
                        {
                            SelectedVerticalAdjustmentType = VerticalAdjustmentTypes.Single(tt => tt.Key == VerticalAdjustmentType.ConstantAdjustment);
                        }
                    }
                    RaisePropertyChanged(() => SelectedGeoid);
                    // GeoidFileViewParam is rebuilt on every read, so raising it gives the file
                    // picker a fresh FilePath taken from the new GeoidInfo.
                    RaisePropertyChanged(() => GeoidFileViewParam);
                }
            }
        }

        #endregion

        #region Zone Properties

        /// <summary>
        /// Returns the library zone while the edited ZoneInfo still matches it, and otherwise a
        /// generic global surface or geocentric zone entry.
        /// </summary>
        public ZoneInfo SelectedZone
        {
            get
            {
                if (ZoneInfo != null)
                {
                    // The comparison uses a clone with LocalSiteParameters cleared, so local site
                    // settings added by the user do not count as a departure from the library
                    // zone.
                    var zoneInfo = ZoneInfo.Clone() as ZoneInfo;
                    zoneInfo.LocalSiteParameters = null;
                    if (libraryZoneInfo is not null && zoneInfo.Equals(libraryZoneInfo))
                    {
                        // SingleOrDefault yields null if Zones has no entry with this id.
                        return Zones?.SingleOrDefault(zz => zz.ZoneSystemId == ZoneInfo.ZoneSystemId);
                    }
                }

                // When ZoneInfo is null its ZoneType is null, so the comparison fails and the
                // geocentric entry is chosen; Single throws if the chosen entry is absent from
                // Zones.
                return Zones?.Single(zz => zz.ZoneSystemId == (ZoneInfo?.ZoneType == Brimeto.Coordinates.Model.ZoneType.Global ? (int)KnownZoneSystemId.GlobalSurfaceCoordinates : (int)KnownZoneSystemId.GlobalGeocentricCoordinates));
            }
            set
            {
                // The library item is kept as-is for later comparison, and only the clone is
                // exposed through ZoneInfo for editing, so edits never alter the library entry.
                libraryZoneInfo = value;
                ZoneInfo = libraryZoneInfo == null ? null : value.Clone() as ZoneInfo;
            }
        }

        #endregion

        #region Datum Properties


        /// <summary>
        /// Datum counterpart of SelectedZone: the library datum while the edited copy equals it,
        /// otherwise the NoDatum or LocalSite entry depending on IsNoDatum.
        /// </summary>
        public DatumX SelectedDatum
        {
            get
            {
                if (libraryDatumInfo != null && DatumInfo != null && DatumInfo.Equals(libraryDatumInfo))
                {
                    return Datums?.SingleOrDefault(dd => dd.DatumSystemId == DatumInfo?.DatumSystemId);
                }
                return Datums?.Single(dd => dd.DatumSystemId == (IsNoDatum ? (int)KnownDatumSystemId.NoDatum : (int)KnownDatumSystemId.LocalSite));
            }
            set
            {
                // Null clears both the library reference and the working copy, and the DatumInfo
                // setter then raises all dependent notifications.
                if (value == null)
                {
                    libraryDatumInfo = null;
                    DatumInfo = null;
                }
                else if (value is DatumInfo di)
                {
                    libraryDatumInfo = di;
                    DatumInfo = libraryDatumInfo.Clone() as DatumInfo;
                }
                else
                {
                    // Any other DatumX is only a summary, so the full datum is fetched from
                    // coordinatesAPIClient on a worker task. IsBusy is cleared in a continuation,
                    // which runs whether the fetch succeeds or faults.
                    IsBusy = true;
                    Task.Run(async () =>
                    {
                        libraryDatumInfo = await coordinatesAPIClient.GetDatumAsync(value);
                        DatumInfo = libraryDatumInfo.Clone() as DatumInfo;
                    }).ContinueWith(t => IsBusy = false);
                }
            }
        }

        #endregion

        #region Geoid Properties

        /// <summary>
        /// Returns the Geoids entry whose id matches GeoidInfo; failing that, the NoAdjustment
        /// entry when there is no geoid file name and the Custom2 entry when there is one.
        /// </summary>
        public GeoidX SelectedGeoid
        {
            get
            {
                var geoid = Geoids?.SingleOrDefault(gg => gg.GeoidSystemId == GeoidInfo?.GeoidSystemId);
                return geoid ?? Geoids?.Single(gg => gg.GeoidSystemId == (string.IsNullOrEmpty(GeoidInfo?.GeoidFileName) ? (int)KnownGeoidSystemId.NoAdjustment : (int)KnownGeoidSystemId.Custom2));
            }
            set
            {
                // Unlike datum and zone, the selected geoid item itself becomes GeoidInfo, with no
                // clone kept for comparison.
                GeoidInfo = value;
            }
        }

        #endregion

        #region Projection Properties

        public Length ProjectionOriginHeight
        {
            get
            {
                return projectionOriginHeight;
            }
            set
            {
                // Height is checked against a range from zero to OneMil before SetValue stores it.
                Validate(value, Length.Zero, OneMil, HeightFormatter);
                SetValue(ref projectionOriginHeight, value, () => ProjectionOriginHeight);
            }
        }


        public Length ProjectionOriginElevation
        {
            get
            {
                return projectionOriginElevation;
            }
            set
            {
                // The elevation and both origin deltas are checked against the symmetric range
                // from -MaxCoordinate to MaxCoordinate.
                Validate(value, -MaxCoordinate, MaxCoordinate, CoordinateFormatter);
                SetValue(ref projectionOriginElevation, value, () => ProjectionOriginElevation);
            }
        }

        public Length ProjectionOriginNorthingDelta
        {
            get
            {
                return projectionOriginNorthingDelta;
            }
            set
            {
                Validate(value, -MaxCoordinate, MaxCoordinate, CoordinateFormatter);
                SetValue(ref projectionOriginNorthingDelta, value, () => ProjectionOriginNorthingDelta);
            }
        }

        public Length ProjectionOriginEastingDelta
        {
            get
            {
                return projectionOriginEastingDelta;
            }
            set
            {
                Validate(value, -MaxCoordinate, MaxCoordinate, CoordinateFormatter);
                SetValue(ref projectionOriginEastingDelta, value, () => ProjectionOriginEastingDelta);
            }
        }

        #endregion

        #region Search Properties

        public string SearchText
        {
            get
            {
                return searchText;
            }
            set
            {
                // Stop, a new Interval and Start restart the countdown, so every keystroke
                // postpones the refresh and only a pause in typing lets the timer fire.
                if (SetValue(ref searchText, value, () => SearchText))
                {
                    latentRefreshTimer.Stop();
                    latentRefreshTimer.Interval = TimeSpan.FromMilliseconds(MinInverseFlattening);
                    latentRefreshTimer.Start();
                }
            }
        }

        #endregion

        #region File Drop views

        /// <summary>
        /// A new parameter object is built on each read, with FilePath taken from the current grid
        /// datum and a FileChanged handler attached.
        /// </summary>
        public FileDropViewParameter LatitudeShiftGridFileViewParam
        {
            get
            {
                var result = new FileDropViewParameter()
                {
                    InitialFolder = applicationState.GeodataFolder,
                    Caption = "Choose Latitude Shift Grid File",
                    FileTypes = new[]
                    {
                        new FileType("Datum Grid", new[] { "dgf" }),
                    },
                    FilePath = GridDatumInfo?.LatitudeShiftGridFileName,
                };
                result.FileChanged += filePath =>
                {
                    // The full path is passed to CaptureCoordinateSystemFile before the datum is
                    // checked, so the file is captured even when GridDatumInfo is null.
                    CaptureCoordinateSystemFile(CoordinateSystemFileTypes.LatitudeShiftGridFileName, filePath);
                    if (GridDatumInfo != null)
                    {
                        // Only the bare name is stored; for example, a picked path ending in
                        // grids\lat.dgf stores "lat.dgf". A null path clears the name.
                        GridDatumInfo.LatitudeShiftGridFileName = (filePath == null)
                            ? null
                            : Path.GetFileName(filePath); ;
                        // The view parameter is raised along with the datum so the picker rebinds
                        // to a fresh object whose FilePath shows the new name.
                        RaisePropertyChanged(() => GridDatumInfo, () => LatitudeShiftGridFileViewParam);
                    }
                };
                return result;
            }
        }

        /// <summary>
        /// Same pattern as the latitude picker, but for the longitude shift grid name on
        /// GridDatumInfo.
        /// </summary>
        public FileDropViewParameter LongitudeShiftGridFileViewParam
        {
            get
            {
                var result = new FileDropViewParameter()
                {
                    InitialFolder = applicationState.GeodataFolder,
                    Caption = "Choose Longitude Shift Grid File",
                    FileTypes = new[]
                    {
                        new FileType("Datum Grid", new[] { "dgf" }),
                    },
                    FilePath = GridDatumInfo?.LongitudeShiftGridFileName,
                };
                result.FileChanged += filePath =>
                {
                    CaptureCoordinateSystemFile(CoordinateSystemFileTypes.LongitudeShiftGridFileName, filePath);
                    if (GridDatumInfo != null)
                    {
                        GridDatumInfo.LongitudeShiftGridFileName = (filePath == null)
                            ? null
                            : Path.GetFileName(filePath); ;
                        RaisePropertyChanged(() => GridDatumInfo, () => LongitudeShiftGridFileViewParam);
                    }
                };
                return result;
            }
        }

        /// <summary>
        /// Same pattern for the height shift grid name on GridDatumInfo.
        /// </summary>
        public FileDropViewParameter HeightShiftGridFileViewParam
        {
            get
            {
                var result = new FileDropViewParameter()
                {
                    InitialFolder = applicationState.GeodataFolder,
                    Caption = "Choose Height Shift Grid File",
                    FileTypes = new[]
                    {
                        new FileType("Datum Grid", new[] { "dgf" }),
                    },
                    FilePath = GridDatumInfo?.HeightShiftGridFileName,
                };
                result.FileChanged += filePath =>
                {
                    CaptureCoordinateSystemFile(CoordinateSystemFileTypes.HeightShiftGridFileName, filePath);
                    if (GridDatumInfo != null)
                    {
                        GridDatumInfo.HeightShiftGridFileName = (filePath == null)
                            ? null
                            : Path.GetFileName(filePath); ;
                        RaisePropertyChanged(() => GridDatumInfo, () => HeightShiftGridFileViewParam);
                    }
                };
                return result;
            }

        }

        /// <summary>
        /// Zone pickers follow the grid datum pattern but write to ZoneInfo, the editable zone
        /// clone, so choosing a file can make SelectedZone stop matching the library zone.
        /// </summary>
        public FileDropViewParameter ZoneNorthGridFileViewParam
        {
            get
            {
                var result = new FileDropViewParameter()
                {
                    InitialFolder = applicationState.GeodataFolder,
                    Caption = "Choose North Grid File",
                    FileTypes = new[]
                    {
                        new FileType("Grid File", new[] { "pgf" }),
                    },
                    FilePath = ZoneInfo?.NorthGridFileName,
                };
                result.FileChanged += filePath =>
                {
                    CaptureCoordinateSystemFile(CoordinateSystemFileTypes.ZoneNorthGridFileName, filePath);
                    if (ZoneInfo != null)
                    {
                        ZoneInfo.NorthGridFileName = (filePath == null)
                            ? null
                            : Path.GetFileName(filePath); ;
                        RaisePropertyChanged(() => ZoneInfo, () => ZoneNorthGridFileViewParam);
                    }
                };
                return result;
            }
        }

        /// <summary>
        /// Same pattern for ZoneInfo.EastGridFileName, limited to pgf files.
        /// </summary>
        public FileDropViewParameter ZoneEastGridFileViewParam
        {
            get
            {
                var result = new FileDropViewParameter()
                {
                    InitialFolder = applicationState.GeodataFolder,
                    Caption = "Choose East Grid File",
                    FileTypes = new[]
                    {
                        new FileType("Grid File", new[] { "pgf" }),
                    },
                    FilePath = ZoneInfo?.EastGridFileName,
                };
                result.FileChanged += filePath =>
                {
                    CaptureCoordinateSystemFile(CoordinateSystemFileTypes.ZoneEastGridFileName, filePath);
                    if (ZoneInfo != null)
                    {
                        ZoneInfo.EastGridFileName = (filePath == null)
                            ? null
                            : Path.GetFileName(filePath); ;
                        RaisePropertyChanged(() => ZoneInfo, () => ZoneEastGridFileViewParam);
                    }
                };
                return result;
            }
        }

        /// <summary>
        /// Same pattern for ZoneInfo.GridFileName, limited to pjg files.
        /// </summary>
        public FileDropViewParameter ZoneGridFileViewParam
        {
            get
            {
                var result = new FileDropViewParameter()
                {
                    InitialFolder = applicationState.GeodataFolder,
                    Caption = "Choose Grid File",
                    FileTypes = new[]
                    {
                        new FileType("Grid File", new[] { "pjg" }),
                    },
                    FilePath = ZoneInfo?.GridFileName,
                };
                result.FileChanged += filePath =>
                {
                    CaptureCoordinateSystemFile(CoordinateSystemFileTypes.ZoneGridFileName, filePath);
                    if (ZoneInfo != null)
                    {
                        ZoneInfo.GridFileName = (filePath == null)
                            ? null
                            : Path.GetFileName(filePath); ;
                        RaisePropertyChanged(() => ZoneInfo, () => ZoneGridFileViewParam);
                    }
                };
                return result;
            }

        }


        /// <summary>
        /// Same pattern for ZoneInfo.ShiftGridFileName, limited to sgf files.
        /// </summary>
        public FileDropViewParameter ZoneShiftGridFileViewParam
        {
            get
            {
                var result = new FileDropViewParameter()
                {
                    InitialFolder = applicationState.GeodataFolder,
                    Caption = "Choose Shift Grid File",
                    FileTypes = new[]
                    {
                        new FileType("Shift Grid File", new[] { "sgf" }),
                    },
                    FilePath = ZoneInfo?.ShiftGridFileName,
                };
                result.FileChanged += filePath =>
                {
                    CaptureCoordinateSystemFile(CoordinateSystemFileTypes.ZoneShiftGridFileName, filePath);
                    if (ZoneInfo != null)
                    {
                        ZoneInfo.ShiftGridFileName = (filePath == null)
                            ? null
                            : Path.GetFileName(filePath); ;
                        RaisePropertyChanged(() => ZoneInfo, () => ZoneShiftGridFileViewParam);
                    }
                };
                return result;
            }
        }

        /// <summary>
        /// Same pattern for ZoneInfo.SnakeGridFileName, limited to dat files.
        /// </summary>
        public FileDropViewParameter ZoneSnakeGridFileViewParam
        {
            get
            {
                var result = new FileDropViewParameter()
                {
                    InitialFolder = applicationState.GeodataFolder,
                    Caption = "Choose Snake Grid File",
                    FileTypes = new[]
                    {
                        new FileType("Snake Grid File", new[] { "dat" }),
                    },
                    FilePath = ZoneInfo?.SnakeGridFileName,
                };
                result.FileChanged += filePath =>
                {
                    CaptureCoordinateSystemFile(CoordinateSystemFileTypes.ZoneSnakeGridFileName, filePath);
                    if (ZoneInfo != null)
                    {
                        ZoneInfo.SnakeGridFileName = (filePath == null)
                            ? null
                            : Path.GetFileName(filePath); ;
                        RaisePropertyChanged(() => ZoneInfo, () => ZoneSnakeGridFileViewParam);
                    }
                };
                return result;
            }
        }

        /// <summary>
        /// Same pattern for RtcmDatumInfo.RtdFileName; nothing is stored when the datum is not an
        /// RTCM datum.
        /// </summary>
        public FileDropViewParameter RtdFileViewParam
        {
            get
            {
                var result = new FileDropViewParameter()
                {
                    InitialFolder = applicationState.GeodataFolder,
                    Caption = "Choose Rtd File",
                    FileTypes = new[]
                    {
                        new FileType("Rtd", new[] { "rtd" })
                    },
                    FilePath = RtcmDatumInfo?.RtdFileName,
                };
                result.FileChanged += filePath =>
                {
                    CaptureCoordinateSystemFile(CoordinateSystemFileTypes.RtdFileName, filePath);
                    if (RtcmDatumInfo != null)
                    {
                        RtcmDatumInfo.RtdFileName = (filePath == null)
                            ? null
                            : Path.GetFileName(filePath); ;
                        RaisePropertyChanged(() => RtcmDatumInfo, () => RtdFileViewParam);
                    }
                };
                return result;
            }
        }

        /// <summary>
        /// The geoid picker accepts several grid formats and, unlike the other pickers, replaces
        /// GeoidInfo outright instead of editing a field on it.
        /// </summary>
        public FileDropViewParameter GeoidFileViewParam
        {
            get
            {
                var result = new FileDropViewParameter()
                {
                    InitialFolder = applicationState.GeodataFolder,
                    Caption = "Choose Geoid",
                    FileTypes = new[]
                    {
                        new FileType("Ggf", new[] { "ggf" }),
                        new FileType("Dgf", new[] { "dgf" }),
                        new FileType("Mrp", new[] { "mrp" }),
                        new FileType("Pgf", new[] { "pgf" }),
                        new FileType("Pjg", new[] { "pjg" }),
                        new FileType("Sgf", new[] { "sgf" }),
                    },
                    FilePath = GeoidInfo?.GeoidFileName
                };
                result.FileChanged += filePath =>
                {
                    CaptureCoordinateSystemFile(CoordinateSystemFileTypes.GeoidFileName, filePath);
                    if (filePath == null)
                    {
                        // Clearing the file sets GeoidInfo to null, and its setter then demotes
                        // any geoid-based vertical adjustment to the plain variant.
                        GeoidInfo = null;
                    }
                    else
                    {
                        // A picked file becomes a new geoid named "Custom"; because the name is
                        // non-empty, the GeoidInfo setter promotes the vertical adjustment to its
                        // geoid variant.
                        GeoidInfo = new GeoidX()
                        {
                            GeoidName = "Custom",
                            GeoidFileName = Path.GetFileName(filePath),
                        };
                    }
                };
                return result;
            }

        }

        #endregion

        #region Map Properties

        public bool UseMapFilter
        {
            get
            {
                return useMapFilter;
            }
            set
            {
                // Toggling the filter restarts the shared timer with a short interval, so the
                // refresh follows almost at once but still runs from the timer.
                if (SetValue(ref useMapFilter, value, () => UseMapFilter))
                {
                    latentRefreshTimer.Stop();
                    latentRefreshTimer.Interval = TimeSpan.FromMilliseconds(20);
                    latentRefreshTimer.Start();
                }
            }
        }

        /// <summary>
        /// The viewport is always recorded first; a refresh is scheduled only when the map is
        /// zoomed in and MapLocationHasChanged reports a move.
        /// </summary>
        internal void OnViewportChanged(Location topLeft, Location bottomRight, double zoomLevel)
        {
            SetMapSituation(topLeft, bottomRight, zoomLevel);
            if (MapIsZoomed)
            {
                if (MapLocationHasChanged(zoomLevel, topLeft, bottomRight))
                {
                    latentRefreshTimer.Stop();
                    // The longer interval lets a pan or zoom gesture settle, so a series of
                    // viewport events leads to a single refresh.
                    latentRefreshTimer.Interval = TimeSpan.FromMilliseconds(1500);
                    latentRefreshTimer.Start();
                }
            }
        }

        internal Size MapRenderSize { get; set; }

        public MapSituation MapSituation { get; set; }
        /// <summary>
        /// MapSituation must already be set, since its properties are written directly.
        /// </summary>
        internal void SetMapSituation(Location topLeft, Location bottomRight, double zoomLevel)
        {
            // The box is ordered west, south, east, north; for example, a top left of (10 N, 5 E)
            // and a bottom right of (8 N, 7 E) give [5, 8, 7, 10].
            MapSituation.BBox = new[] { topLeft.Longitude, bottomRight.Latitude, bottomRight.Longitude, topLeft.Latitude };
            MapSituation.ZoomLevel = zoomLevel;
            // MapIsZoomed is computed from ZoomLevel, so it is raised here to keep its bindings
            // current.
            RaisePropertyChanged(() => MapIsZoomed);
        }




        public double MapZoomLevel
        {
            get
            {
                return mapZoomLevel;
            }
            set
            {
                SetValue(ref mapZoomLevel, value, () => MapZoomLevel);
            }
        }

        public Location MapCenter
        {
            get
            {
                return mapCenter;
            }
            set
            {
                SetValue(ref mapCenter, value, () => MapCenter);
            }
        }

        /// <summary>
        /// A null MapSituation makes the lifted comparison false, and zoom level 1 itself also
        /// counts as not zoomed.
        /// </summary>
        public bool MapIsZoomed => MapSituation?.ZoomLevel > 1;

        #endregion

        #region Measurement Specific Properties

        /// <summary>
        /// Each read returns a new UnitSymbols, so callers can change theirs without affecting
        /// other formatters. NaN is shown as "?".
        /// </summary>
        public UnitSymbols DistanceSymbols
        {
            get
            {
                return new UnitSymbols()
                {
                    InchSymbolPlacement = InchSymbolPlacement.UnitSymbolOnRight,
                    SeparatorBetweenFeetAndInches = " ",
                    Foot = "ift",
                    USSurveyFoot = "sft",
                    NaN = "?",
                    Zero = "0",
                };
            }
        }

        /// <summary>
        /// Same symbol settings as DistanceSymbols, exposed separately for height formatting.
        /// </summary>
        public UnitSymbols HeightSymbols
        {
            get
            {
                return new UnitSymbols()
                {
                    InchSymbolPlacement = InchSymbolPlacement.UnitSymbolOnRight,
                    SeparatorBetweenFeetAndInches = " ",
                    Foot = "ift",
                    USSurveyFoot = "sft",
                    NaN = "?",
                    Zero = "0",
                };
            }
        }

        /// <summary>
        /// With an empty separator the degree sign sits right against the number, as in 45°.
        /// </summary>
        public UnitSymbols AngleSymbols
        {
            get
            {
                return new UnitSymbols()
                {
                    SeparatorBetweenNumberAndUnitSymbol = string.Empty,
                    Degree = "°",
                    NaN = "?",
                    Zero = "0",
                };
            }
        }

        #endregion

    }
}
