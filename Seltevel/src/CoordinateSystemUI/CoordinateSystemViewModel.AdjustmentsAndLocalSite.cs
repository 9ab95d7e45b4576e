/*
 * Exposes bindable properties for a coordinate system editor: the remaining zone projection
 * parameters, the horizontal and vertical adjustment settings, and the local site parameters.
 * Setters check input with Validate against a range, then either write into the shared ZoneInfo
 * model (angles converted to radians, NaN stored as null) or store into a backing field through
 * SetValue. Dependent flag properties are raised so bindings re-read them. Selection properties
 * keep only the enum key in a field and look up the matching dictionary entry on read. Several
 * local site setters start background tasks that fetch the current coordinate system id and
 * recompute the ground scale factor, north/east deltas or transformed coordinates, tracking that
 * work in GroundScaleFactorComputeProgress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Seltevel.Common;
using Seltevel.Jobs.JobXMLSchema;
using Fusion;
using Brimeto.Coordinates.Model;

namespace Seltevel.CoordinateSystemUI
{
    public partial class CoordinateSystemViewModel : WindowViewModel
    {
        /// <summary>
        /// Reads ZoneInfo.SouthParallel, which is held in radians, and returns NullAngle when
        /// ZoneInfo or the value is missing. The setter accepts latitudes within ±MaxLat, and a NaN
        /// angle clears the stored value to null. When ZoneInfo is null the value is not stored and
        /// no change is raised.
        /// </summary>
        public Angle ZoneParallel2
        {
            get
            {
                return ZoneInfo?.SouthParallel != null ? Angle.From(ZoneInfo.SouthParallel.Value, AngleUnit.eRadians) : NullAngle;
            }
            set
            {
                // Validate is called before the ZoneInfo null check, so the input is checked
                // whether or not it can be stored.
                Validate(value, -MaxLat, MaxLat, LatitudeFormatter);
                if (ZoneInfo != null)
                {
                    ZoneInfo.SouthParallel = Angle.IsNaN(value) ? ((double?)null) : value.To(AngleUnit.eRadians);
                    RaisePropertyChanged("ZoneParallel2");
                }
            }
        }

        /// <summary>
        /// Falls back to the enum's default value when there is no ZoneInfo. The setter also raises
        /// ZoneOriginLongitude, so bindings on that property re-read it after the system changes.
        /// </summary>
        public ZoneDenmarkSystem ZoneDenmarkSystem
        {
            get
            {
                return ZoneInfo?.DenmarkSystem ?? default(ZoneDenmarkSystem);
            }
            set
            {
                if (ZoneInfo != null)
                {
                    ZoneInfo.DenmarkSystem = value;
                    RaisePropertyChanged("ZoneDenmarkSystem", "ZoneOriginLongitude");
                }
            }
        }

        /// <summary>
        /// Follows the same pattern as ZoneParallel2, but checks against the longitude range
        /// ±MaxLon. The value is kept in radians on ZoneInfo.FerroConstant, and NaN clears it to
        /// null.
        /// </summary>
        public Angle ZoneFerroConstant
        {
            get
            {
                return ZoneInfo?.FerroConstant != null ? Angle.From(ZoneInfo.FerroConstant.Value, AngleUnit.eRadians) : NullAngle;
            }
            set
            {
                Validate(value, -MaxLon, MaxLon, LongitudeFormatter);
                if (ZoneInfo != null)
                {
                    ZoneInfo.FerroConstant = Angle.IsNaN(value) ? ((double?)null) : value.To(AngleUnit.eRadians);
                    RaisePropertyChanged("ZoneFerroConstant");
                }
            }
        }

        /// <summary>
        /// The label table is shared from CoordinateSystemLabels and is not copied here.
        /// </summary>
        public Dictionary<horizAdjType, string> HorizontalAdjustmentTypes => CoordinateSystemLabels.HorizontalAdjustmentTypes;

        /// <summary>
        /// Single requires exactly one dictionary entry whose key equals the stored field, and it
        /// throws InvalidOperationException if there is none. Only the key of the assigned pair is
        /// kept. IsPlaneHorizontalAdjustment is raised only when SetValue reports a change.
        /// </summary>
        public KeyValuePair<horizAdjType, string> SelectedHorizontalAdjustmentType
        {
            get { return HorizontalAdjustmentTypes.Single(tt => tt.Key == selectedHorizontalAdjustmentType); }
            set
            {
                if (SetValue(ref selectedHorizontalAdjustmentType, value.Key, "SelectedHorizontalAdjustmentType"))
                RaisePropertyChanged("IsPlaneHorizontalAdjustment");
            }
        }

        public bool IsPlaneHorizontalAdjustment { get { return SelectedHorizontalAdjustmentType.Key == horizAdjType.PlaneAdjustment; } }

        /// <summary>
        /// The accepted range is 0.01 to 100. For example, 0.5 passes the range check and 0.005
        /// falls below it. The value lives in a backing field, not on ZoneInfo.
        /// </summary>
        public double ZoneHorizontalAdjustmentScale
        {
            get { return zoneHorizontalAdjustmentScale; }
            set
            {
                Validate(value, 0.01, 100d);
                SetValue(ref zoneHorizontalAdjustmentScale, value, "ZoneHorizontalAdjustmentScale");
            }
        }

        /// <summary>
        /// This and the next three properties share the ±MaxCoordinate range and
        /// CoordinateFormatter. They are stored in view-model fields rather than written through to
        /// ZoneInfo.
        /// </summary>
        public Length ZoneHorizontalAdjustmentOriginEast
        {
            get { return zoneHorizontalAdjustmentOriginEast; }
            set
            {
                Validate(value, -MaxCoordinate, MaxCoordinate, CoordinateFormatter);
                SetValue(ref zoneHorizontalAdjustmentOriginEast, value, "ZoneHorizontalAdjustmentOriginEast");
            }
        }

        public Length ZoneHorizontalAdjustmentOriginNorth
        {
            get { return zoneHorizontalAdjustmentOriginNorth; }
            set
            {
                Validate(value, -MaxCoordinate, MaxCoordinate, CoordinateFormatter);
                SetValue(ref zoneHorizontalAdjustmentOriginNorth, value, "ZoneHorizontalAdjustmentOriginNorth");
            }
        }

        public Length ZoneHorizontalAdjustmentTranslationEast
        {
            get { return zoneHorizontalAdjustmentTranslationEast; }
            set
            {
                Validate(value, -MaxCoordinate, MaxCoordinate, CoordinateFormatter);
                SetValue(ref zoneHorizontalAdjustmentTranslationEast, value, "ZoneHorizontalAdjustmentTranslationEast");
            }
        }

        public Length ZoneHorizontalAdjustmentTranslationNorth
        {
            get { return zoneHorizontalAdjustmentTranslationNorth; }
            set
            {
                Validate(value, -MaxCoordinate, MaxCoordinate, CoordinateFormatter);
                SetValue(ref zoneHorizontalAdjustmentTranslationNorth, value, "ZoneHorizontalAdjustmentTranslationNorth");
            }
        }

        public Angle ZoneHorizontalAdjustmentRotation
        {
            get { return zoneHorizontalAdjustmentRotation; }
            set
            {
                // The rotation is bounded by ±MaxBearing and displayed with RotationFormatter.
                Validate(value, -MaxBearing, MaxBearing, RotationFormatter);
                SetValue(ref zoneHorizontalAdjustmentRotation, value, "ZoneHorizontalAdjustmentRotation");
            }
        }

        public Dictionary<VerticalAdjustmentType, string> VerticalAdjustmentTypes => CoordinateSystemLabels.VerticalAdjustmentTypes;

        /// <summary>
        /// Choosing None also sets GeoidInfo to null. All three vertical flags are raised together
        /// because each of them is derived from the selected key.
        /// </summary>
        public KeyValuePair<VerticalAdjustmentType, string> SelectedVerticalAdjustmentType
        {
            get { return VerticalAdjustmentTypes.Single(tt => tt.Key == selectedVerticalAdjustmentType); }
            set
            {
                if (SetValue(ref selectedVerticalAdjustmentType, value.Key, "SelectedVerticalAdjustmentType"))
                {
                    if (value.Key == VerticalAdjustmentType.None)
                        GeoidInfo = null;
                    RaisePropertyChanged("IsConstantAdjustmentVerticalAdjustment", "IsInclinedPlaneVerticalAdjustment", "IsGeoidModelVerticalAdjustment");
                }
            }
        }

        /// <summary>
        /// True for four types: ConstantAdjustment, InclinedPlane, GeoidConstant and
        /// GeoidInclinedPlane. For example, InclinedPlane makes this flag and
        /// IsInclinedPlaneVerticalAdjustment both true, while GeoidModel makes only
        /// IsGeoidModelVerticalAdjustment true.
        /// </summary>
        public bool IsConstantAdjustmentVerticalAdjustment { get { return SelectedVerticalAdjustmentType.Key == VerticalAdjustmentType.ConstantAdjustment || SelectedVerticalAdjustmentType.Key == VerticalAdjustmentType.InclinedPlane || SelectedVerticalAdjustmentType.Key == VerticalAdjustmentType.GeoidConstant || SelectedVerticalAdjustmentType.Key == VerticalAdjustmentType.GeoidInclinedPlane; } }

        /// <summary>
        /// True only for the two inclined-plane types, with or without a geoid.
        /// </summary>
        public bool IsInclinedPlaneVerticalAdjustment { get { return SelectedVerticalAdjustmentType.Key == VerticalAdjustmentType.InclinedPlane || SelectedVerticalAdjustmentType.Key == VerticalAdjustmentType.GeoidInclinedPlane; } }

        /// <summary>
        /// True for every type that includes a geoid: GeoidModel, GeoidConstant and
        /// GeoidInclinedPlane.
        /// </summary>
        public bool IsGeoidModelVerticalAdjustment { get { return SelectedVerticalAdjustmentType.Key == VerticalAdjustmentType.GeoidModel || SelectedVerticalAdjustmentType.Key == VerticalAdjustmentType.GeoidConstant || SelectedVerticalAdjustmentType.Key == VerticalAdjustmentType.GeoidInclinedPlane; } }

        /// <summary>
        /// The vertical adjustment origin uses the same coordinate range and formatter as the
        /// horizontal origin above.
        /// </summary>
        public Length ZoneVerticalAdjustmentOriginEast
        {
            get { return zoneVerticalAdjustmentOriginEast; }
            set
            {
                Validate(value, -MaxCoordinate, MaxCoordinate, CoordinateFormatter);
                SetValue(ref zoneVerticalAdjustmentOriginEast, value, "ZoneVerticalAdjustmentOriginEast");
            }
        }

        public Length ZoneVerticalAdjustmentOriginNorth
        {
            get { return zoneVerticalAdjustmentOriginNorth; }
            set
            {
                Validate(value, -MaxCoordinate, MaxCoordinate, CoordinateFormatter);
                SetValue(ref zoneVerticalAdjustmentOriginNorth, value, "ZoneVerticalAdjustmentOriginNorth");
            }
        }

        /// <summary>
        /// The raw text, including any unit suffix, is what gets stored. Only a copy with every
        /// "ppm" removed (case-insensitively) is passed to Validate with a range of ±1e12. For
        /// example, "12.5 PPM" is validated as "12.5 " while the field keeps "12.5 PPM".
        /// Regex.Replace throws ArgumentNullException on a null value.
        /// </summary>
        public string ZoneVerticalAdjustmentSlopeEastPpm
        {
            get { return zoneVerticalAdjustmentSlopeEastPpm; }
            set
            {
                var canParse = Regex.Replace(value, "ppm", string.Empty, RegexOptions.IgnoreCase);
                Validate(canParse, -1e+12, 1e+12, "ppm");
                if (SetValue(ref zoneVerticalAdjustmentSlopeEastPpm, value, "ZoneVerticalAdjustmentSlopeEastPpm"))
                    zoneVerticalAdjustmentSlopeEastPpm = value;
            }
        }

        /// <summary>
        /// Uses the same text handling as ZoneVerticalAdjustmentSlopeEastPpm, applied to the north
        /// slope.
        /// </summary>
        public string ZoneVerticalAdjustmentSlopeNorthPpm
        {
            get { return zoneVerticalAdjustmentSlopeNorthPpm; }
            set
            {
                var canParse = Regex.Replace(value, "ppm", string.Empty, RegexOptions.IgnoreCase);
                Validate(canParse, -1e+12, 1e+12, "ppm");
                if (SetValue(ref zoneVerticalAdjustmentSlopeNorthPpm, value, "ZoneVerticalAdjustmentSlopeNorthPpm"))
                    zoneVerticalAdjustmentSlopeNorthPpm = value;
            }
        }

        /// <summary>
        /// The constant vertical shift is bounded by ±One000 and displayed with HeightFormatter.
        /// </summary>
        public Length ZoneVerticalAdjustmentConstantAdjustment
        {
            get { return zoneVerticalAdjustmentConstantAdjustment; }
            set
            {
                Validate(value, -One000, One000, HeightFormatter);
                SetValue(ref zoneVerticalAdjustmentConstantAdjustment, value, "ZoneVerticalAdjustmentConstantAdjustment");
            }
        }

        /// <summary>
        /// When the datum type is NoDatum, only Grid is offered. Otherwise the shared label set is
        /// returned, which is also the case when DatumInfo is null, because the null-conditional
        /// result then does not equal NoDatum. The NoDatum case builds a new dictionary on each
        /// read.
        /// </summary>
        public Dictionary<localSiteType, string> LocalSiteTypes => DatumInfo?.DatumType == Brimeto.Coordinates.Model.DatumType.NoDatum ? new Dictionary<localSiteType, string> { [localSiteType.Grid] = "Grid" } : CoordinateSystemLabels.LocalSiteTypes;

        /// <summary>
        /// The stored key must be present in whatever LocalSiteTypes returns at read time,
        /// otherwise Single throws. The setter raises the three local site flags and HeightLabel,
        /// all of which depend on the selection.
        /// </summary>
        public KeyValuePair<localSiteType, string> SelectedLocalSiteType
        {
            get { return LocalSiteTypes.Single(tt => tt.Key == selectedLocalSiteType); }
            set
            {
                if (SetValue(ref selectedLocalSiteType, value.Key, "SelectedLocalSiteType"))
                {
                    RaisePropertyChanged("IsCalculatedGroundScaleFactor", "IsKeyInGroundScaleFactor", "IsGridLocalSite", "HeightLabel");
                }
            }
        }

        /// <summary>
        /// Builds a new two-entry dictionary on every read, so callers cannot change a shared
        /// instance.
        /// </summary>
        public Dictionary<EntryMethod, string> LocationTypes
        {
            get
            {
                return new Dictionary<EntryMethod, string>
                {
                    [EntryMethod.LLH] = "Local coords",
                    [EntryMethod.NEH] = "Grid coords"
                };
            }
        }

        /// <summary>
        /// Like the other selections, only the key is stored, and the pair is rebuilt through
        /// Single on each read. A change raises IsLLHLocationType.
        /// </summary>
        public KeyValuePair<EntryMethod, string> SelectedLocationType
        {
            get { return LocationTypes.Single(tt => tt.Key == selectedLocationType); }
            set
            {
                if (SetValue(ref selectedLocationType, value.Key, "SelectedLocationType"))
                {
                    RaisePropertyChanged("IsLLHLocationType");
                }
            }
        }

        public bool IsLLHLocationType
        {
            get { return SelectedLocationType.Key == EntryMethod.LLH; }
        }

        #region LocalSite View Model Props

        /// <summary>
        /// This flag and the next two read the backing field directly rather than going through
        /// SelectedLocalSiteType, so they do not depend on LocalSiteTypes containing the key.
        /// </summary>
        public bool IsCalculatedGroundScaleFactor
        {
            get
            {
                return selectedLocalSiteType == localSiteType.CalculatedGroundScaleFactor;
            }
        }

        public bool IsKeyInGroundScaleFactor
        {
            get
            {
                return selectedLocalSiteType == localSiteType.KeyedInGroundScaleFactor;
            }
        }

        public bool IsGridLocalSite
        {
            get
            {
                return selectedLocalSiteType == localSiteType.Grid;
            }
        }

        /// <summary>
        /// Shows "Project height" for a Grid local site and "Height" for every other type.
        /// </summary>
        public string HeightLabel { get { return SelectedLocalSiteType.Key == localSiteType.Grid ? "Project height" : "Height"; } }

        /// <summary>
        /// After a real change, the recompute starts only when the type is
        /// CalculatedGroundScaleFactor and latitude, longitude and height are all non-NaN. The
        /// setter returns at once. A thread-pool task then gets the coordinate system id,
        /// recomputes the ground scale factor, and afterwards recomputes the north/east deltas
        /// before disposing and clearing the progress object.
        /// </summary>
        public Angle ZoneLocalSiteParametersLocationLatitude
        {
            get { return zoneLocalSiteParametersLocationLatitude; }
            set
            {
                Validate(value, -MaxLat, MaxLat, LatitudeFormatter);
                if (SetValue(ref zoneLocalSiteParametersLocationLatitude, value, nameof(ZoneLocalSiteParametersLocationLatitude)))
                {
                    if (SelectedLocalSiteType.Key == localSiteType.CalculatedGroundScaleFactor && !Angle.IsNaN(ZoneLocalSiteParametersLocationLatitude) && !Angle.IsNaN(ZoneLocalSiteParametersLocationLongitude) && !Length.IsNaN(ZoneLocalSiteParametersLocationHeight))
                    {
                        // A fresh Progress is assigned before the task starts, so it is set while
                        // the computation is pending.
                        GroundScaleFactorComputeProgress = new Progress();
                        Task.Run(async () =>
                        {
                            string csId = await GetCurrentCoordinateSystemId();
                            // ContinueWith is given no continuation options, so the delta
                            // recompute runs after RecomputeLocalSiteGroundScaleFactor ends,
                            // whether that call succeeded or failed.
                            await RecomputeLocalSiteGroundScaleFactor(csId).ContinueWith(async t =>
                            {
                                await RecomputeLocalSiteNEDeltas(csId);
                                GroundScaleFactorComputeProgress?.Dispose();
                                GroundScaleFactorComputeProgress = null;
                            });
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same trigger condition and background sequence as the latitude setter, because
        /// the ground scale factor depends on all three location inputs.
        /// </summary>
        public Angle ZoneLocalSiteParametersLocationLongitude
        {
            get { return zoneLocalSiteParametersLocationLongitude; }
            set
            {
                Validate(value, -MaxLon, MaxLon, LongitudeFormatter);
                if (SetValue(ref zoneLocalSiteParametersLocationLongitude, value, nameof(ZoneLocalSiteParametersLocationLongitude)))
                {
                    if (SelectedLocalSiteType.Key == localSiteType.CalculatedGroundScaleFactor && !Angle.IsNaN(ZoneLocalSiteParametersLocationLatitude) && !Angle.IsNaN(ZoneLocalSiteParametersLocationLongitude) && !Length.IsNaN(ZoneLocalSiteParametersLocationHeight))
                    {
                        GroundScaleFactorComputeProgress = new Progress();
                        Task.Run(async () =>
                        {
                            string csId = await GetCurrentCoordinateSystemId();
                            await RecomputeLocalSiteGroundScaleFactor(csId).ContinueWith(async t =>
                            {
                                await RecomputeLocalSiteNEDeltas(csId);
                                GroundScaleFactorComputeProgress?.Dispose();
                                GroundScaleFactorComputeProgress = null;
                            });
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Once the easting is also known (non-NaN), a new Progress is assigned and
        /// TransformLocalSiteNEE runs in the background with the coordinate system id and that
        /// progress object.
        /// </summary>
        public Length ZoneLocalSiteParametersLocationNorthing
        {
            get { return zoneLocalSiteParametersLocationNorthing; }
            set
            {
                Validate(value, -MaxCoordinate, MaxCoordinate, CoordinateFormatter);
                if (SetValue(ref zoneLocalSiteParametersLocationNorthing, value, nameof(ZoneLocalSiteParametersLocationNorthing)))
                {
                    if (!Length.IsNaN(ZoneLocalSiteParametersLocationEasting))
                    {
                        GroundScaleFactorComputeProgress = new Progress();
                        Task.Run(async () =>
                        {
                            string csId = await GetCurrentCoordinateSystemId();
                            await TransformLocalSiteNEE(csId, GroundScaleFactorComputeProgress);
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors the northing setter, firing once the northing is non-NaN. It passes whatever
        /// instance GroundScaleFactorComputeProgress holds when the task runs.
        /// </summary>
        public Length ZoneLocalSiteParametersLocationEasting
        {
            get { return zoneLocalSiteParametersLocationEasting; }
            set
            {
                Validate(value, -MaxCoordinate, MaxCoordinate, CoordinateFormatter);
                if (SetValue(ref zoneLocalSiteParametersLocationEasting, value, nameof(ZoneLocalSiteParametersLocationEasting)))
                {
                    if (!Length.IsNaN(ZoneLocalSiteParametersLocationNorthing))
                    {
                        Task.Run(async () =>
                        {
                            string csId = await GetCurrentCoordinateSystemId();
                            await TransformLocalSiteNEE(csId, GroundScaleFactorComputeProgress);
                        });
                    }
                }
            }
        }

        /// <summary>
        /// The trigger here depends only on the elevation itself being non-NaN. The same
        /// TransformLocalSiteNEE call is then started in the background.
        /// </summary>
        public Length ZoneLocalSiteParametersLocationElevation
        {
            get { return zoneLocalSiteParametersLocationElevation; }
            set
            {
                Validate(value, -MaxCoordinate, MaxCoordinate, CoordinateFormatter);
                if (SetValue(ref zoneLocalSiteParametersLocationElevation, value, nameof(ZoneLocalSiteParametersLocationElevation)))
                {
                    if (!Length.IsNaN(ZoneLocalSiteParametersLocationElevation))
                    {
                        Task.Run(async () =>
                        {
                            string csId = await GetCurrentCoordinateSystemId();
                            await TransformLocalSiteNEE(csId, GroundScaleFactorComputeProgress);
                        });
                    }
                }
            }
        }

        /// <summary>
        /// The height is bounded by Constants.MinProjHeight and Constants.MaxProjHeight rather than
        /// the coordinate range. It uses the same calculated-ground-scale-factor trigger as
        /// latitude and longitude.
        /// </summary>
        public Length ZoneLocalSiteParametersLocationHeight
        {
            get { return zoneLocalSiteParametersLocationHeight; }
            set
            {
                Validate(value, Constants.MinProjHeight, Constants.MaxProjHeight, HeightFormatter);
                if (SetValue(ref zoneLocalSiteParametersLocationHeight, value, nameof(ZoneLocalSiteParametersLocationHeight)))
                {
                    if (SelectedLocalSiteType.Key == localSiteType.CalculatedGroundScaleFactor && !Angle.IsNaN(ZoneLocalSiteParametersLocationLatitude) && !Angle.IsNaN(ZoneLocalSiteParametersLocationLongitude) && !Length.IsNaN(ZoneLocalSiteParametersLocationHeight))
                    {
                        GroundScaleFactorComputeProgress = new Progress();
                        Task.Run(async () =>
                        {
                            string csId = await GetCurrentCoordinateSystemId();
                            await RecomputeLocalSiteGroundScaleFactor(csId).ContinueWith(async t =>
                            {
                                await RecomputeLocalSiteNEDeltas(csId);
                                GroundScaleFactorComputeProgress?.Dispose();
                                GroundScaleFactorComputeProgress = null;
                            });
                        });
                    }
                }
            }
        }

        /// <summary>
        /// This offset and the easting offset are only validated and stored, and they start no
        /// recompute.
        /// </summary>
        public Length ZoneLocalSiteParametersNorthingOffset
        {
            get { return zoneLocalSiteParametersNorthingOffset; }
            set
            {
                Validate(value, -MaxCoordinate, MaxCoordinate, CoordinateFormatter);
                SetValue(ref zoneLocalSiteParametersNorthingOffset, value, nameof(ZoneLocalSiteParametersNorthingOffset));
            }
        }

        public Length ZoneLocalSiteParametersEastingOffset
        {
            get { return zoneLocalSiteParametersEastingOffset; }
            set
            {
                Validate(value, -MaxCoordinate, MaxCoordinate, CoordinateFormatter);
                SetValue(ref zoneLocalSiteParametersEastingOffset, value, nameof(ZoneLocalSiteParametersEastingOffset));
            }
        }

        /// <summary>
        /// The accepted range is 0.75 to 1.25. For example, 1.0002 passes and 1.3 falls outside. On
        /// a change with the calculated type selected, only the north/east deltas are recomputed,
        /// not the factor itself.
        /// </summary>
        public double ZoneLocalSiteParametersGroundScalefactor
        {
            get { return zoneLocalSiteParametersGroundScalefactor; }
            set
            {
                Validate(value, 0.75, 1.25);
                if (SetValue(ref zoneLocalSiteParametersGroundScalefactor, value, nameof(ZoneLocalSiteParametersGroundScalefactor)))
                {
                    if (SelectedLocalSiteType.Key == localSiteType.CalculatedGroundScaleFactor)
                    {
                        Task.Run(async () =>
                        {
                            string csId = await GetCurrentCoordinateSystemId();
                            await RecomputeLocalSiteNEDeltas(csId);
                        });
                    }
                }
            }
        }

        #endregion LocalSite View Model Props

        /// <summary>
        /// True only when ZoneInfo exists and its zone type is Polar.
        /// </summary>
        public bool ZoneIsPolarStereographic => ZoneInfo?.ZoneType == Brimeto.Coordinates.Model.ZoneType.Polar;
        /// <summary>
        /// For a Polar zone, ZoneSystemId 568 gives "UPS north" and 566 gives "UPS south". Any
        /// other id, a non-polar zone, or a null ZoneInfo gives an empty string.
        /// </summary>
        public string PolarZoneName
        {
            get
            {
                if (ZoneInfo?.ZoneType == Brimeto.Coordinates.Model.ZoneType.Polar)
                {
                    if (ZoneInfo?.ZoneSystemId == 568)
                    {
                        return "UPS north";
                    }
                    else if (ZoneInfo?.ZoneSystemId == 566)
                    {
                        return "UPS south";
                    }
                }
                return string.Empty;
            }
        }
        /// <summary>
        /// Each of these flags compares ZoneInfo.ZoneType with one enum member. A null ZoneInfo
        /// yields null, which equals no member, so every flag is false.
        /// </summary>
        public bool ZoneIsNoProjection => ZoneInfo?.ZoneType == Brimeto.Coordinates.Model.ZoneType.NoProjection;
        public bool ZoneIsPlaneZone => ZoneInfo?.ZoneType == Brimeto.Coordinates.Model.ZoneType.PlaneZone;
        public bool ZoneIsSnakeGrid => ZoneInfo?.ZoneType == Brimeto.Coordinates.Model.ZoneType.Snake;
        public bool ZoneIsUKNationalGrid => ZoneInfo?.ZoneType == Brimeto.Coordinates.Model.ZoneType.UKNationalGrid;
        public bool ZoneIsProjectionGrid => ZoneInfo?.ZoneType == Brimeto.Coordinates.Model.ZoneType.ProjectionGrid;
        public bool ZoneIsDenmark => ZoneInfo?.ZoneType == Brimeto.Coordinates.Model.ZoneType.Denmark;
        public bool ZoneIsKrovak => ZoneInfo?.ZoneType == Brimeto.Coordinates.Model.ZoneType.Krovak;
        public bool ZoneIsObliqueMercator => ZoneInfo?.ZoneType == Brimeto.Coordinates.Model.ZoneType.ObliqueMercator;
        public bool ZoneIsLambert1Parallel => ZoneInfo?.ZoneType == Brimeto.Coordinates.Model.ZoneType.Lambert1Parellel;
    }
}
