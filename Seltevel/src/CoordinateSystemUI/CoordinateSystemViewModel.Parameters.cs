/*
 * Turns the coordinate-system editor's unit and precision settings into display formatters and
 * edits the zone and datum that the editor holds. The formatter getters build a new formatter on
 * each read from the current unit and precision fields, so a changed unit shows up on the next
 * binding refresh. The ZoneType and DatumType setters switch the current DatumInfo to a subclass
 * matching the chosen datum. The parameter editors then read and write that subclass through the
 * datumInfo field, and cast it to the subclass named by DatumType.Key. Values are stored in metres
 * and radians, with MISSING_VALUE standing for an empty entry, and the editors turn that value
 * into null, NullLength or NullAngle for display. Each setter raises change notifications for the
 * properties that depend on the value it changed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Fusion;
using Fusion.Formatting;

using Brimeto.Coordinates.Model;
using System.Net.NetworkInformation;


using Brimeto.Identity;

using Brimeto.Connect.Client;



using Seltevel.Jobs.JobXMLSchema;

using SeltevelColor = Seltevel.Jobs.JobXMLSchema;



namespace Seltevel.CoordinateSystemUI
{
    public partial class CoordinateSystemViewModel : WindowViewModel
    {
        #region Formatters

        public LengthFormatter DistanceFormatter
        {
            get
            {
                // The precision passed here is distancePrecision; the _12Dps variant below keeps
                // the same unit but passes a fixed precision string instead.
                string strDistanceFormatString = GetDistanceFormatString(distanceUnit, distancePrecision);

                // Any distanceUnit value not listed in the switch falls through to the metre
                // formatter after it, so an unexpected unit still formats as metres rather than
                // throwing.
                switch (distanceUnit)
                {
                    case distUnitsType.Metres:
                        return new LengthFormatter(LengthUnit.Metre, strDistanceFormatString, CultureInfo.CurrentCulture);

                    case distUnitsType.USSurveyFeet:
                        return new LengthFormatter(FeetUnit.USSurveyFoot, strDistanceFormatString, CultureInfo.CurrentCulture);

                    case distUnitsType.InternationalFeet: // International feet
                        return new LengthFormatter(FeetUnit.InternationalFoot, strDistanceFormatString, CultureInfo.CurrentCulture);
                }

                // This fallback is only reached for units other than the three cases above.
                return new LengthFormatter(LengthUnit.Metre, strDistanceFormatString, CultureInfo.CurrentCulture);

            }
        }

        /// <summary>
        /// Same unit selection as DistanceFormatter, but with a fixed precision of twelve places;
        /// both getters return a new formatter on every read.
        /// </summary>
        public LengthFormatter DistanceFormatter_12Dps
        {
            get
            {
                string strDistanceFormatString = GetDistanceFormatString(distanceUnit, "12"); // yet another hardcoded digit for precision

                switch (distanceUnit)
                {
                    case distUnitsType.Metres:
                        return new LengthFormatter(LengthUnit.Metre, strDistanceFormatString, CultureInfo.CurrentCulture);

                    case distUnitsType.USSurveyFeet:
                        return new LengthFormatter(FeetUnit.USSurveyFoot, strDistanceFormatString, CultureInfo.CurrentCulture);

                    case distUnitsType.InternationalFeet: // International feet
                        return new LengthFormatter(FeetUnit.InternationalFoot, strDistanceFormatString, CultureInfo.CurrentCulture);
                }

                return new LengthFormatter(LengthUnit.Metre, strDistanceFormatString, CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// Uses heightUnit for the unit but shares distancePrecision with DistanceFormatter, so
        /// changing the distance precision also changes how heights are shown.
        /// </summary>
        public LengthFormatter HeightFormatter
        {
            get
            {
                string strHeightFormatString = GetDistanceFormatString(heightUnit, distancePrecision);

                switch (heightUnit)
                {
                    case distUnitsType.Metres:
                        return new LengthFormatter(LengthUnit.Metre, strHeightFormatString, CultureInfo.CurrentCulture);

                    case distUnitsType.USSurveyFeet:
                        return new LengthFormatter(FeetUnit.USSurveyFoot, strHeightFormatString, CultureInfo.CurrentCulture);

                    case distUnitsType.InternationalFeet: // International feet
                        return new LengthFormatter(FeetUnit.InternationalFoot, strHeightFormatString, CultureInfo.CurrentCulture);
                }

                // Heights in an unlisted unit fall back to metres, the same as distances.
                return new LengthFormatter(LengthUnit.Metre, strHeightFormatString, CultureInfo.CurrentCulture);

            }
        }

        /// <summary>
        /// Same unit choice as HeightFormatter with a fixed twelve-place precision.
        /// </summary>
        public LengthFormatter HeightFormatter_12Dps
        {
            get
            {
                string strHeightFormatString = GetDistanceFormatString(heightUnit, "12"); // hardcoded precision again

                switch (heightUnit)
                {
                    case distUnitsType.Metres:
                        return new LengthFormatter(LengthUnit.Metre, strHeightFormatString, CultureInfo.CurrentCulture);

                    case distUnitsType.USSurveyFeet:
                        return new LengthFormatter(FeetUnit.USSurveyFoot, strHeightFormatString, CultureInfo.CurrentCulture);

                    case distUnitsType.InternationalFeet: // International feet
                        return new LengthFormatter(FeetUnit.InternationalFoot, strHeightFormatString, CultureInfo.CurrentCulture);
                }

                return new LengthFormatter(LengthUnit.Metre, strHeightFormatString, CultureInfo.CurrentCulture);

            }
        }

        /// <summary>
        /// Coordinates are shown in distanceUnit but with their own coordinatePrecision, so
        /// northings and eastings can show a different number of places from plain distances.
        /// </summary>
        public LengthFormatter CoordinateFormatter
        {
            get
            {
                string strCoordinateFormatString = GetDistanceFormatString(distanceUnit, coordinatePrecision);

                switch (distanceUnit)
                {
                    case distUnitsType.Metres:
                        return new LengthFormatter(LengthUnit.Metre, strCoordinateFormatString, CultureInfo.CurrentCulture);

                    case distUnitsType.USSurveyFeet:
                        return new LengthFormatter(FeetUnit.USSurveyFoot, strCoordinateFormatString, CultureInfo.CurrentCulture);

                    case distUnitsType.InternationalFeet: // International feet
                        return new LengthFormatter(FeetUnit.InternationalFoot, strCoordinateFormatString, CultureInfo.CurrentCulture);
                }

                return new LengthFormatter(LengthUnit.Metre, strCoordinateFormatString, CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// Same unit choice as CoordinateFormatter, but the precision string is fixed at nine
        /// places rather than read from coordinatePrecision.
        /// </summary>
        public LengthFormatter CoordinateFormatter_9DPs
        {
            get
            {
                string strCoordinateFormatString = GetDistanceFormatString(distanceUnit, "9");

                switch (distanceUnit)
                {
                    case distUnitsType.Metres:
                        return new LengthFormatter(LengthUnit.Metre, strCoordinateFormatString, CultureInfo.CurrentCulture);

                    case distUnitsType.USSurveyFeet:
                        return new LengthFormatter(FeetUnit.USSurveyFoot, strCoordinateFormatString, CultureInfo.CurrentCulture);

                    case distUnitsType.InternationalFeet: // International feet
                        return new LengthFormatter(FeetUnit.InternationalFoot, strCoordinateFormatString, CultureInfo.CurrentCulture);
                }

                return new LengthFormatter(LengthUnit.Metre, strCoordinateFormatString, CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// Fixed-point with ten decimals in the current culture, for example 0.9996 shows as
        /// 0.9996000000 where the culture uses a point separator.
        /// </summary>
        public DoubleFormatter GroundScaleFormatter
        {
            get
            {
                return new DoubleFormatter(NumberStyles.AllowDecimalPoint, "F10", CultureInfo.CurrentCulture);
            }
        }

        public AngleFormatter LatitudeFormatter
        {
            get
            {
                // Every lat/long unit other than DMSDegrees is shown as decimal degrees; only DMS
                // uses the latitude format.
                if (latlonUnit != latLongUnitsType.DMSDegrees)
                {
                    return new AngleFormatter(AngleUnit.eDegrees, AngleFormat.eDecimalDegrees, "F5", CultureInfo.CurrentCulture);
                }

                // The eLatitude format is used only when latlonUnit is DMSDegrees.
                return new AngleFormatter(AngleUnit.eDegrees, AngleFormat.eLatitude, "F5", CultureInfo.CurrentCulture);
            }
        }

        public AngleFormatter LongitudeFormatter
        {
            get
            {
                // Mirrors LatitudeFormatter: only DMSDegrees gets the longitude-specific format,
                // and every other unit gets decimal degrees.
                if (latlonUnit != latLongUnitsType.DMSDegrees)
                {
                    return new AngleFormatter(AngleUnit.eDegrees, AngleFormat.eDecimalDegrees, "F5", CultureInfo.CurrentCulture);
                }

                return new AngleFormatter(AngleUnit.eDegrees, AngleFormat.eLongitude, "F5", CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// Formats the seven-parameter rotations; the rotation setters pass it to Validate together
        /// with their range.
        /// </summary>
        public AngleFormatter RotationFormatter
        {
            get
            {
                switch (angleUnit)
                {
                    // DMS and quadrant bearings share the bearing format, so both show rotations
                    // the same way.
                    case angleUnitsType.DMSDegrees:
                    case angleUnitsType.QuadrantBearings:
                        return new AngleFormatter(AngleUnit.eDegrees, AngleFormat.eBearing, "F6", CultureInfo.CurrentCulture); // hardcoded decimal precision again.

                    case angleUnitsType.DecimalDegrees:
                        return new AngleFormatter(AngleUnit.eDegrees, AngleFormat.eDecimalDegrees, "F6", CultureInfo.CurrentCulture); // hardcoded decimal precision again.

                    // Gons and mils use their own angle unit with a plain decimal layout instead
                    // of a degree format.
                    case angleUnitsType.Gons:
                        return new AngleFormatter(AngleUnit.eGons, AngleFormat.ePlainDecimal, "F6", CultureInfo.CurrentCulture); // hardcoded decimal precision again.

                    case angleUnitsType.Mils:
                        return new AngleFormatter(AngleUnit.eMils, AngleFormat.ePlainDecimal, "F6", CultureInfo.CurrentCulture); // hardcoded decimal precision again.
                }

                // Any unlisted angle unit falls back to decimal degrees.
                return new AngleFormatter(AngleUnit.eDegrees, AngleFormat.eDecimalDegrees, "F6", CultureInfo.CurrentCulture); // hardcoded decimal precision again.

            }
        }

        #endregion Formatters

        #region Edit Properties

        /// <summary>
        /// The selected zone as a key/display-name pair taken from ZoneTypes.
        /// </summary>
        public KeyValuePair<ZoneType, string> ZoneType
        {
            get
            {
                // If ZoneInfo is null the comparison is against null, no entry matches, and
                // SingleOrDefault returns the default pair.
                return ZoneTypes.SingleOrDefault(tt => tt.Key == ((ZoneX)ZoneInfo)?.ZoneType);
            }
            // Stores the new key on ZoneInfo first, then adjusts the datum and Danish system, so
            // the notifications at the end report the final state.
            set
            {
                ((ZoneX)ZoneInfo).ZoneType = value.Key;

                // A zone without a projection gets no datum; assigning through the DatumType
                // property runs its setter, which rebuilds DatumInfo. Single throws if DatumTypes
                // has no NoSelection entry.
                if (value.Key == Brimeto.Coordinates.Model.ZoneType.NoZone || value.Key == Brimeto.Coordinates.Model.ZoneType.NoProjection)
                {
                    DatumType = DatumTypes.Single(tt => tt.Key == unchecked(Brimeto.Coordinates.Model.DatumType.NoSelection));
                }

                // Switching to the Denmark zone without a system picks Dk45, so the Danish zone
                // always has a system once selected; an existing system is kept.
                if (value.Key == Brimeto.Coordinates.Model.ZoneType.Denmark && ZoneDenmarkSystem == Brimeto.Coordinates.Model.ZoneDenmarkSystem.NoSystem)
                {
                    ZoneDenmarkSystem = Brimeto.Coordinates.Model.ZoneDenmarkSystem.Dk45;
                }

                // The origin fields and the visibility and zone-kind flags all depend on the zone
                // type, so bound views must re-read them after a change.
                RaisePropertyChanged("ZoneOriginLatitude", "ZoneOriginLongitude", "ZoneOriginNorth", "ZoneOriginEast", "ZoneOriginScale");
                RaisePropertyChanged("ShowZoneOrigin", "ShowZoneShiftGrid", "CanEditZoneOrigin", "ShowZoneOrientation", "ShowParallels", "ZoneIsPolarStereographic", "PolarZoneName", "ZoneIsPlaneZone", "ZoneIsNoProjection", "ZoneIsSnakeGrid", "ZoneIsUKNationalGrid", "ZoneIsProjectionGrid", "ZoneIsDenmark", "ZoneIsKrovak", "ZoneIsObliqueMercator", "ZoneIsLambert1Parallel");
            }
        }

        /// <summary>
        /// The datum choice as a key/display-name pair; its setter replaces DatumInfo with an
        /// object matching the chosen datum.
        /// </summary>
        public KeyValuePair<DatumType, string> DatumType
        {
            get
            {
                // If DatumInfo is null, or its type has no entry in DatumTypes, the default pair
                // is returned.
                return DatumTypes.SingleOrDefault(tt => tt.Key == ((DatumX)DatumInfo)?.DatumType);
            }
            set
            {
                // A local starting at NoSelection is handed to SetValue by reference. The branches
                // below test originalValue after the call, so they work on whatever value SetValue
                // leaves in it.
                var originalValue = unchecked(new KeyValuePair<DatumType, string>(Brimeto.Coordinates.Model.DatumType.NoSelection, string.Empty));

                if (SetValue(ref originalValue, value))
                {
                    try
                    {
                        // Choosing no datum also clears the selected geoid.
                        if (originalValue.Key == Brimeto.Coordinates.Model.DatumType.NoSelection)
                        {
                            DatumInfo = GetDatumInfo(Brimeto.Coordinates.Model.DatumType.NoSelection);
                            SelectedGeoid = null;
                        }
                        else if (originalValue.Key == Brimeto.Coordinates.Model.DatumType.Molodensky && !(DatumInfo is MolodenskyDatumInfo))
                        {
                            DatumInfo = GetDatumInfo(Brimeto.Coordinates.Model.DatumType.Molodensky);
                        }
                        else if (originalValue.Key == Brimeto.Coordinates.Model.DatumType.SevenParameter && !(DatumInfo is SevenParameterDatumInfo))
                        {
                            DatumInfo = GetDatumInfo(Brimeto.Coordinates.Model.DatumType.SevenParameter);
                        }
                        else if (originalValue.Key == Brimeto.Coordinates.Model.DatumType.Grid && !(DatumInfo is GridDatumInfo))
                        {
                            DatumInfo = GetDatumInfo(Brimeto.Coordinates.Model.DatumType.Grid);
                        }
                        else if (originalValue.Key == Brimeto.Coordinates.Model.DatumType.RTCM && !(DatumInfo is RtcmDatumInfo))
                        {
                            DatumInfo = GetDatumInfo(Brimeto.Coordinates.Model.DatumType.RTCM);
                        }
                        else
                        {
                            DatumInfo = GetDatumInfo(originalValue);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Failures while building the new info are logged and not rethrown, so a
                        // bad selection leaves the previous DatumInfo in place.
                        log.Error("There was a problem setting the Datum Type for the coordinate system", ex);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a plain DatumInfo for the given key and carries over the area and ellipsoid of
        /// the current datum.
        /// </summary>
        private DatumInfo GetDatumInfo(KeyValuePair<DatumType, string> datumKeyValuePair)
        {
            var info = new DatumInfo();
            // When there is no current DatumInfo, the new object is returned without the key or
            // ellipsoid set.
            if (DatumInfo != null)
            {
                ((DatumX)info).DatumType = datumKeyValuePair.Key;
                ((DatumX)info).Area = ((DatumX)DatumInfo).Area;
                info.EllipseA = DatumInfo.EllipseA;
                info.EllipseInverseFlat = DatumInfo.EllipseInverseFlat;
            }

            return info;
        }

        /// <summary>
        /// Builds a fresh info object for a datum type. Parameter fields start at MISSING_VALUE so
        /// the editors show them as empty until the user types a value.
        /// </summary>
        private DatumInfo GetDatumInfo(DatumType datumType)
        {
            DatumInfo info = null;

            switch (datumType)
            {
                case Brimeto.Coordinates.Model.DatumType.NoSelection:
                    // No datum is represented by the WGS84 Molodensky info, relabelled with the
                    // NoSelection type and the name "No datum".
                    info = MolodenskyDatumInfo.Wgs84Molodensky;
                    ((DatumX)info).DatumType = Brimeto.Coordinates.Model.DatumType.NoSelection;
                    ((DatumX)info).DatumName = "No datum";
                    break;

                // Three and Five build nothing here and return null.
                case Brimeto.Coordinates.Model.DatumType.Three:
                    break;

                case Brimeto.Coordinates.Model.DatumType.Molodensky:
                    info = new MolodenskyDatumInfo
                    {
                        TranslationX = MISSING_VALUE,
                        TranslationY = MISSING_VALUE,
                        TranslationZ = MISSING_VALUE
                    };
                    break;

                case Brimeto.Coordinates.Model.DatumType.Five:
                    break;

                case Brimeto.Coordinates.Model.DatumType.SevenParameter:
                    info = new SevenParameterDatumInfo
                    {
                        RotationX = MISSING_VALUE,
                        RotationY = MISSING_VALUE,
                        RotationZ = MISSING_VALUE,
                        TranslationX = MISSING_VALUE,
                        TranslationY = MISSING_VALUE,
                        TranslationZ = MISSING_VALUE,
                        Scale = MISSING_VALUE
                    };
                    break;

                case Brimeto.Coordinates.Model.DatumType.Grid:
                    info = new GridDatumInfo();
                    break;

                case Brimeto.Coordinates.Model.DatumType.RTCM:
                    info = new RtcmDatumInfo();
                    break;
            }

            // Area and ellipsoid are carried over from the current datum, except for NoSelection,
            // which keeps the WGS84 values set above, and for the types that returned null.
            if (DatumInfo != null && datumType != Brimeto.Coordinates.Model.DatumType.NoSelection && info != null)
            {
                ((DatumX)info).Area = ((DatumX)DatumInfo).Area;
                info.EllipseA = DatumInfo.EllipseA;
                info.EllipseInverseFlat = DatumInfo.EllipseInverseFlat;
            }

            return info;
        }

        /// <summary>
        /// False when DatumInfo is null, because a null type never equals NoSelection.
        /// </summary>
        public bool IsNoDatum
        {
            get
            {
                return Brimeto.Coordinates.Model.DatumType.NoSelection == ((DatumX)DatumInfo)?.DatumType;
            }
        }

        /// <summary>
        /// Flattening derived from the inverse flattening rather than stored: an inverse of
        /// 298.257223563 gives 1 / 298.257223563, about 0.0033528.
        /// </summary>
        public double? GlobalEllipsoidFlattening
        {
            get
            {
                // A zero inverse maps to a flattening of zero rather than dividing by zero, and a
                // missing inverse gives null.
                return GlobalEllipsoidInverseFlattening == null ? (double?)null : Double.IsEqual(GlobalEllipsoidInverseFlattening, 0.0) ? 0.0 : (double?)((1.0 / GlobalEllipsoidInverseFlattening.GetValueOrDefault()));
            }
            set
            {
                // Validate checks the value against MinFlattening and MaxFlattening before
                // anything is stored.
                Validate(value, MinFlattening, MaxFlattening);
                // Stored as the inverse: 0.0033528 becomes about 298.26, zero stays zero, and null
                // becomes MISSING_VALUE, which the inverse getter reports as null.
                GlobalEllipsoidInverseFlattening = !value.HasValue ? MISSING_VALUE : Double.IsEqual(value.Value, 0.0) ? 0.0 : (double?)(1.0 / value.Value);
                // Only the inverse is stored, so views bound to it must be told that it changed.
                RaisePropertyChanged("GlobalEllipsoidInverseFlattening");

            }
        }

        /// <summary>
        /// The global inverse flattening is read first and EllipseInverseFlat is used when that is
        /// null. MISSING_VALUE is reported as null.
        /// </summary>
        public double? GlobalEllipsoidInverseFlattening
        {
            get
            {
                double? globalInverseFlat;

                globalInverseFlat = DatumInfo?.GlobalEllipseInverseFlat ?? DatumInfo?.EllipseInverseFlat;

                return (globalInverseFlat.HasValue && !Double.IsEqual(globalInverseFlat.Value, MISSING_VALUE)) ? globalInverseFlat : null;
            }
            set
            {
                // Validate checks the value against MinInverseFlattening and MaxInverseFlattening.
                Validate(value, MinInverseFlattening, MaxInverseFlattening);
                // The value is written to the same field the getter reads first; if both fields
                // are null, nothing is stored.
                if (DatumInfo?.GlobalEllipseInverseFlat != null)
                {
                    // Clearing the field stores MISSING_VALUE rather than null.
                    DatumInfo.GlobalEllipseInverseFlat = value ?? MISSING_VALUE;
                }

                else if (DatumInfo?.EllipseInverseFlat != null)
                {
                    DatumInfo.EllipseInverseFlat = value ?? MISSING_VALUE;
                }

                // The flattening is derived from this value, so views bound to it must re-read it.
                RaisePropertyChanged("GlobalEllipsoidFlattening");

            }
        }

        #region ParameterEditors

        /// <summary>
        /// Reversing is offered only for Molodensky and Seven-parameter datums whose parameters are
        /// valid; Seven-parameter also needs a nonzero scale.
        /// </summary>
        public bool CanReverseDatumParams
        {
            get
            {
                switch (DatumType.Key)
                {
                    case Brimeto.Coordinates.Model.DatumType.Molodensky:
                        return (datumInfo as MolodenskyDatumInfo).IsValid;

                    case Brimeto.Coordinates.Model.DatumType.SevenParameter:
                        return ((datumInfo as SevenParameterDatumInfo).IsValid && !Double.IsEqual((datumInfo as SevenParameterDatumInfo).Scale, 0.0));
                }
                // All other datum types cannot be reversed.
                return false;
            }
        }

        /// <summary>
        /// Reads the transformation direction from the typed info for the two parameter datums.
        /// </summary>
        public bool DirectionIsLocalToWGS84
        {

            get
            {
                switch (DatumType.Key)
                {
                    case Brimeto.Coordinates.Model.DatumType.Molodensky:
                        return (datumInfo as MolodenskyDatumInfo).DirectionIsLocalToWGS84;

                    case Brimeto.Coordinates.Model.DatumType.SevenParameter:
                        return (datumInfo as SevenParameterDatumInfo).DirectionIsLocalToWGS84;
                }

                // Datum types without a direction flag report local-to-WGS84.
                return true;
            }
        }

        /// <summary>
        /// The X, Y and Z translation fields are shown only for Molodensky and Seven-parameter
        /// datums.
        /// </summary>
        public bool ShowTranslationXYZ
        {
            get
            {
                switch (DatumType.Key)
                {
                    case Brimeto.Coordinates.Model.DatumType.Molodensky:
                    case Brimeto.Coordinates.Model.DatumType.SevenParameter:
                        return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Translations are stored in metres and converted to a Length here, so the display unit is
        /// applied by the formatter and not by the stored value.
        /// </summary>
        public Length TranslationX
        {
            get
            {
                // Starts at MISSING_VALUE, so datum types without translations show NullLength.
                double translationX = MISSING_VALUE;
                switch (DatumType.Key)
                {
                    case Brimeto.Coordinates.Model.DatumType.Molodensky:
                        translationX = (datumInfo as MolodenskyDatumInfo).TranslationX;
                        break;

                    case Brimeto.Coordinates.Model.DatumType.SevenParameter:
                        translationX = (datumInfo as SevenParameterDatumInfo).TranslationX;
                        break;
                }

                return (Double.IsEqual(translationX, MISSING_VALUE)) ? NullLength : Length.From(translationX, LengthUnit.Metre);
            }
            set
            {
                // Validated against plus or minus Ten000, with DistanceFormatter passed along. A
                // NaN length skips the store and the notifications below.
                Validate(value, -Ten000, Ten000, DistanceFormatter);
                if (!Length.IsNaN(value))
                {
                    switch (DatumType.Key)
                    {
                        case Brimeto.Coordinates.Model.DatumType.Molodensky:
                            (datumInfo as MolodenskyDatumInfo).TranslationX = value.To(LengthUnit.Metre);
                            break;

                        case Brimeto.Coordinates.Model.DatumType.SevenParameter:
                            (datumInfo as SevenParameterDatumInfo).TranslationX = value.To(LengthUnit.Metre);
                            break;
                    }

                    RaisePropertyChanged("TranslationX");
                    // Parameter validity can change with each translation, so the reverse option
                    // must be re-read.
                    RaisePropertyChanged("CanReverseDatumParams");
                }
            }
        }

        /// <summary>
        /// Same pattern as TranslationX for the Y component: stored in metres, and MISSING_VALUE
        /// shown as NullLength.
        /// </summary>
        public Length TranslationY
        {
            get
            {
                double translationY = MISSING_VALUE;
                switch (DatumType.Key)
                {
                    case Brimeto.Coordinates.Model.DatumType.Molodensky:
                        translationY = (datumInfo as MolodenskyDatumInfo).TranslationY;
                        break;

                    case Brimeto.Coordinates.Model.DatumType.SevenParameter:
                        translationY = (datumInfo as SevenParameterDatumInfo).TranslationY;
                        break;
                }

                return (Double.IsEqual(translationY, MISSING_VALUE)) ? NullLength : Length.From(translationY, LengthUnit.Metre);
            }
            set
            {
                // Same range and NaN handling as TranslationX.
                Validate(value, -Ten000, Ten000, DistanceFormatter);
                if (!Length.IsNaN(value))
                {
                    switch (DatumType.Key)
                    {
                        case Brimeto.Coordinates.Model.DatumType.Molodensky:
                            (datumInfo as MolodenskyDatumInfo).TranslationY = value.To(LengthUnit.Metre);
                            break;

                        case Brimeto.Coordinates.Model.DatumType.SevenParameter:
                            (datumInfo as SevenParameterDatumInfo).TranslationY = value.To(LengthUnit.Metre);
                            break;
                    }

                    RaisePropertyChanged("TranslationY");
                    // The reverse option depends on this parameter too.
                    RaisePropertyChanged("CanReverseDatumParams");
                }
            }
        }
        /// <summary>
        /// Same pattern as TranslationX for the Z component.
        /// </summary>
        public Length TranslationZ
        {
            get
            {
                double translationZ = MISSING_VALUE;
                switch (DatumType.Key)
                {
                    case Brimeto.Coordinates.Model.DatumType.Molodensky:
                        translationZ = (datumInfo as MolodenskyDatumInfo).TranslationZ;
                        break;

                    case Brimeto.Coordinates.Model.DatumType.SevenParameter:
                        translationZ = (datumInfo as SevenParameterDatumInfo).TranslationZ;
                        break;
                }

                return (Double.IsEqual(translationZ, MISSING_VALUE)) ? NullLength : Length.From(translationZ, LengthUnit.Metre);
            }
            set
            {
                // Same range and NaN handling as the other translations.
                Validate(value, -Ten000, Ten000, DistanceFormatter);
                if (!Length.IsNaN(value))
                {
                    switch (DatumType.Key)
                    {
                        case Brimeto.Coordinates.Model.DatumType.Molodensky:
                            (datumInfo as MolodenskyDatumInfo).TranslationZ = value.To(LengthUnit.Metre);
                            break;

                        case Brimeto.Coordinates.Model.DatumType.SevenParameter:
                            (datumInfo as SevenParameterDatumInfo).TranslationZ = value.To(LengthUnit.Metre);
                            break;
                    }

                    RaisePropertyChanged("TranslationZ");
                    // The reverse option depends on this parameter too.
                    RaisePropertyChanged("CanReverseDatumParams");
                }
            }
        }

        /// <summary>
        /// Null whenever the current datum info is not a seven-parameter datum; the rotation
        /// editors use this null to show and store nothing.
        /// </summary>
        public SevenParameterDatumInfo SevenParameterDatumInfo
        {
            get
            {
                return (datumInfo as SevenParameterDatumInfo);
            }
        }

        /// <summary>
        /// Rotations are stored in radians. A missing info or MISSING_VALUE shows as NullAngle.
        /// </summary>
        public Angle RotationX
        {
            get
            {
                return (SevenParameterDatumInfo?.RotationX == null || Double.IsEqual(SevenParameterDatumInfo.RotationX, MISSING_VALUE)) ? NullAngle : Angle.From(SevenParameterDatumInfo.RotationX, AngleUnit.eRadians);
            }
            set
            {
                // Checked against plus or minus MaxLat, with RotationFormatter passed along,
                // before storing.
                Validate(value, -MaxLat, MaxLat, RotationFormatter);
                if (SevenParameterDatumInfo != null)
                {
                    // Converted to radians: one second of arc becomes about 4.848e-6 rad.
                    SevenParameterDatumInfo.RotationX = value.To(AngleUnit.eRadians);
                    RaisePropertyChanged("RotationX");
                    // The reverse option depends on the Seven-parameter values, so it must be
                    // re-read after each rotation change.
                    RaisePropertyChanged("CanReverseDatumParams");
                }
            }
        }

        /// <summary>
        /// Same pattern as RotationX for the Y axis: stored in radians, and empty when there is no
        /// seven-parameter info.
        /// </summary>
        public Angle RotationY
        {
            get
            {
                return (SevenParameterDatumInfo?.RotationY == null || Double.IsEqual(SevenParameterDatumInfo.RotationY, MISSING_VALUE)) ? NullAngle : Angle.From(SevenParameterDatumInfo.RotationY, AngleUnit.eRadians);
            }
            set
            {
                // Same range check as RotationX.
                Validate(value, -MaxLat, MaxLat, RotationFormatter);
                if (SevenParameterDatumInfo != null)
                {
                    // Stored in radians; the setter changes nothing when there is no
                    // seven-parameter info.
                    SevenParameterDatumInfo.RotationY = value.To(AngleUnit.eRadians);
                    RaisePropertyChanged("RotationY");
                    RaisePropertyChanged("CanReverseDatumParams");
                }
            }
        }

        /// <summary>
        /// Same pattern as RotationX for the Z axis.
        /// </summary>
        public Angle RotationZ
        {
            get
            {
                return (SevenParameterDatumInfo?.RotationZ == null || Double.IsEqual(SevenParameterDatumInfo.RotationZ, MISSING_VALUE)) ? NullAngle : Angle.From(SevenParameterDatumInfo.RotationZ, AngleUnit.eRadians);
            }
            set
            {
                // Same range check as the other rotations.
                Validate(value, -MaxLat, MaxLat, RotationFormatter);
                if (SevenParameterDatumInfo != null)
                {
                    // Stored in radians, followed by the same notifications as the other
                    // rotations.
                    SevenParameterDatumInfo.RotationZ = value.To(AngleUnit.eRadians);
                    RaisePropertyChanged("RotationZ");
                    RaisePropertyChanged("CanReverseDatumParams");
                }
            }
        }

        #endregion ParameterEditors

        #endregion Edit Properties
    }
}
