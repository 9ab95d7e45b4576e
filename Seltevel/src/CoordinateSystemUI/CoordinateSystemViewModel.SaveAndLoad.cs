/*
 * Edits, validates and saves a coordinate system definition, and loads its starting state from a
 * job XML. Initialize starts DoInit on a background task when InitialJXL is set, and the Init and
 * Load helpers copy model values into editable view-model properties. Two task fields,
 * computeGroundScaleFactorTask and computingNEDeltasTask, hold background service calls that
 * recompute local-site values. Save runs its checks in a fixed order, awaits both tasks, then
 * builds the result from clones of the zone, datum and geoid and closes the window with it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.XPath;
using Seltevel.Common;
using Seltevel.Jobs.JobXMLSchema;
using Fusion;
using Brimeto.Coordinates.Model;
using DatumType = Brimeto.Coordinates.Model.DatumType;
using CoordinateSystem = Brimeto.Coordinates.Model.CoordinateSystem;

namespace Seltevel.CoordinateSystemUI
{
    public partial class CoordinateSystemViewModel : WindowViewModel
    {
        /// <summary>
        /// Shows the seven-parameter scale as its parts-per-million offset from 1, e.g. a scale of
        /// 1.0000025 gives (1.0000025 - 1) * 1000000 = 2.5.
        /// </summary>
        public double? DatumScalePpm
        {
            get
            {
                // The null-conditional yields null when the current datum is not seven-parameter,
                // and a scale equal to MISSING_VALUE is also treated as absent.
                var scale = SevenParameterDatumInfo?.Scale != null && !Double.IsEqual(SevenParameterDatumInfo.Scale, MISSING_VALUE) ? SevenParameterDatumInfo.Scale : (double?)null;
                if(scale != null)
                {
                    // Rounding to 8 decimal places trims binary floating-point residue from the
                    // subtraction and multiply.
                    return Math.Round((scale.Value - 1) * 1000000, 8);
                }
                return null;
            }
            set
            {
                // The value is checked against the ±1000 ppm range before anything is written to
                // the model.
                Validate(value, -1000.0, 1000.0);
                if(SevenParameterDatumInfo != null && value != null)
                {
                    // Inverse of the getter: 2.5 ppm gives 1 + 2.5 / 1000000 = 1.0000025. A null
                    // value, or a datum that is not seven-parameter, changes nothing and raises no
                    // notification.
                    SevenParameterDatumInfo.Scale = 1 + value.Value / 1000000;
                    RaisePropertyChanged(nameof(DatumScalePpm));
                    // CanReverseDatumParams is notified as well, so bindings re-read it after the
                    // scale changes.
                    RaisePropertyChanged(nameof(CanReverseDatumParams));
                }
            }
        }

        /// <summary>
        /// The as cast yields null whenever the current datum is of another kind, and RtcmDatumInfo
        /// below works the same way.
        /// </summary>
        public GridDatumInfo GridDatumInfo
        {
            get { return datumInfo as GridDatumInfo; }
        }

        public RtcmDatumInfo RtcmDatumInfo
        {
            get { return datumInfo as RtcmDatumInfo; }
        }


        /// <summary>
        /// Each label dictionary is handed out directly from CoordinateSystemLabels on every read.
        /// </summary>
        public Dictionary<ZoneType, string> ZoneTypes
        {
            get
            {
                return CoordinateSystemLabels.ProjectionTypes;
            }
        }

        public Dictionary<DatumType, string> DatumTypes
        {
            get
            {
                return CoordinateSystemLabels.DatumTypes;
            }
        }
        
        public Dictionary<ZoneAzimuthType, string> AzimuthTypes
        {
            get
            {
                return CoordinateSystemLabels.AzimuthTypes;
            }
        }

        /// <summary>
        /// The getter finds the label pair whose key equals ZoneInfo.AzimuthType. When ZoneInfo is
        /// null or no key matches, SingleOrDefault returns the default pair, which has a default
        /// key and a null label. The setter dereferences ZoneInfo, so a zone must be loaded first.
        /// </summary>
        public KeyValuePair<ZoneAzimuthType, string> ZoneAzimuthType
        {
            get
            {
                return AzimuthTypes.SingleOrDefault(zz => zz.Key == ZoneInfo?.AzimuthType);
            }
            set
            {
                ZoneInfo.AzimuthType = value.Key;
            }
        }

        public Dictionary<ZoneOriginType, string> OriginTypes
        {
            get
            {
                return CoordinateSystemLabels.OriginTypes;
            }
        }

        /// <summary>
        /// Same lookup pattern as ZoneAzimuthType, applied to the zone's origin type.
        /// </summary>
        public KeyValuePair<ZoneOriginType, string> ZoneOriginType
        {
            get
            {
                return OriginTypes.SingleOrDefault(zz => zz.Key == ZoneInfo?.OriginType);
            }
            set
            {
                ZoneInfo.OriginType = value.Key;
            }
        }
        
        /// <summary>
        /// Lists every ZoneDenmarkSystem value except None, which Save rejects for Denmark zones.
        /// </summary>
        public IEnumerable<ZoneDenmarkSystem> DenmarkSystemTypes
        {
            get
            {
                return Enum.GetValues(typeof(ZoneDenmarkSystem))
                    .OfType<ZoneDenmarkSystem>()
                    .Except(new[] { ZoneDenmarkSystem.None });
            }
        }

        /// <summary>
        /// Each check below shows a dialog and returns on the first failure, leaving the window
        /// open. The three Save helpers run only after the zone and datum checks pass, and each
        /// runs only if the one before it succeeded.
        /// </summary>
        [CommandHandler(MeasurePerformance = false)]
        public async Task Save()
        {
            if (ZoneInfo != null && !ZoneInfo.IsValid)
            {
                Host.UI.ShowMessageDialog(
                    "The custom projection is invalid. Please review the parameters.", 
                    "Invalid Projection");
                return;
            }

            // A Plane zone needs both origin elevation and origin height, and a NaN length counts
            // as not entered.
            if (ZoneInfo != null && ZoneIsPlaneZone &&
                (Length.IsNaN(ProjectionOriginElevation) || Length.IsNaN(ProjectionOriginHeight)))
            {
                Host.UI.ShowMessageDialog(
                    "The custom Plane projection is invalid. Please review the parameters.",
                    "Invalid Projection");
                return;
            }

            if (ZoneInfo != null && ZoneIsDenmark && ZoneDenmarkSystem == ZoneDenmarkSystem.None)
            {
                Host.UI.ShowMessageDialog(
                    "Please select a valid Denmark system.",
                    "Invalid Projection");
                return;
            }

            if (DatumInfo != null && !DatumInfo.IsValid)
            {
                Host.UI.ShowMessageDialog(
                    "The custom datum is invalid. Please review the parameters.", 
                    "Invalid Datum");
                return;
            }

            if (!SaveHorizontalAdjustment())
            {
                Host.UI.ShowMessageDialog(
                    "The horizontal adjustment is invalid. Please review the parameters.", 
                    "Invalid Horizontal Adjustment");
                return;
            }

            if (!SaveVerticalAdjustment())
            {
                Host.UI.ShowMessageDialog(
                    "The vertical adjustment is invalid. Please review the parameters.", 
                    "Invalid Vertical Adjustment");
                return;
            }

            if (!SaveLocalSite())
            {
                Host.UI.ShowMessageDialog(
                    "The local site is invalid. Please review the parameters.", 
                    "Invalid Local Site");
                return;
            }


            // The result stays null if the awaits or the build throw, so the window then closes
            // with null.
            CoordinateSystemDefinition result = null;

            try
            {
                // Awaiting both tasks makes sure the ground scale factor and northing/easting
                // deltas written by the background tasks are in place before
                // GetCoordinateSystemDefinition reads them.
                await computeGroundScaleFactorTask;
                await computingNEDeltasTask;

                result = GetCoordinateSystemDefinition();
            }
            catch (Exception ex)
            {
                log.Error("Failed to save coordinate system definition", ex);
            }
            finally
            {
                // Runs after both success and a logged exception, so once validation passes the
                // window always closes.
                Window.Close(result);
            }
        }

        /// <summary>
        /// Handles only Molodensky and SevenParameter datums, and any other type does nothing. Each
        /// branch notifies the properties whose values flip with the direction, and seven-parameter
        /// adds rotations and scale.
        /// </summary>
        [CommandHandler]
        public void ReverseDatumDirection()
        {
            // Inside this class DatumType names the selected-pair property, so the enum members
            // below are written with their full namespace.
            switch (DatumType.Key)
            {
                case Brimeto.Coordinates.Model.DatumType.Molodensky:
                    (datumInfo as MolodenskyDatumInfo).ReverseDirection();

                    RaisePropertyChanged(
                        nameof(DirectionIsLocalToWGS84),
                        nameof(TranslationX),
                        nameof(TranslationY),
                        nameof(TranslationZ));
                    break;
                    
                case Brimeto.Coordinates.Model.DatumType.SevenParameter:
                    (datumInfo as SevenParameterDatumInfo).ReverseDirection();

                    RaisePropertyChanged(
                        nameof(DirectionIsLocalToWGS84),
                        nameof(TranslationX),
                        nameof(TranslationY),
                        nameof(TranslationZ),
                        nameof(RotationX),
                        nameof(RotationY),
                        nameof(RotationZ),
                        nameof(DatumScalePpm));
                    break;
            }
        }

        /// <summary>
        /// Returns without waiting for DoInit. Without InitialJXL nothing is loaded and the busy
        /// flags are left untouched.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            if (InitialJXL != null)
            {
                IsInitializing = true;
                IsBusy = true;

                Task.Run(async () =>
                {
                    // The continuation runs whether DoInit succeeds or faults. It logs any fault,
                    // then clears both flags so the UI is not left busy.
                    await DoInit().ContinueWith(t =>
                    {
                        t.LogErrors(log, "CoordinateSystemViewModel.Initialize fault");

                        IsInitializing = false;
                        IsBusy = false;
                    });
                });
            }
        }

        /// <summary>
        /// An Undefined schema datum type leaves DatumInfo unchanged. Otherwise DatumInfo is always
        /// taken from cs, and the library datum is fetched only when cs.DatumSystemId is not -1.
        /// </summary>
        private async Task LoadDatumInfo(CoordinateSystem cs, datumType xsdDatumType)
        {
            if (xsdDatumType != datumType.Undefined)
            {
                if (-1 != cs.DatumSystemId)
                {
                    // SingleOrDefault gives null when no library datum has this id, and throws if
                    // more than one does.
                    var selectedDatum = Datums.SingleOrDefault(dd => dd.DatumSystemId == cs.DatumSystemId);
                    libraryDatumInfo = await coordinatesAPIClient.GetDatumAsync(selectedDatum);
                }

                DatumInfo = cs.DatumInfo;
            }
        }

        /// <summary>
        /// Falls back to the job XML's ProjectLocationHeight only when the loaded zone has no
        /// local-site height. The text is parsed in invariant culture as metres, and a missing,
        /// empty or unparsable value leaves the height as it is.
        /// </summary>
        private void LoadZoneLocationHeight(ZoneInfo zoneInfo)
        {
            if(ZoneInfo?.LocalSiteParameters?.LocationHeight == null)
            {
                var strHeight = InitialJXL.XPathSelectElement(@"JOBFile/Environment/CoordinateSystem/LocalSite/ProjectLocationHeight")?.Value;
                double height;
                if (!string.IsNullOrEmpty(strHeight) && Utils.InvariantCulture.TryParseDouble(strHeight, out height))
                {
                    ZoneLocalSiteParametersLocationHeight = Length.From(height, LengthUnit.eMetres);
                }
            }
        }

        /// <summary>
        /// Maps the schema's vertical adjustment type onto the UI pair, with
        /// GeoidModelAndInclinedPlane becoming GeoidInclinedPlane. NoAdjustment and any unlisted
        /// value fall back to NoAdjustment. Single throws unless VerticalAdjustmentTypes holds each
        /// of these keys exactly once.
        /// </summary>
        private KeyValuePair<VerticalAdjustmentType, string> GetVerticalAdjustmentType(vertAdjType xsdVertAdjType)
        {
            switch (xsdVertAdjType)
            {
                case vertAdjType.InclinedPlane:
                    return VerticalAdjustmentTypes.Single(tt => tt.Key == VerticalAdjustmentType.InclinedPlane);

                case vertAdjType.GeoidModel:
                    return VerticalAdjustmentTypes.Single(tt => tt.Key == VerticalAdjustmentType.GeoidModel);

                case vertAdjType.GeoidModelAndInclinedPlane:
                    return VerticalAdjustmentTypes.Single(tt => tt.Key == VerticalAdjustmentType.GeoidInclinedPlane);

                case vertAdjType.NoAdjustment:
                default:
                    return VerticalAdjustmentTypes.Single(tt => tt.Key == VerticalAdjustmentType.NoAdjustment);
            }
        }

        /// <summary>
        /// With an adjustment present, its values are wrapped as metres and radians and the
        /// selected type is left as it is. Without one, the type resets to NoAdjustment, with scale
        /// 1 and null placeholders for the lengths and rotation.
        /// </summary>
        private void InitHorizontalAdjustment()
        {
            if (ZoneInfo?.HorizontalAdjustment != null)
            {
                ZoneHorizontalAdjustmentScale = ZoneInfo.HorizontalAdjustment.Scale;
                ZoneHorizontalAdjustmentOriginEast = Length.From(ZoneInfo.HorizontalAdjustment.OriginEast, LengthUnit.eMetres);
                ZoneHorizontalAdjustmentOriginNorth = Length.From(ZoneInfo.HorizontalAdjustment.OriginNorth, LengthUnit.eMetres);
                ZoneHorizontalAdjustmentTranslationEast = Length.From(ZoneInfo.HorizontalAdjustment.TranslationEast, LengthUnit.eMetres);
                ZoneHorizontalAdjustmentTranslationNorth = Length.From(ZoneInfo.HorizontalAdjustment.TranslationNorth, LengthUnit.eMetres);
                ZoneHorizontalAdjustmentRotation = Angle.From(ZoneInfo.HorizontalAdjustment.Rotation, AngleUnit.eRadians);
            }
            else
            {
                SelectedHorizontalAdjustmentType = HorizontalAdjustmentTypes.Single(tt => tt.Key == horizAdjType.NoAdjustment);
                ZoneHorizontalAdjustmentScale = 1;
                ZoneHorizontalAdjustmentOriginEast = NullLength;
                ZoneHorizontalAdjustmentOriginNorth = NullLength;
                ZoneHorizontalAdjustmentTranslationEast = NullLength;
                ZoneHorizontalAdjustmentTranslationNorth = NullLength;
                ZoneHorizontalAdjustmentRotation = NullAngle;
            }
        }

        /// <summary>
        /// Slopes are shown as ppm text in the current culture, so a slope of 0.00002 becomes
        /// roughly 20. A zero slope shows as "?", the same as when there is no adjustment at all.
        /// </summary>
        private void InitVerticalAdjustment()
        {
            if(ZoneInfo?.VerticalAdjustment != null)
            {
                ZoneVerticalAdjustmentConstantAdjustment = Length.From(ZoneInfo.VerticalAdjustment.ConstantAdjustment, LengthUnit.eMetres);
                ZoneVerticalAdjustmentOriginEast = Length.From(ZoneInfo.VerticalAdjustment.OriginEast, LengthUnit.eMetres);
                ZoneVerticalAdjustmentOriginNorth = Length.From(ZoneInfo.VerticalAdjustment.OriginNorth, LengthUnit.eMetres);
                ZoneVerticalAdjustmentSlopeEastPpm = Double.IsEqual(ZoneInfo.VerticalAdjustment.SlopeEast, 0) ?
                    "?" : (ZoneInfo.VerticalAdjustment.SlopeEast * 1000000).ToString(System.Globalization.CultureInfo.CurrentCulture);
                ZoneVerticalAdjustmentSlopeNorthPpm = Double.IsEqual(ZoneInfo.VerticalAdjustment.SlopeNorth, 0) ?
                    "?" : (ZoneInfo.VerticalAdjustment.SlopeNorth * 1000000).ToString(System.Globalization.CultureInfo.CurrentCulture);
            }
            else
            {
                // With no adjustment the type resets to NoAdjustment and every field gets its
                // empty placeholder.
                SelectedVerticalAdjustmentType = VerticalAdjustmentTypes.Single(tt => tt.Key == VerticalAdjustmentType.NoAdjustment);
                ZoneVerticalAdjustmentConstantAdjustment = NullLength;
                ZoneVerticalAdjustmentOriginEast = NullLength;
                ZoneVerticalAdjustmentOriginNorth = NullLength;
                ZoneVerticalAdjustmentSlopeEastPpm = "?";
                ZoneVerticalAdjustmentSlopeNorthPpm = "?";
            }
        }

        /// <summary>
        /// Latitude, longitude and height are copied only when present, so otherwise they keep
        /// their earlier values. The ground scale factor is copied only from a site that reports
        /// itself valid.
        /// </summary>
        private void InitLocalSite()
        {
            if (ZoneInfo?.LocalSiteParameters != null)
            {
                if (ZoneInfo.LocalSiteParameters.LocationLatitude.HasValue)
                {
                    ZoneLocalSiteParametersLocationLatitude = Angle.From(ZoneInfo.LocalSiteParameters.LocationLatitude.Value, AngleUnit.eRadians);
                }

                if (ZoneInfo.LocalSiteParameters.LocationLongitude.HasValue)
                {
                    ZoneLocalSiteParametersLocationLongitude = Angle.From(ZoneInfo.LocalSiteParameters.LocationLongitude.Value, AngleUnit.eRadians);
                }

                if (ZoneInfo.LocalSiteParameters.LocationHeight.HasValue)
                {
                    ZoneLocalSiteParametersLocationHeight = Length.From(ZoneInfo.LocalSiteParameters.LocationHeight.Value, LengthUnit.eMetres);
                }

                ZoneLocalSiteParametersNorthingOffset = Length.From(ZoneInfo.LocalSiteParameters.NorthingOffset, LengthUnit.eMetres);
                ZoneLocalSiteParametersEastingOffset = Length.From(ZoneInfo.LocalSiteParameters.EastingOffset, LengthUnit.eMetres);
                if(ZoneInfo.LocalSiteParameters.IsValid)
                {
                    ZoneLocalSiteParametersGroundScalefactor = ZoneInfo.LocalSiteParameters.GroundScalefactor;
                }
                // Clearing the model's site leaves the editable properties as its only copy. A
                // later LoadZoneLocationHeight would then find no height and read it from the job
                // XML.
                ZoneInfo.LocalSiteParameters = null;
            }
            else
            {
                // With no site parameters, the site type becomes Grid with empty location fields
                // and a ground scale factor of 1.
                SelectedLocalSiteType = LocalSiteTypes.Single(tt => tt.Key == localSiteType.Grid);

                ZoneLocalSiteParametersLocationLatitude = NullAngle;
                ZoneLocalSiteParametersLocationLongitude = NullAngle;
                ZoneLocalSiteParametersLocationHeight = NullLength;
                ZoneLocalSiteParametersNorthingOffset = NullLength;
                ZoneLocalSiteParametersEastingOffset = NullLength;
                ZoneLocalSiteParametersGroundScalefactor = 1;
            }

            // Raised in both branches, after the site type and location fields have been set.
            RaisePropertyChanged(nameof(IsLLHLocationType));
        }

        /// <summary>
        /// Builds the saved definition from clones of the zone, datum and geoid. A selected zone
        /// whose ZoneSystemId is zero or less counts as new, so its system, record, zone group and
        /// zone names are all blanked.
        /// </summary>
        private CoordinateSystemDefinition GetCoordinateSystemDefinition()
        {
            var result = new CoordinateSystemDefinition();

            var newCoordSys = ((ZoneX)SelectedZone).ZoneSystemId <= 0;

            result.CoordinateSystem = new CoordinateSystem
            {
                SystemName = newCoordSys ? string.Empty : ((ZoneX)ZoneInfo)?.ZoneGroupName,
                RecordName = newCoordSys ? string.Empty : ((ZoneX)ZoneInfo)?.ZoneGroupName,
                ZoneInfo = ZoneInfo == null ? null : (ZoneInfo)((ZoneX)ZoneInfo).Clone(),
                DatumInfo = DatumInfo == null ? null : (DatumInfo)((DatumX)DatumInfo).Clone(),
                GeoidInfo = GeoidInfo == null ? null : (GeoidX)GeoidInfo.Clone()
            };

            if (newCoordSys)
            {
                ((ZoneX)result.CoordinateSystem.ZoneInfo).ZoneGroupName = null;
                ((ZoneX)result.CoordinateSystem.ZoneInfo).ZoneName = null;
            }

            // The projection heights and deltas are passed through as they are, including NaN
            // values.
            result.ProjectionLocationHeight = ZoneLocalSiteParametersLocationHeight;

            result.ProjectionOriginHeight = ProjectionOriginHeight;

            result.ProjectionOriginElevation = ProjectionOriginElevation;

            result.ProjectionOriginNorthingDelta = ProjectionOriginNorthingDelta;
            result.ProjectionOriginEastingDelta = ProjectionOriginEastingDelta;

            result.Files = files;

            // Adjustments and sites that mark themselves as null are removed, so the result
            // carries none of them.
            if (result.CoordinateSystem.ZoneInfo?.HorizontalAdjustment?.IsNullAdjustment ?? false)
            {
                result.CoordinateSystem.ZoneInfo.HorizontalAdjustment = null;
            }

            if (result.CoordinateSystem.ZoneInfo?.VerticalAdjustment?.IsNullAdjustment ?? false)
            {
                result.CoordinateSystem.ZoneInfo.VerticalAdjustment = null;
            }

            if (result.CoordinateSystem.ZoneInfo?.LocalSiteParameters?.IsNullSite ?? false)
            {
                result.CoordinateSystem.ZoneInfo.LocalSiteParameters = null;
            }

            return result;
        }
        
        /// <summary>
        /// While a computation is still running, its task is returned instead of starting another,
        /// so a request made then is not queued. An empty csId also returns the last task without
        /// recomputing.
        /// </summary>
        private Task RecomputeLocalSiteGroundScaleFactor(string csId)
        {
            if (!computeGroundScaleFactorTask.IsCompleted)
            {
                return computeGroundScaleFactorTask;
            }

            if(string.IsNullOrEmpty(csId))
            {
                return computeGroundScaleFactorTask;
            }

            computeGroundScaleFactorTask = Task.Run(async () =>
            {
                IsBusy = true;
                try
                {
                    // A value is computed only for the CalculatedGroundScaleFactor site type and
                    // only when latitude, longitude and height are all set.
                    if (SelectedLocalSiteType.Key == localSiteType.CalculatedGroundScaleFactor &&
                        !Angle.IsNaN(ZoneLocalSiteParametersLocationLatitude) &&
                        !Angle.IsNaN(ZoneLocalSiteParametersLocationLongitude) &&
                        !Length.IsNaN(ZoneLocalSiteParametersLocationHeight))
                    {
                        var llh = new LLH
                        {
                            Type = LLHType.Projection,
                            Latitude = ZoneLocalSiteParametersLocationLatitude.To(AngleUnit.eDegrees),
                            Longitude = ZoneLocalSiteParametersLocationLongitude.To(AngleUnit.eDegrees),
                            Height = ZoneLocalSiteParametersLocationHeight.To(LengthUnit.eMetres),
                        };

                        var scaleFactor = await coordinatesAPIClient.GetScaleFactorAsync(csId, llh);

                        // The stored factor is the reciprocal of the service's value, e.g. 0.9996
                        // gives 1 / 0.9996 ≈ 1.0004. A zero reply gives 1 instead of dividing by
                        // zero.
                        ZoneLocalSiteParametersGroundScalefactor = Double.IsEqual(scaleFactor, 0) ? 1 : (double)(1 / scaleFactor);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are logged and not rethrown, so awaiting this task in Save does
                    // not fail because of them.
                    log.Error("Failed to recompute Ground Scale Factor", ex);
                }
                finally
                {
                    IsBusy = false;
                }
            });
            return computeGroundScaleFactorTask;
        }

        /// <summary>
        /// Uses the same single-flight rule as the ground scale recompute. It needs only latitude
        /// and longitude, leaves IsBusy untouched, and does not wait for the ground scale task.
        /// </summary>
        private Task RecomputeLocalSiteNEDeltas(string csId)
        {
            if (!computingNEDeltasTask.IsCompleted)
            {
                return computingNEDeltasTask;
            }

            if(string.IsNullOrEmpty(csId))
            {
                return computingNEDeltasTask;
            }

            computingNEDeltasTask = Task.Run(async () =>
            {
                try
                {
                    if (!Angle.IsNaN(ZoneLocalSiteParametersLocationLatitude) &&
                        !Angle.IsNaN(ZoneLocalSiteParametersLocationLongitude))
                    {
                        var computedNEE = await coordinatesAPIClient.GetNEEAsync(csId, default(NEEType),
                            new LLH
                            {
                                Type = LLHType.Projection,
                                Latitude = ZoneLocalSiteParametersLocationLatitude.To(AngleUnit.eDegrees),
                                Longitude = ZoneLocalSiteParametersLocationLongitude.To(AngleUnit.eDegrees),
                                Height = ZoneLocalSiteParametersLocationHeight.To(LengthUnit.eMetres)
                            });

                        if (computedNEE != null)
                        {
                            // Uses whatever ground scale factor is current when the task runs.
                            var computedNorthing = computedNEE.Northing * ZoneLocalSiteParametersGroundScalefactor;
                            var computedEasting = computedNEE.Easting * ZoneLocalSiteParametersGroundScalefactor;

                            // Each delta equals the coordinate times (factor - 1), e.g. a northing
                            // of 1,000,000 m with a factor of 1.0004 gives a 400 m delta.
                            ProjectionOriginNorthingDelta = Length.From(computedNorthing - computedNEE.Northing, LengthUnit.eMetres);
                            ProjectionOriginEastingDelta = Length.From(computedEasting - computedNEE.Easting, LengthUnit.eMetres);

                            RaisePropertyChanged(
                                nameof(ProjectionOriginNorthingDelta),
                                nameof(ProjectionOriginEastingDelta));
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Failed to compute project northing/easting deltas", ex);
                }
            });

            return computingNEDeltasTask;
        }

        /// <summary>
        /// Converts the local-site northing, easting and elevation into latitude, longitude and
        /// height through the service. An empty csId returns before IsBusy is set.
        /// </summary>
        private async Task TransformLocalSiteNEE(string csId, Progress progress)
        {
            if (string.IsNullOrEmpty(csId))
            {
                return;
            }

            try
            {
                IsBusy = true;
                if (!Length.IsNaN(ZoneLocalSiteParametersLocationNorthing) &&
                        !Length.IsNaN(ZoneLocalSiteParametersLocationEasting) &&
                        !Length.IsNaN(ZoneLocalSiteParametersLocationElevation))
                {
                    var nee = new NEE
                    {
                        Type = NEEType.Projection,
                        Northing = ZoneLocalSiteParametersLocationNorthing.To(LengthUnit.eMetres),
                        Easting = ZoneLocalSiteParametersLocationEasting.To(LengthUnit.eMetres),
                        Elevation = ZoneLocalSiteParametersLocationElevation.To(LengthUnit.eMetres),
                    };

                    var llh = await coordinatesAPIClient.GetLLHAsync(csId, LLHType.Projection, nee);
                    // The progress object is disposed as soon as the service replies. Setting the
                    // parameter to null affects only this method's copy.
                    progress?.Dispose();
                    progress = null;

                    if (llh != null)
                    {
                        // Latitude and longitude are briefly set to NullAngle before the new
                        // values are assigned.
                        ZoneLocalSiteParametersLocationLatitude = NullAngle;
                        ZoneLocalSiteParametersLocationLongitude = NullAngle;

                        ZoneLocalSiteParametersLocationLatitude = Angle.From(llh.Latitude, AngleUnit.eDegrees);
                        ZoneLocalSiteParametersLocationLongitude = Angle.From(llh.Longitude, AngleUnit.eDegrees);
                        ZoneLocalSiteParametersLocationHeight = Length.From(llh.Height, LengthUnit.eMetres);
                    }
                }
                IsBusy = false;
            }
            catch(Exception ex)
            {
                // Failures are logged, and progress is disposed and IsBusy cleared just as on
                // success, so no exception leaves this method.
                log.Error("Failed to compute transform NEE to LLH", ex);
                progress?.Dispose();
                progress = null;
                IsBusy = false;
            }
        }
    }
}
