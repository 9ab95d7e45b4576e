using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace Seltevel.Jobs.JobXMLSchema
{
    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum angleDPs
    {
        [XmlEnum("0")]
        Item0,
        [XmlEnum("1")]
        Item1,
        [XmlEnum("2")]
        Item2,
        [XmlEnum("3")]
        Item3,
        [XmlEnum("4")]
        Item4,
        [XmlEnum("5")]
        Item5,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum angleUnitsType
    {
        DecimalDegrees,
        Gons,
        Mils,
        DMSDegrees,
        QuadrantBearings,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum arcLayoutMethodType
    {
        TwoPointsAndRadius,
        LengthAndRadius,
        DeltaAngleAndRadius,
        IntersectionPointAndTangents,
        TwoPointsAndCenterPoint,
        ThreePoints,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum arcSolutionParamOneMethodType
    {
        Radius,
        DeltaAngle,
        ArcLength,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum arcSolutionParamTwoMethodType
    {
        DeltaAngle,
        ArcLength,
        ChordLength,
        Tangent,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum areaUnitsType
    {
        SquareMetres,
        SquareFeet,
        SquareUSSurveyFeet,
        SquareYards,
        SquareUSSurveyYards,
        SquareMiles,
        Acres,
        Hectares,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum attributeType
    {
        Text,
        Numeric,
        Integer,
        List,
        Date,
        Time,
        File,
        Photo,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum averagingType
    {
        Weighted,
        Unweighted,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum azimuthFormatType
    {
        Azimuth,
        QuadrantBearings,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum azimuthOriginAtType
    {
        Equator,
        ProjectionCentre,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum azimuthType
    {
        GridAzimuth,
        LocalAzimuth,
        GeodeticAzimuth,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum booleanType
    {
        [XmlEnum("true")]
        @true,
        [XmlEnum("false")]
        @false,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum calibDimensionType
    {
        TwoD,
        ThreeD,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum calibrationMethodType
    {
        Automatic,
        Manual,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum circularObjectMethodType
    {
        ThreePoints,
        CenterAndRadius,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum classificationType
    {
        Normal,
        Control,
        Check,
        Backsight,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum constOffsetAppliedType
    {
        Horizontal,
        Vertical,
        Both,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum constVertOffsetAppliedType
    {
        Vertical,
        Perpendicular,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum coordOrderType
    {
        NorthEastElevation,
        EastNorthElevation,
        XYZ,
        YXZ,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum datumType
    {
        Undefined,
        NoDatum,
        ThreeParameter,
        SevenParameter,
        GridDatum,
        RTCMGrid,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum denmarkAreaType
    {
        NoProjection,
        Jutland,
        Zeeland,
        Bornholm,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum deviceAxisOrientationType
    {
        Forward,
        Backward,
        Left,
        Right,
        Up,
        Down,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum directionAlongLineType
    {
        Forward,
        Backward,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum distUnitsType
    {
        Metres,
        InternationalFeet,
        USSurveyFeet,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum distanceDPsType
    {
        [XmlEnum("0")]
        Item0,
        [XmlEnum("1")]
        Item1,
        [XmlEnum("2")]
        Item2,
        [XmlEnum("3")]
        Item3,
        [XmlEnum("4")]
        Item4,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum distanceDisplayType
    {
        GroundDistance,
        GridDistance,
        EllipsoidDistance,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum distanceType
    {
        Horizontal,
        Slope,
        Vertical,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum faceType
    {
        Face1,
        Face2,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    [XmlType(IncludeInSchema = false)]
    public enum ItemsChoiceType
    {
        AlignmentDesign,
        ArcDesign,
        CatchPoint,
        CatchPointTemplateReport,
        CrossSectionReport,
        DTMDeltas,
        DTMDesign,
        DeltasRelativeToDTM,
        ElevationDesign,
        ExtraPointDesignElevations,
        GridDeltas,
        LineDesign,
        LinearDeltas,
        Notes,
        PointDesign,
        PolarDeltas,
        ReferenceAlignment,
        RoadDesign,
        SecondaryRoadDeltas,
        SlopeDesign,
        StakeoutElevationDesign,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum gpsSurveyType
    {
        RealTime,
        PostProcess,
        Infill,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum gradeUnitsType
    {
        Percentage,
        RatioRiseRun,
        RatioRunRise,
        Angle,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum gridOrientType
    {
        IncreasingNorthEast,
        IncreasingSouthWest,
        IncreasingNorthWest,
        IncreasingSouthEast,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum horizAdjType
    {
        NoAdjustment,
        PlaneAdjustment,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum horizontalOffsetMethodType
    {
        [XmlEnum("Tangential to master")]
        Tangentialtomaster,
        [XmlEnum("Tangential to substring")]
        Tangentialtosubstring,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum imageType
    {
        Normal,
        HDRCombined,
        HDRMulti,
        Plummet,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum initEventType
    {
        GainedInitialisation,
        LostInitialisation,
        FailedInitialisation,
        BadInitialisation,
        HighRMS,
        GoodRMS,
        UserCancelled,
        RTKInitialised,
        RTKNotInitialised,
        SucceededInit,
        RTXConverged,
        RTXNotConverged,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum initialisationType
    {
        Plate,
        KnownPoint,
        NewPoint,
        OnTheFly,
        ResetRTK,
        ResetSVTracking,
        Null,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum instTargetMeasurementMethodType
    {
        TrueHeight,
        BottomNotch,
        SXNotch,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum instrumentType
    {
        Terrestrial,
        Aerial,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum itrfRealisationType
    {
        ITRF2014,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum latLongUnitsType
    {
        DMSDegrees,
        DecimalDegrees,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum lensModelType
    {
        Rectilinear,
        FTheta,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum levelLoopMethodType
    {
        BF,
        BFFB,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum levelMethodType
    {
        SingleWireLeveling,
        ThreeWireLeveling,
        ElectronicLevel,
        TrigLeveling,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum levelPointType
    {
        UndefinedPointType,
        TurningPoint,
        BenchMark,
        SideShot,
        PegTest,
        Stakeout,
        ControlBenchMark,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum lineMethodType
    {
        TwoPoints,
        BearingAndDistance,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum localSiteType
    {
        Grid,
        KeyedInGroundScaleFactor,
        CalculatedGroundScaleFactor,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum loggingDeviceType
    {
        HandHeld,
        Receiver,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum magneticCalibrationDeviceType
    {
        GNSSReceiver,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum magneticSensorCalibDimensionType
    {
        [XmlEnum("2D")]
        Item2D,
        [XmlEnum("3D")]
        Item3D,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum measurementModeType
    {
        Fine,
        Coarse,
        Track,
        [XmlEnum("5mm")]
        Item5mm,
        [XmlEnum("10mm")]
        Item10mm,
        [XmlEnum("20mm")]
        Item20mm,
        Default,
        Precise,
        Normal,
        Fast,
        AveragedTrack,
        Null,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum miningAutostakeMethodType
    {
        AutostakeCenterline,
        AutostakeGradeline,
        AutostakeLaserline,
        AutostakeBlasthole,
        AutostakePivotpoint,
        AutostakeProjectline,
        AutostakeLaserlineFromCenterline,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum monitorStatusType
    {
        NotMonitored,
        MonitorFailed,
        MonitorOK,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum offsetDirectionType
    {
        Right,
        Left,
        Out,
        In,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum orientationType
    {
        Vertical,
        VerticalTiltError,
        MagneticTiltComp,
        InertialTiltComp,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum photoStationType
    {
        RawSensorValues,
        AzimuthOnly,
        FullOrientation,
        StandardResection,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum pointCreationType
    {
        Unknown,
        Coordinates,
        FourPointIntersection,
        FromABaseline,
        BearingAndDistanceFromAPoint,
        BearingDistancePointIntersection,
        BearingVerticalPlaneIntersection,
        BearingDistanceIntersection,
        BearingBearingIntersection,
        DistanceDistanceIntersection,
        ProjectPointToArc,
        GpsStaticObservation,
        GpsFastStaticObservation,
        GpsRTKControlPoint,
        GpsRTKQuickMark,
        Gps2PointOffset,
        Gps4PointIntersection,
        GpsCheckShot,
        GpsLoggingInitialisation,
        GpsStakeOutObservation,
        GpsCalibrationPoint,
        GpsSingleAutonomousPoint,
        GpsAverageAutonomousPoint,
        GpsContinuousDistancePoint,
        GpsContinuousTimePoint,
        GpsContinuousDistanceAndTimePoint,
        GpsContinuousDistanceOrTimePoint,
        GpsContinuousStopAndGoPt,
        GpsContinuousOffsetPointOne,
        GpsContinuousOffsetPointTwo,
        GpsContinuousOffsetLeftPoint,
        GpsContinuousOffsetRightPoint,
        CogoCalculated,
        AlignmentOffsetCalculated,
        AzimuthOnly,
        AngleOnly,
        HorizontalAngleOnly,
        DirectReading,
        AverageMeasurements,
        AngleOffset,
        HorizontalAngleOffset,
        VerticalAngleOffset,
        DistanceOffset,
        DualPrismOffset,
        CircularObject,
        RemoteObject,
        RemoteObjectBasePoint,
        MatchedPair,
        MatchedPairHidden,
        MeanTurnedAngle,
        MeanTurnedAngleHidden,
        Resection,
        LaserOffset,
        CopiedPoint,
        FromBase,
        TraverseAdjusted,
        TurnedAngleAndDistance,
        ReflineSetup,
        LevelObservation,
        ReducedLevelObservation,
        FromABaselineWithErrorDistribution,
        ProjectPointToLine,
        ProjectPointToLineDefinedByAzimuth,
        PhotogrammetryIntersection,
        GpsTiltCompensatedPoint,
        PointOnPlane,
        MeasureToSurface,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum positionStoreType
    {
        StoreAsPositions,
        StoreAsVectors,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum precisionUnitsType
    {
        [XmlEnum("1Sigma")]
        Item1Sigma,
        [XmlEnum("95Percent")]
        Item95Percent,
        [XmlEnum("99Percent")]
        Item99Percent,
        DRMS,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum precisionsSourceType
    {
        UserEntered,
        FromInstrument,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum pressUnitsType
    {
        MilliBar,
        InchHg,
        mmHg,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum pressureDetailsFromType
    {
        KeyedIn,
        ReadFromInstrument,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum prismType
    {
        SSeries360Prism,
        SSeriesTraversePrism,
        Small318mmTiltablePrism,
        Large635mmTiltablePrism,
        MiniPrism,
        SuperPrism,
        CustomPrism,
        VXSSeriesMultiTrack,
        DRTarget,
        R10_360Prism,
        ActiveTrack360,
        UnknownPrism,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum projectionType
    {
        NoProjection,
        ScaleOnly,
        Plane,
        Mercator,
        TransverseMercator,
        UniversalTransverseMercator,
        Lambert1Parallel,
        Lambert2Parallel,
        ObliqueMercatorAngle,
        ObliqueConformalCylindrical,
        ObliqueStereographic,
        PolarStereographic,
        RDStereographic,
        AlbersEqualAreaConic,
        CassiniSoldner,
        Krovak,
        NewZealandMapGrid,
        UnitedKingdomNationalGrid,
        Denmark,
        HungarianEOV,
        StereographicDouble,
        RSO,
        UPSNorth,
        UPSSouth,
        ProjectionGrid,
        SnakeGrid,
        SCAPICustom,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum qualityWarningType
    {
        NotSupported,
        NotCalibrated,
        NotChecked,
        Yes,
        No,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum remoteTargetIDType
    {
        None,
        [XmlEnum("0")]
        Item0,
        [XmlEnum("1")]
        Item1,
        [XmlEnum("2")]
        Item2,
        [XmlEnum("3")]
        Item3,
        [XmlEnum("4")]
        Item4,
        [XmlEnum("5")]
        Item5,
        [XmlEnum("6")]
        Item6,
        [XmlEnum("7")]
        Item7,
        [XmlEnum("8")]
        Item8,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum roverBaseOptionsRecordType
    {
        RTCMCode,
        SBASOnly,
        OmniSTAROnly,
        RTCMCtrl,
        RTCMCtrl23,
        RTCMCtrl30,
        CMR2Ctrl,
        CMR2Plus,
        CMR2Plus5Hz,
        CMRX,
        NetworkADV,
        NetworkVRS,
        NetworkCMR,
        NetworkCMRNet,
        NetworkDiff,
        MultiStationCMR,
        MultiStationRTCM,
        RTCMNet,
        RTXviaNTRIP,
        RTXviaSV,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum roverBaseOptionsSurveyType
    {
        RTK,
        RTKAndInfill,
        RTKAndDataLogging,
        FastStatic,
        PPKinematic,
        RTDifferential,
        RTDifferentialAndInfill,
        RTDifferentialAndDataLogging,
        PPDifferential,
        NoGPS,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum satelliteDifferentialCorrectionType
    {
        NoCorrection,
        SBAS,
        OMNISTAR,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum satelliteSystemType
    {
        GPS,
        GLONASS,
        GALILEO,
        QZSS,
        BEIDOU,
        IRNSS,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum scaleApplicationMethodType
    {
        Free,
        FixedToOne,
        AlongLocalNorthingAxisOnly,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum scaleType
    {
        Fixed,
        Free,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum scanType
    {
        ScanFullCircle,
        ScanRectangle,
        ScanPolygon,
        ScanFullDome,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum servoType
    {
        HorizontalAngleOnly,
        HorizontalAndVerticalAngle,
        NoServo,
        VerticalAngleOnly,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum setHorizCircleModeType
    {
        DoNothing,
        Zero,
        SetToAzimuth,
        SetHorizontalNull,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum sideSlopeFromAlignMethodType
    {
        OffsetAndElevation,
        OffsetAndGrade,
        OffsetAndVerticalDistance,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum sideSlopeType
    {
        HorizontalAndVerticalDistance,
        GradeAndSlopeDistance,
        GradeAndHorizontalDistance,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum sightType
    {
        BackSight,
        ForeSight,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum skewMethodType
    {
        SkewByAzimuth,
        SkewByAngleForward,
        SkewByAngleBackward,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum stakeoutMapModeType
    {
        MovingMap,
        MovingCursor,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum stakeoutMethodType
    {
        ToThePoint,
        FromAPoint,
        FromStartPosition,
        FromLastPointStaked,
        PointRelativeToAzimuth,
        PointOffsetFromPoint,
        ToTheLine,
        ToTheArc,
        PointOffsetFromLine,
        PointOffsetFromArc,
        OffsetLine,
        OffsetArc,
        PointOnLine,
        PointOnArc,
        IntersectionPointOfArc,
        CentrePointOfArc,
        SlopeFromLine,
        SlopeFromArc,
        PointSkewOffsetFromLine,
        PointSkewOffsetFromArc,
        DistanceAlongLine,
        StationAndOffset,
        PositionOnRoad,
        SideSlopeFromAlignment,
        StationOnString,
        NearestOffset,
        StationAlongString,
        ToTheDTM,
        ToTheElevation,
        StationOnAlignment,
        StationSkewOffsetFromAlignment,
        StationSkewOffsetFromRoad,
        StationSkewOffsetFromString,
        StationOnAdditionalString,
        StationAlongAdditionalString,
        PositionFromFile,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum stakeoutOrientToType
    {
        OrientToHeading,
        OrientToNorth,
        OrientToReferenceAzimuth,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum stakeoutPointLabelsType
    {
        DesignName,
        AutoPointName,
        DesignCode,
        LastCodeUsed,
        DesignStationAndOffset,
        DesignNameWithPrefix,
        DesignNameWithSuffix,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum stakeoutTotalStationDeltasType
    {
        DistanceDeltas,
        AngleDistanceDeltas,
        AnglesSlope,
        AzimuthDistance,
        GridDeltas,
        StationOffset,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum stakeoutTotalStationViewModeType
    {
        InOutAndLeftRightView,
        DirectionAndDistanceView,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum stationSetupBacksightObservationUseType
    {
        NotUsed,
        VerticalOnly,
        HorizontalOnly,
        HorizontalAndVertical,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum stationType
    {
        Unknown,
        StationSetup,
        StationSetupPlus,
        StandardResection,
        HelmertResection,
        ReflineStationSetup,
        StationElevationSetup,
        ScanStation,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum stationingFormatType
    {
        [XmlEnum("1000.0")]
        Item10000,
        [XmlEnum("10+00.0")]
        Item100001,
        [XmlEnum("1+000.0")]
        Item100002,
        StationIndex,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum surveyEventType
    {
        StartBaseSurvey,
        StartRoverSurvey,
        AbortSurvey,
        EndSurvey,
        BaseStarted,
        ReceiverModeSetError,
        CommunicationsError,
        InfillSystemAdopted,
        RealtimeSystemAdopted,
        StartContinuous,
        EndContinuous,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum surveyMethodType
    {
        KeyedIn,
        Autonomous,
        Float,
        Fix,
        Copied,
        Code,
        WAAS,
        Inertial,
        NetworkFloat,
        NetworkFix,
        SingleWireLeveling,
        ThreeWireLeveling,
        ElectronicLevel,
        TrigLeveling,
        OmniSTARHP,
        OmniSTARVBS,
        xFillFloat,
        xFillFix,
        RTK,
        NetworkRTK,
        RTKxFill,
        RTX,
        RTXFast,
        Leveling,
        xFillX,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum surveyStyleDeviceType
    {
        None,
        GNSS,
        Conventional,
        Integrated,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum tectonicPlateNameType
    {
        Unknown,
        [XmlEnum("Aegean Sea")]
        AegeanSea,
        Altiplano,
        Amurian,
        Anatolia,
        Antarctica,
        Arabia,
        Australia,
        [XmlEnum("Balmoral Reef")]
        BalmoralReef,
        [XmlEnum("Banda Sea")]
        BandaSea,
        [XmlEnum("Birds Head")]
        BirdsHead,
        Burma,
        Capricorn,
        Caribbean,
        Caroline,
        Cocos,
        [XmlEnum("Conway Reef")]
        ConwayReef,
        Easter,
        Eurasia,
        Futuna,
        Galapagos,
        India,
        [XmlEnum("Juan de Fuca")]
        JuandeFuca,
        [XmlEnum("Juan Fernandez")]
        JuanFernandez,
        Kermadec,
        Lwandle,
        Macquarie,
        Manus,
        Maoke,
        Mariana,
        [XmlEnum("Molucca Sea")]
        MoluccaSea,
        Nazca,
        [XmlEnum("New Hebrides")]
        NewHebrides,
        Niuafoou,
        [XmlEnum("North America")]
        NorthAmerica,
        [XmlEnum("North Andes")]
        NorthAndes,
        [XmlEnum("North Bismarck")]
        NorthBismarck,
        Nubia,
        Okhotsk,
        Okinawa,
        Pacific,
        Panama,
        [XmlEnum("Philippine Sea")]
        PhilippineSea,
        Rivera,
        Sandwich,
        Scotia,
        Shetland,
        [XmlEnum("Solomon Sea")]
        SolomonSea,
        Somalia,
        [XmlEnum("South America")]
        SouthAmerica,
        [XmlEnum("South Bismarck")]
        SouthBismarck,
        Sunda,
        Sur,
        Timor,
        Tonga,
        Woodlark,
        Yangtze,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum tempUnitsType
    {
        Celsius,
        Fahrenheit,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum tiltEventType
    {
        Calibration,
        StartSurvey,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum tiltSensorStatusType
    {
        NotInitialised,
        Faulty,
        NotCalibrated,
        CalibratedOk,
        Cancelled,
        CalibrationFailed,
        CalibrationExpired,
        StateUnrecognized,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum timeFormatType
    {
        Local,
        UTC,
        GPSWeekSec,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum transformationMethodType
    {
        Line,
        Helmert,
        SevenParameter,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum transformationVerticalAdjustmentMethodType
    {
        NoAdjustment,
        ConstantAdjustment,
        InclinedPlane,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum triangleSolutionMethodType
    {
        [XmlEnum("Side-Side-Side")]
        SideSideSide,
        [XmlEnum("Angle-Side-Angle")]
        AngleSideAngle,
        [XmlEnum("Side-Angle-Angle")]
        SideAngleAngle,
        [XmlEnum("Side-Angle-Side")]
        SideAngleSide,
        [XmlEnum("Side-Side-Angle")]
        SideSideAngle,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum vertAdjType
    {
        NoAdjustment,
        InclinedPlane,
        GeoidModel,
        GeoidModelAndInclinedPlane,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum verticalAdjustmentType
    {
        NoAdjustment,
        ConstantAdjustment,
        InclinedPlane,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum verticalAngleType
    {
        VerticalAngle,
        Inclination,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum volumeComputationMethodType
    {
        AboveAnElevation,
        VoidVolume,
        SurfaceToElevation,
        SurfaceToSurface,
        StockpileDepression,
        SurfaceArea,
    }

    [Serializable]
    [GeneratedCode("xsd", "4.8.3928.0")]
    public enum volumeUnitsType
    {
        CubicMetres,
        CubicFeet,
        CubicUSSurveyFeet,
        CubicYards,
        CubicUSSurveyYards,
        AcreFeet,
        USAcreFeet,
    }
}
