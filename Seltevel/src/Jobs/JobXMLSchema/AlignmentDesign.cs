namespace Seltevel.Jobs.JobXMLSchema {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class AlignmentDesign {
        
        private string nameField;
        
        private string codeField;
        
        private stakeoutMethodType stakeoutMethodField;
        
        private double stationField;
        
        private EquatedStation equatedStationField;
        
        private string stationClassField;
        
        private string offsetField;
        
        private string elevationField;
        
        private string originalDesignElevationField;
        
        private constOffsetAppliedType horizontalConstructionOffsetAppliedField;
        
        private constVertOffsetAppliedType verticalConstructionOffsetAppliedField;
        
        private booleanType horizontalConstructionOffsetCalculatedField;
        
        private string horizontalConstructionOffsetField;
        
        private string verticalConstructionOffsetField;
        
        private string stationConstructionOffsetField;
        
        private double sideSlopeGradeField;
        
        private bool sideSlopeGradeFieldSpecified;
        
        private double ditchOffsetField;
        
        private bool ditchOffsetFieldSpecified;
        
        private SideSlopeFromAlignmentHingeDefinition sideSlopeFromAlignmentHingeDefinitionField;
        
        private skewMethodType skewMethodField;
        
        private bool skewMethodFieldSpecified;
        
        private string skewAzimuthField;
        
        private string skewAngleField;
        
        private string selectedElevationField;
        
        private string adjustedElevationField;
        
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
        public stakeoutMethodType StakeoutMethod {
            get {
                return this.stakeoutMethodField;
            }
            set {
                this.stakeoutMethodField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double Station {
            get {
                return this.stationField;
            }
            set {
                this.stationField = value;
            }
        }
        
        public EquatedStation EquatedStation {
            get {
                return this.equatedStationField;
            }
            set {
                this.equatedStationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string StationClass {
            get {
                return this.stationClassField;
            }
            set {
                this.stationClassField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Offset {
            get {
                return this.offsetField;
            }
            set {
                this.offsetField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Elevation {
            get {
                return this.elevationField;
            }
            set {
                this.elevationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string OriginalDesignElevation {
            get {
                return this.originalDesignElevationField;
            }
            set {
                this.originalDesignElevationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public constOffsetAppliedType HorizontalConstructionOffsetApplied {
            get {
                return this.horizontalConstructionOffsetAppliedField;
            }
            set {
                this.horizontalConstructionOffsetAppliedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public constVertOffsetAppliedType VerticalConstructionOffsetApplied {
            get {
                return this.verticalConstructionOffsetAppliedField;
            }
            set {
                this.verticalConstructionOffsetAppliedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public booleanType HorizontalConstructionOffsetCalculated {
            get {
                return this.horizontalConstructionOffsetCalculatedField;
            }
            set {
                this.horizontalConstructionOffsetCalculatedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string HorizontalConstructionOffset {
            get {
                return this.horizontalConstructionOffsetField;
            }
            set {
                this.horizontalConstructionOffsetField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string VerticalConstructionOffset {
            get {
                return this.verticalConstructionOffsetField;
            }
            set {
                this.verticalConstructionOffsetField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string StationConstructionOffset {
            get {
                return this.stationConstructionOffsetField;
            }
            set {
                this.stationConstructionOffsetField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double SideSlopeGrade {
            get {
                return this.sideSlopeGradeField;
            }
            set {
                this.sideSlopeGradeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SideSlopeGradeSpecified {
            get {
                return this.sideSlopeGradeFieldSpecified;
            }
            set {
                this.sideSlopeGradeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double DitchOffset {
            get {
                return this.ditchOffsetField;
            }
            set {
                this.ditchOffsetField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DitchOffsetSpecified {
            get {
                return this.ditchOffsetFieldSpecified;
            }
            set {
                this.ditchOffsetFieldSpecified = value;
            }
        }
        
        public SideSlopeFromAlignmentHingeDefinition SideSlopeFromAlignmentHingeDefinition {
            get {
                return this.sideSlopeFromAlignmentHingeDefinitionField;
            }
            set {
                this.sideSlopeFromAlignmentHingeDefinitionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public skewMethodType SkewMethod {
            get {
                return this.skewMethodField;
            }
            set {
                this.skewMethodField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SkewMethodSpecified {
            get {
                return this.skewMethodFieldSpecified;
            }
            set {
                this.skewMethodFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string SkewAzimuth {
            get {
                return this.skewAzimuthField;
            }
            set {
                this.skewAzimuthField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string SkewAngle {
            get {
                return this.skewAngleField;
            }
            set {
                this.skewAngleField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string SelectedElevation {
            get {
                return this.selectedElevationField;
            }
            set {
                this.selectedElevationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string AdjustedElevation {
            get {
                return this.adjustedElevationField;
            }
            set {
                this.adjustedElevationField = value;
            }
        }
    }
}
