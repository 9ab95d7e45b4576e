namespace Seltevel.Jobs.JobXMLSchema {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public partial class AverageResidual {
        
        private byte[] observationIDField;
        
        private booleanType includedInAverageComputationField;
        
        private gridDeltaType gridResidualField;
        
        private AngleResidual angleResidualField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="hexBinary")]
        public byte[] ObservationID {
            get {
                return this.observationIDField;
            }
            set {
                this.observationIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public booleanType IncludedInAverageComputation {
            get {
                return this.includedInAverageComputationField;
            }
            set {
                this.includedInAverageComputationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public gridDeltaType GridResidual {
            get {
                return this.gridResidualField;
            }
            set {
                this.gridResidualField = value;
            }
        }
        
        public AngleResidual AngleResidual {
            get {
                return this.angleResidualField;
            }
            set {
                this.angleResidualField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public partial class LineTransformationDefinition {
        
        private string startPointNameField;
        
        private horizGridPosType startPointGridField;
        
        private horizGridPosType startPointLocalGridField;
        
        private string endPointNameField;
        
        private horizGridPosType endPointGridField;
        
        private horizGridPosType endPointLocalGridField;
        
        private double computedGroundDistanceField;
        
        private double computedLocalGridDistanceField;
        
        private double deltaComputedHorizontalDistanceField;
        
        private scaleApplicationMethodType scaleApplicationMethodField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string StartPointName {
            get {
                return this.startPointNameField;
            }
            set {
                this.startPointNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public horizGridPosType StartPointGrid {
            get {
                return this.startPointGridField;
            }
            set {
                this.startPointGridField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public horizGridPosType StartPointLocalGrid {
            get {
                return this.startPointLocalGridField;
            }
            set {
                this.startPointLocalGridField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string EndPointName {
            get {
                return this.endPointNameField;
            }
            set {
                this.endPointNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public horizGridPosType EndPointGrid {
            get {
                return this.endPointGridField;
            }
            set {
                this.endPointGridField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public horizGridPosType EndPointLocalGrid {
            get {
                return this.endPointLocalGridField;
            }
            set {
                this.endPointLocalGridField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double ComputedGroundDistance {
            get {
                return this.computedGroundDistanceField;
            }
            set {
                this.computedGroundDistanceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double ComputedLocalGridDistance {
            get {
                return this.computedLocalGridDistanceField;
            }
            set {
                this.computedLocalGridDistanceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double DeltaComputedHorizontalDistance {
            get {
                return this.deltaComputedHorizontalDistanceField;
            }
            set {
                this.deltaComputedHorizontalDistanceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public scaleApplicationMethodType ScaleApplicationMethod {
            get {
                return this.scaleApplicationMethodField;
            }
            set {
                this.scaleApplicationMethodField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public partial class HorizontalParameters {
        
        private double originNorthField;
        
        private bool originNorthFieldSpecified;
        
        private double originEastField;
        
        private bool originEastFieldSpecified;
        
        private double translationNorthField;
        
        private bool translationNorthFieldSpecified;
        
        private double translationEastField;
        
        private bool translationEastFieldSpecified;
        
        private double rotationField;
        
        private bool rotationFieldSpecified;
        
        private double scaleFactorField;
        
        private bool scaleFactorFieldSpecified;
        
        private double translationNorthStandardErrorField;
        
        private bool translationNorthStandardErrorFieldSpecified;
        
        private double translationEastStandardErrorField;
        
        private bool translationEastStandardErrorFieldSpecified;
        
        private double rotationStandardErrorField;
        
        private bool rotationStandardErrorFieldSpecified;
        
        private double scaleFactorStandardErrorField;
        
        private bool scaleFactorStandardErrorFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double OriginNorth {
            get {
                return this.originNorthField;
            }
            set {
                this.originNorthField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OriginNorthSpecified {
            get {
                return this.originNorthFieldSpecified;
            }
            set {
                this.originNorthFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double OriginEast {
            get {
                return this.originEastField;
            }
            set {
                this.originEastField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OriginEastSpecified {
            get {
                return this.originEastFieldSpecified;
            }
            set {
                this.originEastFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double TranslationNorth {
            get {
                return this.translationNorthField;
            }
            set {
                this.translationNorthField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TranslationNorthSpecified {
            get {
                return this.translationNorthFieldSpecified;
            }
            set {
                this.translationNorthFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double TranslationEast {
            get {
                return this.translationEastField;
            }
            set {
                this.translationEastField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TranslationEastSpecified {
            get {
                return this.translationEastFieldSpecified;
            }
            set {
                this.translationEastFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double Rotation {
            get {
                return this.rotationField;
            }
            set {
                this.rotationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RotationSpecified {
            get {
                return this.rotationFieldSpecified;
            }
            set {
                this.rotationFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double ScaleFactor {
            get {
                return this.scaleFactorField;
            }
            set {
                this.scaleFactorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ScaleFactorSpecified {
            get {
                return this.scaleFactorFieldSpecified;
            }
            set {
                this.scaleFactorFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double TranslationNorthStandardError {
            get {
                return this.translationNorthStandardErrorField;
            }
            set {
                this.translationNorthStandardErrorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TranslationNorthStandardErrorSpecified {
            get {
                return this.translationNorthStandardErrorFieldSpecified;
            }
            set {
                this.translationNorthStandardErrorFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double TranslationEastStandardError {
            get {
                return this.translationEastStandardErrorField;
            }
            set {
                this.translationEastStandardErrorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TranslationEastStandardErrorSpecified {
            get {
                return this.translationEastStandardErrorFieldSpecified;
            }
            set {
                this.translationEastStandardErrorFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double RotationStandardError {
            get {
                return this.rotationStandardErrorField;
            }
            set {
                this.rotationStandardErrorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RotationStandardErrorSpecified {
            get {
                return this.rotationStandardErrorFieldSpecified;
            }
            set {
                this.rotationStandardErrorFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double ScaleFactorStandardError {
            get {
                return this.scaleFactorStandardErrorField;
            }
            set {
                this.scaleFactorStandardErrorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ScaleFactorStandardErrorSpecified {
            get {
                return this.scaleFactorStandardErrorFieldSpecified;
            }
            set {
                this.scaleFactorStandardErrorFieldSpecified = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public partial class VerticalParameters {
        
        private double originNorthField;
        
        private bool originNorthFieldSpecified;
        
        private double originEastField;
        
        private bool originEastFieldSpecified;
        
        private double slopeNorthPerUnitField;
        
        private bool slopeNorthPerUnitFieldSpecified;
        
        private double slopeEastPerUnitField;
        
        private bool slopeEastPerUnitFieldSpecified;
        
        private double constantAdjustmentField;
        
        private bool constantAdjustmentFieldSpecified;
        
        private double slopeNorthPerUnitStandardErrorField;
        
        private bool slopeNorthPerUnitStandardErrorFieldSpecified;
        
        private double slopeEastPerUnitStandardErrorField;
        
        private bool slopeEastPerUnitStandardErrorFieldSpecified;
        
        private double constantAdjustmentStandardErrorField;
        
        private bool constantAdjustmentStandardErrorFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double OriginNorth {
            get {
                return this.originNorthField;
            }
            set {
                this.originNorthField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OriginNorthSpecified {
            get {
                return this.originNorthFieldSpecified;
            }
            set {
                this.originNorthFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double OriginEast {
            get {
                return this.originEastField;
            }
            set {
                this.originEastField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OriginEastSpecified {
            get {
                return this.originEastFieldSpecified;
            }
            set {
                this.originEastFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double SlopeNorthPerUnit {
            get {
                return this.slopeNorthPerUnitField;
            }
            set {
                this.slopeNorthPerUnitField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SlopeNorthPerUnitSpecified {
            get {
                return this.slopeNorthPerUnitFieldSpecified;
            }
            set {
                this.slopeNorthPerUnitFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double SlopeEastPerUnit {
            get {
                return this.slopeEastPerUnitField;
            }
            set {
                this.slopeEastPerUnitField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SlopeEastPerUnitSpecified {
            get {
                return this.slopeEastPerUnitFieldSpecified;
            }
            set {
                this.slopeEastPerUnitFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double ConstantAdjustment {
            get {
                return this.constantAdjustmentField;
            }
            set {
                this.constantAdjustmentField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ConstantAdjustmentSpecified {
            get {
                return this.constantAdjustmentFieldSpecified;
            }
            set {
                this.constantAdjustmentFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double SlopeNorthPerUnitStandardError {
            get {
                return this.slopeNorthPerUnitStandardErrorField;
            }
            set {
                this.slopeNorthPerUnitStandardErrorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SlopeNorthPerUnitStandardErrorSpecified {
            get {
                return this.slopeNorthPerUnitStandardErrorFieldSpecified;
            }
            set {
                this.slopeNorthPerUnitStandardErrorFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double SlopeEastPerUnitStandardError {
            get {
                return this.slopeEastPerUnitStandardErrorField;
            }
            set {
                this.slopeEastPerUnitStandardErrorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SlopeEastPerUnitStandardErrorSpecified {
            get {
                return this.slopeEastPerUnitStandardErrorFieldSpecified;
            }
            set {
                this.slopeEastPerUnitStandardErrorFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double ConstantAdjustmentStandardError {
            get {
                return this.constantAdjustmentStandardErrorField;
            }
            set {
                this.constantAdjustmentStandardErrorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ConstantAdjustmentStandardErrorSpecified {
            get {
                return this.constantAdjustmentStandardErrorFieldSpecified;
            }
            set {
                this.constantAdjustmentStandardErrorFieldSpecified = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public partial class PointPair {
        
        private string gridPointNameField;
        
        private string localGridPointNameField;
        
        private calibDimensionType dimensionField;
        
        private string horizontalResidualField;
        
        private string verticalResidualField;
        
        private string residual3DField;
        
        private gridDeltaType gridResidualField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string GridPointName {
            get {
                return this.gridPointNameField;
            }
            set {
                this.gridPointNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string LocalGridPointName {
            get {
                return this.localGridPointNameField;
            }
            set {
                this.localGridPointNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public calibDimensionType Dimension {
            get {
                return this.dimensionField;
            }
            set {
                this.dimensionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string HorizontalResidual {
            get {
                return this.horizontalResidualField;
            }
            set {
                this.horizontalResidualField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string VerticalResidual {
            get {
                return this.verticalResidualField;
            }
            set {
                this.verticalResidualField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Residual3D {
            get {
                return this.residual3DField;
            }
            set {
                this.residual3DField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public gridDeltaType GridResidual {
            get {
                return this.gridResidualField;
            }
            set {
                this.gridResidualField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public partial class SevenParameterTransformationParameters {
        
        private double rotationXField;
        
        private bool rotationXFieldSpecified;
        
        private double rotationYField;
        
        private bool rotationYFieldSpecified;
        
        private double rotationZField;
        
        private bool rotationZFieldSpecified;
        
        private double translationXField;
        
        private bool translationXFieldSpecified;
        
        private double translationYField;
        
        private bool translationYFieldSpecified;
        
        private double translationZField;
        
        private bool translationZFieldSpecified;
        
        private double scaleFactorField;
        
        private bool scaleFactorFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double RotationX {
            get {
                return this.rotationXField;
            }
            set {
                this.rotationXField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RotationXSpecified {
            get {
                return this.rotationXFieldSpecified;
            }
            set {
                this.rotationXFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double RotationY {
            get {
                return this.rotationYField;
            }
            set {
                this.rotationYField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RotationYSpecified {
            get {
                return this.rotationYFieldSpecified;
            }
            set {
                this.rotationYFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double RotationZ {
            get {
                return this.rotationZField;
            }
            set {
                this.rotationZField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RotationZSpecified {
            get {
                return this.rotationZFieldSpecified;
            }
            set {
                this.rotationZFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double TranslationX {
            get {
                return this.translationXField;
            }
            set {
                this.translationXField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TranslationXSpecified {
            get {
                return this.translationXFieldSpecified;
            }
            set {
                this.translationXFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double TranslationY {
            get {
                return this.translationYField;
            }
            set {
                this.translationYField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TranslationYSpecified {
            get {
                return this.translationYFieldSpecified;
            }
            set {
                this.translationYFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double TranslationZ {
            get {
                return this.translationZField;
            }
            set {
                this.translationZField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TranslationZSpecified {
            get {
                return this.translationZFieldSpecified;
            }
            set {
                this.translationZFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double ScaleFactor {
            get {
                return this.scaleFactorField;
            }
            set {
                this.scaleFactorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ScaleFactorSpecified {
            get {
                return this.scaleFactorFieldSpecified;
            }
            set {
                this.scaleFactorFieldSpecified = value;
            }
        }
    }
}
