namespace Seltevel.Jobs.JobXMLSchema {
    using System;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public partial class CoordinateSystem {
        
        private string systemNameField;
        
        private string zoneNameField;
        
        private string datumNameField;
        
        private ellipsoidRecType ellipsoidField;
        
        private TectonicPlate tectonicPlateField;
        
        private RTXRTKOffset rTXRTKOffsetField;
        
        private Projection projectionField;
        
        private LocalSite localSiteField;
        
        private datumRecType datumField;
        
        private horizAdjRecType horizontalAdjustmentField;
        
        private vertAdjRecType verticalAdjustmentField;
        
        private CombinedScaleFactor combinedScaleFactorField;
        
        private CalibrationPointPairs calibrationPointPairsField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string SystemName {
            get {
                return this.systemNameField;
            }
            set {
                this.systemNameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ZoneName {
            get {
                return this.zoneNameField;
            }
            set {
                this.zoneNameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string DatumName {
            get {
                return this.datumNameField;
            }
            set {
                this.datumNameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ellipsoidRecType Ellipsoid {
            get {
                return this.ellipsoidField;
            }
            set {
                this.ellipsoidField = value;
            }
        }
        
        /// <remarks/>
        public TectonicPlate TectonicPlate {
            get {
                return this.tectonicPlateField;
            }
            set {
                this.tectonicPlateField = value;
            }
        }
        
        /// <remarks/>
        public RTXRTKOffset RTXRTKOffset {
            get {
                return this.rTXRTKOffsetField;
            }
            set {
                this.rTXRTKOffsetField = value;
            }
        }
        
        /// <remarks/>
        public Projection Projection {
            get {
                return this.projectionField;
            }
            set {
                this.projectionField = value;
            }
        }
        
        /// <remarks/>
        public LocalSite LocalSite {
            get {
                return this.localSiteField;
            }
            set {
                this.localSiteField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public datumRecType Datum {
            get {
                return this.datumField;
            }
            set {
                this.datumField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public horizAdjRecType HorizontalAdjustment {
            get {
                return this.horizontalAdjustmentField;
            }
            set {
                this.horizontalAdjustmentField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public vertAdjRecType VerticalAdjustment {
            get {
                return this.verticalAdjustmentField;
            }
            set {
                this.verticalAdjustmentField = value;
            }
        }
        
        /// <remarks/>
        public CombinedScaleFactor CombinedScaleFactor {
            get {
                return this.combinedScaleFactorField;
            }
            set {
                this.combinedScaleFactorField = value;
            }
        }
        
        /// <remarks/>
        public CalibrationPointPairs CalibrationPointPairs {
            get {
                return this.calibrationPointPairsField;
            }
            set {
                this.calibrationPointPairsField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public partial class JobSettings {
        
        private NeighbourhoodAdjustment neighbourhoodAdjustmentField;
        
        private averagingType averagingField;
        
        private string description1Field;
        
        private string description2Field;
        
        private booleanType useAttributesOfBaseCodeField;
        
        private string measuredPointCSVFileNameField;
        
        /// <remarks/>
        public NeighbourhoodAdjustment NeighbourhoodAdjustment {
            get {
                return this.neighbourhoodAdjustmentField;
            }
            set {
                this.neighbourhoodAdjustmentField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public averagingType Averaging {
            get {
                return this.averagingField;
            }
            set {
                this.averagingField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Description1 {
            get {
                return this.description1Field;
            }
            set {
                this.description1Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Description2 {
            get {
                return this.description2Field;
            }
            set {
                this.description2Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public booleanType UseAttributesOfBaseCode {
            get {
                return this.useAttributesOfBaseCodeField;
            }
            set {
                this.useAttributesOfBaseCodeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string MeasuredPointCSVFileName {
            get {
                return this.measuredPointCSVFileNameField;
            }
            set {
                this.measuredPointCSVFileNameField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class InformationGroupInformation {
        
        private object nameField;
        
        private object valueField;
        
        private attributeType typeField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public object Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public object Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public attributeType Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public partial class Environment {
        
        private unitsRecType displaySettingsField;
        
        private CoordinateSystem coordinateSystemField;
        
        private jobPropertiesRecType jobPropertiesField;
        
        private JobSettings jobSettingsField;
        
        private AssociatedFiles associatedFilesField;
        
        private InformationGroup[] jobInformationField;
        
        private timeZoneRecType timeZoneField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public unitsRecType DisplaySettings {
            get {
                return this.displaySettingsField;
            }
            set {
                this.displaySettingsField = value;
            }
        }
        
        /// <remarks/>
        public CoordinateSystem CoordinateSystem {
            get {
                return this.coordinateSystemField;
            }
            set {
                this.coordinateSystemField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public jobPropertiesRecType JobProperties {
            get {
                return this.jobPropertiesField;
            }
            set {
                this.jobPropertiesField = value;
            }
        }
        
        /// <remarks/>
        public JobSettings JobSettings {
            get {
                return this.jobSettingsField;
            }
            set {
                this.jobSettingsField = value;
            }
        }
        
        /// <remarks/>
        public AssociatedFiles AssociatedFiles {
            get {
                return this.associatedFilesField;
            }
            set {
                this.associatedFilesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("InformationGroup", IsNullable=false)]
        public InformationGroup[] JobInformation {
            get {
                return this.jobInformationField;
            }
            set {
                this.jobInformationField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public timeZoneRecType TimeZone {
            get {
                return this.timeZoneField;
            }
            set {
                this.timeZoneField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public partial class JOBFile {
        
        private FieldBook fieldBookField;
        
        private Reductions reductionsField;
        
        private Environment environmentField;
        
        private string jobNameField;
        
        private double versionField;
        
        private string productField;
        
        private string productVersionField;
        
        private string productDBVersionField;
        
        private string controllerSerialNumberField;
        
        private string originalProductVersionField;
        
        private System.DateTime timeStampField;
        
        /// <remarks/>
        public FieldBook FieldBook {
            get {
                return this.fieldBookField;
            }
            set {
                this.fieldBookField = value;
            }
        }
        
        /// <remarks/>
        public Reductions Reductions {
            get {
                return this.reductionsField;
            }
            set {
                this.reductionsField = value;
            }
        }
        
        /// <remarks/>
        public Environment Environment {
            get {
                return this.environmentField;
            }
            set {
                this.environmentField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string jobName {
            get {
                return this.jobNameField;
            }
            set {
                this.jobNameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string product {
            get {
                return this.productField;
            }
            set {
                this.productField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string productVersion {
            get {
                return this.productVersionField;
            }
            set {
                this.productVersionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string productDBVersion {
            get {
                return this.productDBVersionField;
            }
            set {
                this.productDBVersionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string controllerSerialNumber {
            get {
                return this.controllerSerialNumberField;
            }
            set {
                this.controllerSerialNumberField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string originalProductVersion {
            get {
                return this.originalProductVersionField;
            }
            set {
                this.originalProductVersionField = value;
            }
        }
        
        /// <remarks/>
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
}
