namespace Seltevel.Jobs.JobXMLSchema {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class PointRecord {
        
        private string nameField;
        
        private string codeField;
        
        private descType description1Field;
        
        private descType description2Field;
        
        private pointCreationType methodField;
        
        private surveyMethodType surveyMethodField;
        
        private classificationType classificationField;
        
        private booleanType deletedField;
        
        private string sourceField;
        
        private gridPosType gridField;
        
        private localGridPosType localGridField;
        
        private gridPosType computedGridField;
        
        private localGridPosType computedLocalGridField;
        
        private WGS84 wGS84Field;
        
        private Local localField;
        
        private ECEF eCEFField;

        private RTXECEF rTXECEFField;

        private StationAndOffset stationAndOffsetField;
        
        private circleType circleField;
        
        private MTA mTAField;
        
        private LevelData levelDataField;
        
        private ReducedLevelData reducedLevelDataField;
        
        private ReducedLevelObsReferences reducedLevelObsReferencesField;
        
        private LaserOffset laserOffsetField;
        
        private polarType polarField;
        
        private polarType observationPolarDeltasField;
        
        private gridStdDeviationsType gridStandardDeviationsField;
        
        private AverageResidual[] averageResidualsField;
        
        private ECEFDeltas eCEFDeltasField;
        
        private Precision precisionField;
        
        private QualityControl1 qualityControl1Field;
        
        private QualityControl2 qualityControl2Field;
        
        private QualityControl3 qualityControl3Field;
        
        private byte[] stationIDField;
        
        private byte[] backBearingIDField;
        
        private byte[] targetIDField;
        
        private string pressureField;
        
        private string temperatureField;
        
        private byte[] referenceRecordIDField;
        
        private string rTK_BaseField;
        
        private byte[] antennaIDField;
        
        private string sourcePointField;
        
        private string basePointField;
        
        private double laserHeightField;
        
        private bool laserHeightFieldSpecified;
        
        private double laserTargetHeightField;
        
        private bool laserTargetHeightFieldSpecified;
        
        private double magneticDeclinationField;
        
        private bool magneticDeclinationFieldSpecified;
        
        private string azimuthField;
        
        private azimuthType azimuthTypeField;
        
        private bool azimuthTypeFieldSpecified;
        
        private distanceType distanceTypeField;
        
        private bool distanceTypeFieldSpecified;
        
        private Stakeout stakeoutField;
        
        private ResectionStandardErrors resectionStandardErrorsField;
        
        private DualPrismOffset dualPrismOffsetField;
        
        private CircularObject circularObjectField;
        
        private RemoteObject remoteObjectField;
        
        private EnteredData enteredDataField;
        
        private AngleOffset angleOffsetField;
        
        private DistanceOffset distanceOffsetField;
        
        private EchoSounding echoSoundingField;
        
        private Measure3DAxes measure3DAxesField;
        
        private PositionInTunnel positionInTunnelField;
        
        private MiningAutostake miningAutostakeField;
        
        private deviceAxisOrientationType deviceAxisOrientationField;
        
        private CustomXmlSubRecord customXmlSubRecordField;
        
        private photoObsType photogrammetryObsField;
        
        private PointOnPlane pointOnPlaneField;
        
        private Layer layerField;
        
        private GNSSVerticalOffset gNSSVerticalOffsetField;
        
        private measureToSurfacePointType measureToSurfacePointField;
        
        private Notes notesField;
        
        private Feature[] featuresField;
        
        private byte[] idField;
        
