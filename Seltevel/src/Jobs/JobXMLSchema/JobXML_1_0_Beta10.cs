#pragma warning disable 1591

namespace Seltevel.Jobs.JobXMLSchema {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class LaserOffset {
        
        private double azimuthField;
        
        private double verticalAngleField;
        
        private double slopeDistanceField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double Azimuth {
            get {
                return this.azimuthField;
            }
            set {
                this.azimuthField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double VerticalAngle {
            get {
                return this.verticalAngleField;
            }
            set {
                this.verticalAngleField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double SlopeDistance {
            get {
                return this.slopeDistanceField;
            }
            set {
                this.slopeDistanceField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class MTA {
        
        private double horizontalCircleField;
        
        private string verticalCircleField;
        
        private string eDMDistanceField;
        
        private string horizontalCircleStandardErrorField;
        
        private string verticalCircleStandardErrorField;
        
        private string eDMDistanceStandardErrorField;
        
        private string numberOfHorizontalAnglesField;
        
        private string numberOfVerticalAnglesField;
        
        private string numberOfDistancesField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double HorizontalCircle {
            get {
                return this.horizontalCircleField;
            }
            set {
                this.horizontalCircleField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string VerticalCircle {
            get {
                return this.verticalCircleField;
            }
            set {
                this.verticalCircleField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string EDMDistance {
            get {
                return this.eDMDistanceField;
            }
            set {
                this.eDMDistanceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string HorizontalCircleStandardError {
            get {
                return this.horizontalCircleStandardErrorField;
            }
            set {
                this.horizontalCircleStandardErrorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string VerticalCircleStandardError {
            get {
                return this.verticalCircleStandardErrorField;
            }
            set {
                this.verticalCircleStandardErrorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string EDMDistanceStandardError {
            get {
                return this.eDMDistanceStandardErrorField;
            }
            set {
                this.eDMDistanceStandardErrorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="integer")]
        public string NumberOfHorizontalAngles {
            get {
                return this.numberOfHorizontalAnglesField;
            }
            set {
                this.numberOfHorizontalAnglesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="integer")]
        public string NumberOfVerticalAngles {
            get {
                return this.numberOfVerticalAnglesField;
            }
            set {
                this.numberOfVerticalAnglesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="integer")]
        public string NumberOfDistances {
            get {
                return this.numberOfDistancesField;
            }
            set {
                this.numberOfDistancesField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class LevelObservations {
        
        private LevelData[] itemsField;
        
        [System.Xml.Serialization.XmlElementAttribute("LevelData")]
        public LevelData[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class LevelData {
        
        private byte[] loopIDField;
        
        private byte[] targetIDField;
        
        private levelMethodType levelMethodField;
        
        private double upperWireField;
        
        private bool upperWireFieldSpecified;
        
        private double centreWireField;
        
        private bool centreWireFieldSpecified;
        
        private double lowerWireField;
        
        private bool lowerWireFieldSpecified;
        
        private double stadiaConstantField;
        
        private bool stadiaConstantFieldSpecified;
        
        private double verticalReadingField;
        
        private bool verticalReadingFieldSpecified;
        
        private double horizontalDistanceField;
        
        private bool horizontalDistanceFieldSpecified;
        
        private double face1VerticalCircleField;

        private bool face1VerticalCircleFieldSpecified;
        
        private double face1EDMDistanceField;

        private bool face1EDMDistanceFieldSpecified;        
        
        private double face2VerticalCircleField;

        private bool face2VerticalCircleFieldSpecified;
        
        private double face2EDMDistanceField;

        private bool face2EDMDistanceFieldSpecified;
        
        private string numberOfMeasurementsField;
        
        private double standardDeviationField;
        
        private bool standardDeviationFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="hexBinary")]
        public byte[] LoopID {
            get {
                return this.loopIDField;
            }
            set {
                this.loopIDField = value;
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
        public levelMethodType LevelMethod {
            get {
                return this.levelMethodField;
            }
            set {
                this.levelMethodField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double UpperWire {
            get {
                return this.upperWireField;
            }
            set {
                this.upperWireField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UpperWireSpecified {
            get {
                return this.upperWireFieldSpecified;
            }
            set {
                this.upperWireFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double CentreWire {
            get {
                return this.centreWireField;
            }
            set {
                this.centreWireField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CentreWireSpecified {
            get {
                return this.centreWireFieldSpecified;
            }
            set {
                this.centreWireFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double LowerWire {
            get {
                return this.lowerWireField;
            }
            set {
                this.lowerWireField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LowerWireSpecified {
            get {
                return this.lowerWireFieldSpecified;
            }
            set {
                this.lowerWireFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double StadiaConstant {
            get {
                return this.stadiaConstantField;
            }
            set {
                this.stadiaConstantField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StadiaConstantSpecified {
            get {
                return this.stadiaConstantFieldSpecified;
            }
            set {
                this.stadiaConstantFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double VerticalReading {
            get {
                return this.verticalReadingField;
            }
            set {
                this.verticalReadingField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VerticalReadingSpecified {
            get {
                return this.verticalReadingFieldSpecified;
            }
            set {
                this.verticalReadingFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double HorizontalDistance {
            get {
                return this.horizontalDistanceField;
            }
            set {
                this.horizontalDistanceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HorizontalDistanceSpecified {
            get {
                return this.horizontalDistanceFieldSpecified;
            }
            set {
                this.horizontalDistanceFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double Face1VerticalCircle {
            get {
                return this.face1VerticalCircleField;
            }
            set {
                this.face1VerticalCircleField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Face1VerticalCircleSpecified {
            get {
                return this.face1VerticalCircleFieldSpecified;
            }
            set {
                this.face1VerticalCircleFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double Face1EDMDistance {
            get {
                return this.face1EDMDistanceField;
            }
            set {
                this.face1EDMDistanceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Face1EDMDistanceSpecified {
            get {
                return this.face1EDMDistanceFieldSpecified;
            }
            set {
                this.face1EDMDistanceFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double Face2VerticalCircle {
            get {
                return this.face2VerticalCircleField;
            }
            set {
                this.face2VerticalCircleField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Face2VerticalCircleSpecified {
            get {
                return this.face2VerticalCircleFieldSpecified;
            }
            set {
                this.face2VerticalCircleFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double Face2EDMDistance {
            get {
                return this.face2EDMDistanceField;
            }
            set {
                this.face2EDMDistanceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Face2EDMDistanceSpecified {
            get {
                return this.face2EDMDistanceFieldSpecified;
            }
            set {
                this.face2EDMDistanceFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="integer")]
        public string NumberOfMeasurements {
            get {
                return this.numberOfMeasurementsField;
            }
            set {
                this.numberOfMeasurementsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double StandardDeviation {
            get {
                return this.standardDeviationField;
            }
            set {
                this.standardDeviationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StandardDeviationSpecified {
            get {
                return this.standardDeviationFieldSpecified;
            }
            set {
                this.standardDeviationFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class ReducedLevelData {
        
        private byte[] loopIDField;
        
        private levelPointType pointTypeField;
        
        private double verticalReadingField;
        
        private double backSightElevationField;
        
        private bool backSightElevationFieldSpecified;
        
        private double instrumentAxisElevationField;
        
        private bool instrumentAxisElevationFieldSpecified;
        
        private double foreSightElevationField;
        
        private bool foreSightElevationFieldSpecified;
        
        private string horizontalDistanceField;
        
        private string numberOfMeasurementsField;
        
        private double standardDeviationField;
        
        private bool standardDeviationFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="hexBinary")]
        public byte[] LoopID {
            get {
                return this.loopIDField;
            }
            set {
                this.loopIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public levelPointType PointType {
            get {
                return this.pointTypeField;
            }
            set {
                this.pointTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double VerticalReading {
            get {
                return this.verticalReadingField;
            }
            set {
                this.verticalReadingField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double BackSightElevation {
            get {
                return this.backSightElevationField;
            }
            set {
                this.backSightElevationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BackSightElevationSpecified {
            get {
                return this.backSightElevationFieldSpecified;
            }
            set {
                this.backSightElevationFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double InstrumentAxisElevation {
            get {
                return this.instrumentAxisElevationField;
            }
            set {
                this.instrumentAxisElevationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool InstrumentAxisElevationSpecified {
            get {
                return this.instrumentAxisElevationFieldSpecified;
            }
            set {
                this.instrumentAxisElevationFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double ForeSightElevation {
            get {
                return this.foreSightElevationField;
            }
            set {
                this.foreSightElevationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ForeSightElevationSpecified {
            get {
                return this.foreSightElevationFieldSpecified;
            }
            set {
                this.foreSightElevationFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string HorizontalDistance {
            get {
                return this.horizontalDistanceField;
            }
            set {
                this.horizontalDistanceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="integer")]
        public string NumberOfMeasurements {
            get {
                return this.numberOfMeasurementsField;
            }
            set {
                this.numberOfMeasurementsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double StandardDeviation {
            get {
                return this.standardDeviationField;
            }
            set {
                this.standardDeviationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StandardDeviationSpecified {
            get {
                return this.standardDeviationFieldSpecified;
            }
            set {
                this.standardDeviationFieldSpecified = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class ReducedLevelDataRecord {
        
        private byte[] loopIDField;
        
        private string pointObservedField;
        
        private sightType sightTypeField;
        
        private levelMethodType levelMethodField;
        
        private bool levelMethodFieldSpecified;
        
        private levelPointType pointTypeField;
        
        private double verticalReadingField;
        
        private double backSightElevationField;
        
        private bool backSightElevationFieldSpecified;
        
        private double instrumentAxisElevationField;
        
        private bool instrumentAxisElevationFieldSpecified;
        
        private double foreSightElevationField;
        
        private bool foreSightElevationFieldSpecified;
        
        private LevelData[] levelObservationsField;
        
        private string horizontalDistanceField;
        
        private string numberOfMeasurementsField;
        
        private double standardDeviationField;
        
        private bool standardDeviationFieldSpecified;
        
        private Notes notesField;
        
        private byte[] idField;
        
        private System.DateTime timeStampField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="hexBinary")]
        public byte[] LoopID {
            get {
                return this.loopIDField;
            }
            set {
                this.loopIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string PointObserved {
            get {
                return this.pointObservedField;
            }
            set {
                this.pointObservedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public sightType SightType {
            get {
                return this.sightTypeField;
            }
            set {
                this.sightTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public levelMethodType LevelMethod {
            get {
                return this.levelMethodField;
            }
            set {
                this.levelMethodField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LevelMethodSpecified {
            get {
                return this.levelMethodFieldSpecified;
            }
            set {
                this.levelMethodFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public levelPointType PointType {
            get {
                return this.pointTypeField;
            }
            set {
                this.pointTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double VerticalReading {
            get {
                return this.verticalReadingField;
            }
            set {
                this.verticalReadingField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double BackSightElevation {
            get {
                return this.backSightElevationField;
            }
            set {
                this.backSightElevationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BackSightElevationSpecified {
            get {
                return this.backSightElevationFieldSpecified;
            }
            set {
                this.backSightElevationFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double InstrumentAxisElevation {
            get {
                return this.instrumentAxisElevationField;
            }
            set {
                this.instrumentAxisElevationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool InstrumentAxisElevationSpecified {
            get {
                return this.instrumentAxisElevationFieldSpecified;
            }
            set {
                this.instrumentAxisElevationFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double ForeSightElevation {
            get {
                return this.foreSightElevationField;
            }
            set {
                this.foreSightElevationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ForeSightElevationSpecified {
            get {
                return this.foreSightElevationFieldSpecified;
            }
            set {
                this.foreSightElevationFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("LevelData", IsNullable=false)]
        public LevelData[] LevelObservations {
            get {
                return this.levelObservationsField;
            }
            set {
                this.levelObservationsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string HorizontalDistance {
            get {
                return this.horizontalDistanceField;
            }
            set {
                this.horizontalDistanceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="integer")]
        public string NumberOfMeasurements {
            get {
                return this.numberOfMeasurementsField;
            }
            set {
                this.numberOfMeasurementsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double StandardDeviation {
            get {
                return this.standardDeviationField;
            }
            set {
                this.standardDeviationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StandardDeviationSpecified {
            get {
                return this.standardDeviationFieldSpecified;
            }
            set {
                this.standardDeviationFieldSpecified = value;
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
    public class ReducedLevelObsReferences {
        
        private byte[] reducedLevelBacksightIdField;
        
        private byte[] reducedLevelForesightIdField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="hexBinary")]
        public byte[] ReducedLevelBacksightId {
            get {
                return this.reducedLevelBacksightIdField;
            }
            set {
                this.reducedLevelBacksightIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="hexBinary")]
        public byte[] ReducedLevelForesightId {
            get {
                return this.reducedLevelForesightIdField;
            }
            set {
                this.reducedLevelForesightIdField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class Warnings {
        
        private qualityWarningType excessVibrationWarningField;
        
        private bool excessVibrationWarningFieldSpecified;
        
        private qualityWarningType excessVibrationAtStorageField;
        
        private bool excessVibrationAtStorageFieldSpecified;
        
        private qualityWarningType excessTiltWarningField;
        
        private qualityWarningType excessTiltAtStorageField;
        
        private qualityWarningType excessMovementWarningField;
        
        private qualityWarningType excessMovementAtStorageField;
        
        private qualityWarningType poorPrecisionsWarningField;
        
        private qualityWarningType poorPrecisionsAtStorageField;
        
        private qualityWarningType magneticDisturbanceWarningField;
        
        private qualityWarningType magneticDisturbanceAtStorageField;
        
        private qualityWarningType badEnvironmentWarningField;
        
        private qualityWarningType badEnvironmentAtStorageField;
        
        private qualityWarningType aINSAlignmentWarningField;
        
        private qualityWarningType aINSAlignmentAtStorageField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public qualityWarningType ExcessVibrationWarning {
            get {
                return this.excessVibrationWarningField;
            }
            set {
                this.excessVibrationWarningField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ExcessVibrationWarningSpecified {
            get {
                return this.excessVibrationWarningFieldSpecified;
            }
            set {
                this.excessVibrationWarningFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public qualityWarningType ExcessVibrationAtStorage {
            get {
                return this.excessVibrationAtStorageField;
            }
            set {
                this.excessVibrationAtStorageField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ExcessVibrationAtStorageSpecified {
            get {
                return this.excessVibrationAtStorageFieldSpecified;
            }
            set {
                this.excessVibrationAtStorageFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public qualityWarningType ExcessTiltWarning {
            get {
                return this.excessTiltWarningField;
            }
            set {
                this.excessTiltWarningField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public qualityWarningType ExcessTiltAtStorage {
            get {
                return this.excessTiltAtStorageField;
            }
            set {
                this.excessTiltAtStorageField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public qualityWarningType ExcessMovementWarning {
            get {
                return this.excessMovementWarningField;
            }
            set {
                this.excessMovementWarningField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public qualityWarningType ExcessMovementAtStorage {
            get {
                return this.excessMovementAtStorageField;
            }
            set {
                this.excessMovementAtStorageField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public qualityWarningType PoorPrecisionsWarning {
            get {
                return this.poorPrecisionsWarningField;
            }
            set {
                this.poorPrecisionsWarningField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public qualityWarningType PoorPrecisionsAtStorage {
            get {
                return this.poorPrecisionsAtStorageField;
            }
            set {
                this.poorPrecisionsAtStorageField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public qualityWarningType MagneticDisturbanceWarning {
            get {
                return this.magneticDisturbanceWarningField;
            }
            set {
                this.magneticDisturbanceWarningField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public qualityWarningType MagneticDisturbanceAtStorage {
            get {
                return this.magneticDisturbanceAtStorageField;
            }
            set {
                this.magneticDisturbanceAtStorageField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public qualityWarningType BadEnvironmentWarning {
            get {
                return this.badEnvironmentWarningField;
            }
            set {
                this.badEnvironmentWarningField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public qualityWarningType BadEnvironmentAtStorage {
            get {
                return this.badEnvironmentAtStorageField;
            }
            set {
                this.badEnvironmentAtStorageField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public qualityWarningType AINSAlignmentWarning {
            get {
                return this.aINSAlignmentWarningField;
            }
            set {
                this.aINSAlignmentWarningField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public qualityWarningType AINSAlignmentAtStorage {
            get {
                return this.aINSAlignmentAtStorageField;
            }
            set {
                this.aINSAlignmentAtStorageField = value;
            }
        }
    }


    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class SV {
        
        private string numberField;
        
        private satelliteSystemType systemField;
        
        [global::System.Xml.Serialization.XmlAttributeAttribute(DataType="integer")]
        public string Number {
            get {
                return this.numberField;
            }
            set {
                this.numberField = value;
            }
        }
        
        [global::System.Xml.Serialization.XmlAttributeAttribute()]
        public satelliteSystemType System {
            get {
                return this.systemField;
            }
            set {
                this.systemField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class SVList {
        
        private SV[] itemsField;
        
        [System.Xml.Serialization.XmlElementAttribute("SV")]
        public SV[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
    }
}

#pragma warning restore 1591
