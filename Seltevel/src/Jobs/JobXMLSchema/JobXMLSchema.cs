namespace Seltevel.Jobs.JobXMLSchema {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public partial class QualityControl1 {
        
        private string minimumNumberOfSatellitesField;
        
        private string minGPSSVsField;
        
        private string minGLONASSSVsField;
        
        private string minGalileoSVsField;
        
        private string minQZSSSVsField;
        
        private string minBeiDouSVsField;
        
        private string numberOfSatellitesField;
        
        private string numGPSSVsField;
        
        private string numGLONASSSVsField;
        
        private string numGalileoSVsField;
        
        private string numQZSSSVsField;
        
        private string numBeiDouSVsField;
        
        private booleanType relativeDOPsField;
        
        private string pDOPField;
        
        private string gDOPField;
        
        private string hDOPField;
        
        private string vDOPField;
        
        private double pDOP_AtStoreField;
        
        private string gDOP_AtStoreField;
        
        private double hDOP_AtStoreField;
        
        private double vDOP_AtStoreField;
        
        private string rMSField;
        
        private string numberOfPositionsUsedField;
        
        private string horizontalStandardDeviationField;
        
        private string verticalStandardDeviationField;
        
        private GPSTimeType startTimeField;
        
        private GPSTimeType endTimeField;
        
        private monitorStatusType monitorStatusField;
        
        private double rTCMAgeField;
        
        private Warnings warningsField;
        
        private SV[] sVListField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="integer")]
        public string MinimumNumberOfSatellites {
            get {
                return this.minimumNumberOfSatellitesField;
            }
            set {
                this.minimumNumberOfSatellitesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="integer")]
        public string MinGPSSVs {
            get {
                return this.minGPSSVsField;
            }
            set {
                this.minGPSSVsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="integer")]
        public string MinGLONASSSVs {
            get {
                return this.minGLONASSSVsField;
            }
            set {
                this.minGLONASSSVsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="integer")]
        public string MinGalileoSVs {
            get {
                return this.minGalileoSVsField;
            }
            set {
                this.minGalileoSVsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="integer")]
        public string MinQZSSSVs {
            get {
                return this.minQZSSSVsField;
            }
            set {
                this.minQZSSSVsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="integer")]
        public string MinBeiDouSVs {
            get {
                return this.minBeiDouSVsField;
            }
            set {
                this.minBeiDouSVsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="integer")]
        public string NumberOfSatellites {
            get {
                return this.numberOfSatellitesField;
            }
            set {
                this.numberOfSatellitesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="integer")]
        public string NumGPSSVs {
            get {
                return this.numGPSSVsField;
            }
            set {
                this.numGPSSVsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="integer")]
        public string NumGLONASSSVs {
            get {
                return this.numGLONASSSVsField;
            }
            set {
                this.numGLONASSSVsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="integer")]
        public string NumGalileoSVs {
            get {
                return this.numGalileoSVsField;
            }
            set {
                this.numGalileoSVsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="integer")]
        public string NumQZSSSVs {
            get {
                return this.numQZSSSVsField;
            }
            set {
                this.numQZSSSVsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="integer")]
        public string NumBeiDouSVs {
            get {
                return this.numBeiDouSVsField;
            }
            set {
                this.numBeiDouSVsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public booleanType RelativeDOPs {
            get {
                return this.relativeDOPsField;
            }
            set {
                this.relativeDOPsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string PDOP {
            get {
                return this.pDOPField;
            }
            set {
                this.pDOPField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string GDOP {
            get {
                return this.gDOPField;
            }
            set {
                this.gDOPField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string HDOP {
            get {
                return this.hDOPField;
            }
            set {
                this.hDOPField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string VDOP {
            get {
                return this.vDOPField;
            }
            set {
                this.vDOPField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double PDOP_AtStore {
            get {
                return this.pDOP_AtStoreField;
            }
            set {
                this.pDOP_AtStoreField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string GDOP_AtStore {
            get {
                return this.gDOP_AtStoreField;
            }
            set {
                this.gDOP_AtStoreField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double HDOP_AtStore {
            get {
                return this.hDOP_AtStoreField;
            }
            set {
                this.hDOP_AtStoreField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double VDOP_AtStore {
            get {
                return this.vDOP_AtStoreField;
            }
            set {
                this.vDOP_AtStoreField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string RMS {
            get {
                return this.rMSField;
            }
            set {
                this.rMSField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="integer")]
        public string NumberOfPositionsUsed {
            get {
                return this.numberOfPositionsUsedField;
            }
            set {
                this.numberOfPositionsUsedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string HorizontalStandardDeviation {
            get {
                return this.horizontalStandardDeviationField;
            }
            set {
                this.horizontalStandardDeviationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string VerticalStandardDeviation {
            get {
                return this.verticalStandardDeviationField;
            }
            set {
                this.verticalStandardDeviationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public GPSTimeType StartTime {
            get {
                return this.startTimeField;
            }
            set {
                this.startTimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public GPSTimeType EndTime {
            get {
                return this.endTimeField;
            }
            set {
                this.endTimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public monitorStatusType MonitorStatus {
            get {
                return this.monitorStatusField;
            }
            set {
                this.monitorStatusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double RTCMAge {
            get {
                return this.rTCMAgeField;
            }
            set {
                this.rTCMAgeField = value;
            }
        }
        
        public Warnings Warnings {
            get {
                return this.warningsField;
            }
            set {
                this.warningsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("SV", IsNullable=false)]
        public SV[] SVList {
            get {
                return this.sVListField;
            }
            set {
                this.sVListField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public partial class QualityControl2 {
        
        private string numberOfSatellitesField;
        
        private string errorScaleField;
        
        private double vCVxxField;
        
        private double vCVxyField;
        
        private double vCVxzField;
        
        private double vCVyyField;
        
        private double vCVyzField;
        
        private double vCVzzField;
        
        private double unitVarianceField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="integer")]
        public string NumberOfSatellites {
            get {
                return this.numberOfSatellitesField;
            }
            set {
                this.numberOfSatellitesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ErrorScale {
            get {
                return this.errorScaleField;
            }
            set {
                this.errorScaleField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double VCVxx {
            get {
                return this.vCVxxField;
            }
            set {
                this.vCVxxField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double VCVxy {
            get {
                return this.vCVxyField;
            }
            set {
                this.vCVxyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double VCVxz {
            get {
                return this.vCVxzField;
            }
            set {
                this.vCVxzField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double VCVyy {
            get {
                return this.vCVyyField;
            }
            set {
                this.vCVyyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double VCVyz {
            get {
                return this.vCVyzField;
            }
            set {
                this.vCVyzField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double VCVzz {
            get {
                return this.vCVzzField;
            }
            set {
                this.vCVzzField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double UnitVariance {
            get {
                return this.unitVarianceField;
            }
            set {
                this.unitVarianceField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public partial class QualityControl3 {
        
        private double sigmaNorthField;
        
        private double sigmaEastField;
        
        private double sigmaElevationField;
        
        private double covarianceNorthEastField;
        
        private double semiMajorAxisField;
        
        private double semiMinorAxisField;
        
        private double orientationField;
        
        private double unitVarianceField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double SigmaNorth {
            get {
                return this.sigmaNorthField;
            }
            set {
                this.sigmaNorthField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double SigmaEast {
            get {
                return this.sigmaEastField;
            }
            set {
                this.sigmaEastField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double SigmaElevation {
            get {
                return this.sigmaElevationField;
            }
            set {
                this.sigmaElevationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double CovarianceNorthEast {
            get {
                return this.covarianceNorthEastField;
            }
            set {
                this.covarianceNorthEastField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double SemiMajorAxis {
            get {
                return this.semiMajorAxisField;
            }
            set {
                this.semiMajorAxisField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double SemiMinorAxis {
            get {
                return this.semiMinorAxisField;
            }
            set {
                this.semiMinorAxisField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double Orientation {
            get {
                return this.orientationField;
            }
            set {
                this.orientationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double UnitVariance {
            get {
                return this.unitVarianceField;
            }
            set {
                this.unitVarianceField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public partial class ResectionStandardErrors {
        
        private string northStandardErrorField;
        
        private string eastStandardErrorField;
        
        private string elevationStandardErrorField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string NorthStandardError {
            get {
                return this.northStandardErrorField;
            }
            set {
                this.northStandardErrorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string EastStandardError {
            get {
                return this.eastStandardErrorField;
            }
            set {
                this.eastStandardErrorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ElevationStandardError {
            get {
                return this.elevationStandardErrorField;
            }
            set {
                this.elevationStandardErrorField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public partial class CircularObject {
        
        private circularObjectMethodType methodField;
        
        private circleType firstRawObservationField;
        
        private circleType secondRawObservationField;
        
        private circleType thirdRawObservationField;
        
        private double radiusField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public circularObjectMethodType Method {
            get {
                return this.methodField;
            }
            set {
                this.methodField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public circleType FirstRawObservation {
            get {
                return this.firstRawObservationField;
            }
            set {
                this.firstRawObservationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public circleType SecondRawObservation {
            get {
                return this.secondRawObservationField;
            }
            set {
                this.secondRawObservationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public circleType ThirdRawObservation {
            get {
                return this.thirdRawObservationField;
            }
            set {
                this.thirdRawObservationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double Radius {
            get {
                return this.radiusField;
            }
            set {
                this.radiusField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public partial class RemoteObject {
        
        private circleType rawObservationField;
        
        private string objectHeightField;
        
        private string objectWidthField;
        
        private string basePointNameField;
        
        private byte[] basePointIDField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public circleType RawObservation {
            get {
                return this.rawObservationField;
            }
            set {
                this.rawObservationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ObjectHeight {
            get {
                return this.objectHeightField;
            }
            set {
                this.objectHeightField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ObjectWidth {
            get {
                return this.objectWidthField;
            }
            set {
                this.objectWidthField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string BasePointName {
            get {
                return this.basePointNameField;
            }
            set {
                this.basePointNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="hexBinary")]
        public byte[] BasePointID {
            get {
                return this.basePointIDField;
            }
            set {
                this.basePointIDField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public partial class EnteredData {
        
        private pointCreationType methodField;
        
        private string pointOneField;
        
        private string pointTwoField;
        
        private string pointThreeField;
        
        private string pointFourField;
        
        private string azimuthOneField;
        
        private string distanceOneField;
        
        private string azimuthTwoField;
        
        private string distanceTwoField;
        
        private string distanceThreeField;
        
        private string distanceFourField;
        
        private string distanceFiveField;
        
        private string distanceSixField;
        
        private string turnedAngleField;
        
        private string verticalOffsetField;
        
        private azimuthType azimuthTypeField;
        
        private distanceType distanceTypeField;
        
        private directionAlongLineType directionAlongLineField;
        
        private string referenceLinearEntityField;
        
        private string distanceAlongField;
        
        private string projectedDistanceField;
        
        private string verticalPlaneIntersectionStationIDField;
        
        private string verticalPlaneIntersectionBackBearingIDField;
        
        private circleType verticalPlaneIntersectionRayField;
        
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
        public string PointOne {
            get {
                return this.pointOneField;
            }
            set {
                this.pointOneField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string PointTwo {
            get {
                return this.pointTwoField;
            }
            set {
                this.pointTwoField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string PointThree {
            get {
                return this.pointThreeField;
            }
            set {
                this.pointThreeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string PointFour {
            get {
                return this.pointFourField;
            }
            set {
                this.pointFourField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string AzimuthOne {
            get {
                return this.azimuthOneField;
            }
            set {
                this.azimuthOneField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string DistanceOne {
            get {
                return this.distanceOneField;
            }
            set {
                this.distanceOneField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string AzimuthTwo {
            get {
                return this.azimuthTwoField;
            }
            set {
                this.azimuthTwoField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string DistanceTwo {
            get {
                return this.distanceTwoField;
            }
            set {
                this.distanceTwoField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string DistanceThree {
            get {
                return this.distanceThreeField;
            }
            set {
                this.distanceThreeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string DistanceFour {
            get {
                return this.distanceFourField;
            }
            set {
                this.distanceFourField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string DistanceFive {
            get {
                return this.distanceFiveField;
            }
            set {
                this.distanceFiveField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string DistanceSix {
            get {
                return this.distanceSixField;
            }
            set {
                this.distanceSixField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string TurnedAngle {
            get {
                return this.turnedAngleField;
            }
            set {
                this.turnedAngleField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string VerticalOffset {
            get {
                return this.verticalOffsetField;
            }
            set {
                this.verticalOffsetField = value;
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
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public distanceType DistanceType {
            get {
                return this.distanceTypeField;
            }
            set {
                this.distanceTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public directionAlongLineType DirectionAlongLine {
            get {
                return this.directionAlongLineField;
            }
            set {
                this.directionAlongLineField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ReferenceLinearEntity {
            get {
                return this.referenceLinearEntityField;
            }
            set {
                this.referenceLinearEntityField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string DistanceAlong {
            get {
                return this.distanceAlongField;
            }
            set {
                this.distanceAlongField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ProjectedDistance {
            get {
                return this.projectedDistanceField;
            }
            set {
                this.projectedDistanceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string VerticalPlaneIntersectionStationID {
            get {
                return this.verticalPlaneIntersectionStationIDField;
            }
            set {
                this.verticalPlaneIntersectionStationIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string VerticalPlaneIntersectionBackBearingID {
            get {
                return this.verticalPlaneIntersectionBackBearingIDField;
            }
            set {
                this.verticalPlaneIntersectionBackBearingIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public circleType VerticalPlaneIntersectionRay {
            get {
                return this.verticalPlaneIntersectionRayField;
            }
            set {
                this.verticalPlaneIntersectionRayField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public partial class DualPrismOffset {

        private circleType prismAObservationField;

        private circleType prismBObservationField;

        private double prismConstantAField;

        private double prismConstantBField;

        private string distanceABField;

        private double distanceBCField;

        private double toleranceABField;

        private string calculatedDistanceABField;

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public circleType PrismAObservation {
            get {
                return this.prismAObservationField;
            }
            set {
                this.prismAObservationField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public circleType PrismBObservation {
            get {
                return this.prismBObservationField;
            }
            set {
                this.prismBObservationField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double PrismConstantA {
            get {
                return this.prismConstantAField;
            }
            set {
                this.prismConstantAField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double PrismConstantB {
            get {
                return this.prismConstantBField;
            }
            set {
                this.prismConstantBField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string DistanceAB {
            get {
                return this.distanceABField;
            }
            set {
                this.distanceABField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double DistanceBC {
            get {
                return this.distanceBCField;
            }
            set {
                this.distanceBCField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double ToleranceAB {
            get {
                return this.toleranceABField;
            }
            set {
                this.toleranceABField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string CalculatedDistanceAB {
            get {
                return this.calculatedDistanceABField;
            }
            set {
                this.calculatedDistanceABField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public partial class AngleOffset {
        
        private byte[] targetIDField;
        
        private circleType firstRawObservationField;
        
        private circleType secondRawObservationField;
        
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
        public circleType FirstRawObservation {
            get {
                return this.firstRawObservationField;
            }
            set {
                this.firstRawObservationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public circleType SecondRawObservation {
            get {
                return this.secondRawObservationField;
            }
            set {
                this.secondRawObservationField = value;
            }
        }
    }
}