        private System.DateTime timeStampField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Code {
            get {
                return this.codeField;
            }
            set {
                this.codeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public descType Description1 {
            get {
                return this.description1Field;
            }
            set {
                this.description1Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public descType Description2 {
            get {
                return this.description2Field;
            }
            set {
                this.description2Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public pointCreationType Method {
            get {
                return this.methodField;
            }
            set {
                this.methodField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public surveyMethodType SurveyMethod {
            get {
                return this.surveyMethodField;
            }
            set {
                this.surveyMethodField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public classificationType Classification {
            get {
                return this.classificationField;
            }
            set {
                this.classificationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public booleanType Deleted {
            get {
                return this.deletedField;
            }
            set {
                this.deletedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Source {
            get {
                return this.sourceField;
            }
            set {
                this.sourceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public gridPosType Grid {
            get {
                return this.gridField;
            }
            set {
                this.gridField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public localGridPosType LocalGrid {
            get {
                return this.localGridField;
            }
            set {
                this.localGridField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public gridPosType ComputedGrid {
            get {
                return this.computedGridField;
            }
            set {
                this.computedGridField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public localGridPosType ComputedLocalGrid {
            get {
                return this.computedLocalGridField;
            }
            set {
                this.computedLocalGridField = value;
            }
        }
        
        public WGS84 WGS84 {
            get {
                return this.wGS84Field;
            }
            set {
                this.wGS84Field = value;
            }
        }
        
        public Local Local {
            get {
                return this.localField;
            }
            set {
                this.localField = value;
            }
        }
        
        public ECEF ECEF {
            get {
                return this.eCEFField;
            }
            set {
                this.eCEFField = value;
            }
        }

        public RTXECEF RTXECEF
        {
            get {
                return this.rTXECEFField;
            }
            set {
                this.rTXECEFField = value;
            }
        }
        
        public StationAndOffset StationAndOffset {
            get {
                return this.stationAndOffsetField;
            }
            set {
                this.stationAndOffsetField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public circleType Circle {
            get {
                return this.circleField;
            }
            set {
                this.circleField = value;
            }
        }
        
        public MTA MTA {
            get {
                return this.mTAField;
            }
            set {
                this.mTAField = value;
            }
        }
        
        public LevelData LevelData {
            get {
                return this.levelDataField;
            }
            set {
                this.levelDataField = value;
            }
        }
        
        public ReducedLevelData ReducedLevelData {
            get {
                return this.reducedLevelDataField;
            }
            set {
                this.reducedLevelDataField = value;
            }
        }
        
        public ReducedLevelObsReferences ReducedLevelObsReferences {
            get {
                return this.reducedLevelObsReferencesField;
            }
            set {
                this.reducedLevelObsReferencesField = value;
            }
        }
        
        public LaserOffset LaserOffset {
            get {
                return this.laserOffsetField;
            }
            set {
                this.laserOffsetField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public polarType Polar {
            get {
                return this.polarField;
            }
            set {
                this.polarField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public polarType ObservationPolarDeltas {
            get {
                return this.observationPolarDeltasField;
            }
            set {
                this.observationPolarDeltasField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public gridStdDeviationsType GridStandardDeviations {
            get {
                return this.gridStandardDeviationsField;
            }
            set {
                this.gridStandardDeviationsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("AverageResidual", IsNullable=false)]
        public AverageResidual[] AverageResiduals {
            get {
                return this.averageResidualsField;
            }
            set {
                this.averageResidualsField = value;
            }
        }
        
        public ECEFDeltas ECEFDeltas {
            get {
                return this.eCEFDeltasField;
            }
            set {
                this.eCEFDeltasField = value;
            }
        }
        
        public Precision Precision {
            get {
                return this.precisionField;
            }
            set {
                this.precisionField = value;
            }
        }
        
        public QualityControl1 QualityControl1 {
            get {
                return this.qualityControl1Field;
            }
            set {
                this.qualityControl1Field = value;
            }
        }
        
        public QualityControl2 QualityControl2 {
            get {
                return this.qualityControl2Field;
            }
            set {
                this.qualityControl2Field = value;
            }
        }
        
        public QualityControl3 QualityControl3 {
            get {
                return this.qualityControl3Field;
            }
            set {
                this.qualityControl3Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="hexBinary")]
        public byte[] StationID {
            get {
                return this.stationIDField;
            }
            set {
                this.stationIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="hexBinary")]
        public byte[] BackBearingID {
            get {
                return this.backBearingIDField;
            }
            set {
                this.backBearingIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="hexBinary")]
        public byte[] TargetID {
            get {
                return this.targetIDField;
            }
            set {
                this.targetIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Pressure {
            get {
                return this.pressureField;
            }
            set {
                this.pressureField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Temperature {
            get {
                return this.temperatureField;
            }
            set {
                this.temperatureField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="hexBinary")]
        public byte[] ReferenceRecordID {
            get {
                return this.referenceRecordIDField;
            }
            set {
                this.referenceRecordIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string RTK_Base {
            get {
                return this.rTK_BaseField;
            }
            set {
                this.rTK_BaseField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="hexBinary")]
        public byte[] AntennaID {
            get {
                return this.antennaIDField;
            }
            set {
                this.antennaIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string SourcePoint {
            get {
                return this.sourcePointField;
            }
            set {
                this.sourcePointField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string BasePoint {
            get {
                return this.basePointField;
            }
            set {
                this.basePointField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double LaserHeight {
            get {
                return this.laserHeightField;
            }
            set {
                this.laserHeightField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LaserHeightSpecified {
            get {
                return this.laserHeightFieldSpecified;
            }
            set {
                this.laserHeightFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double LaserTargetHeight {
            get {
                return this.laserTargetHeightField;
            }
            set {
                this.laserTargetHeightField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LaserTargetHeightSpecified {
            get {
                return this.laserTargetHeightFieldSpecified;
            }
            set {
                this.laserTargetHeightFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double MagneticDeclination {
            get {
                return this.magneticDeclinationField;
            }
            set {
                this.magneticDeclinationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MagneticDeclinationSpecified {
            get {
                return this.magneticDeclinationFieldSpecified;
            }
            set {
                this.magneticDeclinationFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Azimuth {
            get {
                return this.azimuthField;
            }
            set {
                this.azimuthField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public azimuthType AzimuthType {
            get {
                return this.azimuthTypeField;
            }
            set {
                this.azimuthTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AzimuthTypeSpecified {
            get {
                return this.azimuthTypeFieldSpecified;
            }
            set {
                this.azimuthTypeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public distanceType DistanceType {
            get {
                return this.distanceTypeField;
            }
            set {
                this.distanceTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DistanceTypeSpecified {
            get {
                return this.distanceTypeFieldSpecified;
            }
            set {
                this.distanceTypeFieldSpecified = value;
            }
        }
        
        public Stakeout Stakeout {
            get {
                return this.stakeoutField;
            }
            set {
                this.stakeoutField = value;
            }
        }
        
        public ResectionStandardErrors ResectionStandardErrors {
            get {
                return this.resectionStandardErrorsField;
            }
            set {
                this.resectionStandardErrorsField = value;
            }
        }
        
        public DualPrismOffset DualPrismOffset {
            get {
                return this.dualPrismOffsetField;
            }
            set {
                this.dualPrismOffsetField = value;
            }
        }
        
        public CircularObject CircularObject {
            get {
                return this.circularObjectField;
            }
            set {
                this.circularObjectField = value;
            }
        }
        
        public RemoteObject RemoteObject {
            get {
                return this.remoteObjectField;
            }
            set {
                this.remoteObjectField = value;
            }
        }
        
        public EnteredData EnteredData {
            get {
                return this.enteredDataField;
            }
            set {
                this.enteredDataField = value;
            }
        }
        
        public AngleOffset AngleOffset {
            get {
                return this.angleOffsetField;
            }
            set {
                this.angleOffsetField = value;
            }
        }
        
        public DistanceOffset DistanceOffset {
            get {
                return this.distanceOffsetField;
            }
            set {
                this.distanceOffsetField = value;
            }
        }
        
        public EchoSounding EchoSounding {
            get {
                return this.echoSoundingField;
            }
            set {
                this.echoSoundingField = value;
            }
        }
        
        public Measure3DAxes Measure3DAxes {
            get {
                return this.measure3DAxesField;
            }
            set {
                this.measure3DAxesField = value;
            }
        }
        
        public PositionInTunnel PositionInTunnel {
            get {
                return this.positionInTunnelField;
            }
            set {
                this.positionInTunnelField = value;
            }
        }
        
        public MiningAutostake MiningAutostake {
            get {
                return this.miningAutostakeField;
            }
            set {
                this.miningAutostakeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public deviceAxisOrientationType DeviceAxisOrientation {
            get {
                return this.deviceAxisOrientationField;
            }
            set {
                this.deviceAxisOrientationField = value;
            }
        }
        
        public CustomXmlSubRecord CustomXmlSubRecord {
            get {
                return this.customXmlSubRecordField;
            }
            set {
                this.customXmlSubRecordField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public photoObsType PhotogrammetryObs {
            get {
                return this.photogrammetryObsField;
            }
            set {
                this.photogrammetryObsField = value;
            }
        }
        
        public PointOnPlane PointOnPlane {
            get {
                return this.pointOnPlaneField;
            }
            set {
                this.pointOnPlaneField = value;
            }
        }
        
        public Layer Layer {
            get {
                return this.layerField;
            }
            set {
                this.layerField = value;
            }
        }
        
        public GNSSVerticalOffset GNSSVerticalOffset {
            get {
                return this.gNSSVerticalOffsetField;
            }
            set {
                this.gNSSVerticalOffsetField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public measureToSurfacePointType MeasureToSurfacePoint {
            get {
                return this.measureToSurfacePointField;
            }
            set {
                this.measureToSurfacePointField = value;
            }
        }
        
        public Notes Notes {
            get {
                return this.notesField;
            }
            set {
                this.notesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Feature", IsNullable=false)]
        public Feature[] Features {
            get {
                return this.featuresField;
            }
            set {
                this.featuresField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="hexBinary")]
        public byte[] ID {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public System.DateTime TimeStamp {
            get {
                return this.timeStampField;
            }
            set {
                this.timeStampField = value;
            }
        }

    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class Stakeout {
        
        private object[] itemsField;
        
        private ItemsChoiceType[] itemsElementNameField;
        
        [System.Xml.Serialization.XmlElementAttribute("AlignmentDesign", typeof(AlignmentDesign))]
        [System.Xml.Serialization.XmlElementAttribute("ArcDesign", typeof(lineArcDesignType), Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlElementAttribute("CatchPoint", typeof(CatchPoint))]
        [System.Xml.Serialization.XmlElementAttribute("CatchPointTemplateReport", typeof(CatchPointTemplateReport))]
        [System.Xml.Serialization.XmlElementAttribute("CrossSectionReport", typeof(CrossSectionReport))]
        [System.Xml.Serialization.XmlElementAttribute("DTMDeltas", typeof(DTMDeltas))]
        [System.Xml.Serialization.XmlElementAttribute("DTMDesign", typeof(DTMDesign))]
        [System.Xml.Serialization.XmlElementAttribute("DeltasRelativeToDTM", typeof(DeltasRelativeToDTM))]
        [System.Xml.Serialization.XmlElementAttribute("ElevationDesign", typeof(ElevationDesign))]
        [System.Xml.Serialization.XmlElementAttribute("ExtraPointDesignElevations", typeof(ExtraPointDesignElevations))]
        [System.Xml.Serialization.XmlElementAttribute("GridDeltas", typeof(gridDeltaType), Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlElementAttribute("LineDesign", typeof(lineArcDesignType), Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlElementAttribute("LinearDeltas", typeof(LinearDeltas))]
        [System.Xml.Serialization.XmlElementAttribute("Notes", typeof(Notes))]
        [System.Xml.Serialization.XmlElementAttribute("PointDesign", typeof(PointDesign))]
        [System.Xml.Serialization.XmlElementAttribute("PolarDeltas", typeof(polarType), Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlElementAttribute("ReferenceAlignment", typeof(ReferenceAlignment))]
        [System.Xml.Serialization.XmlElementAttribute("RoadDesign", typeof(RoadDesign))]
        [System.Xml.Serialization.XmlElementAttribute("SecondaryRoadDeltas", typeof(SecondaryRoadDeltas))]
        [System.Xml.Serialization.XmlElementAttribute("SlopeDesign", typeof(SlopeDesign))]
        [System.Xml.Serialization.XmlElementAttribute("StakeoutElevationDesign", typeof(StakeoutElevationDesign))]
        [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemsElementName")]
        public object[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("ItemsElementName")]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ItemsChoiceType[] ItemsElementName {
            get {
                return this.itemsElementNameField;
            }
            set {
                this.itemsElementNameField = value;
            }
        }
    }
}
