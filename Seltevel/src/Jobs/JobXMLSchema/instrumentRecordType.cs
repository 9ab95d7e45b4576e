namespace Seltevel.Jobs.JobXMLSchema {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(instrumentRecWithIDType))]
    public partial class instrumentRecordType {
        
        private string typeField;
        
        private string refractiveIndexField;
        
        private string carrierWavelengthField;
        
        private measurementModeType eDMMeasurementModeField;
        
        private setHorizCircleModeType setHorizontalCircleModeField;
        
        private servoType servoField;
        
        private string anglesOnlyRateField;
        
        private booleanType turnToZeroField;
        
        private string averageMeasurementsField;
        
        private string horizontalAnglePrecisionField;
        
        private string verticalAnglePrecisionField;
        
        private string eDMPrecisionField;
        
        private string eDMppmField;
        
        private precisionsSourceType instrumentPrecisionsSourceField;
        
        private double centeringErrorField;
        
        private double backsightCenteringErrorField;
        
        private string modelField;
        
        private string serialField;
        
        private string firmwareVersionField;
        
        private string userDefinedNameField;
        
        private string instrumentAppliedHorizontalCollimationField;
        
        private string instrumentAppliedVerticalCollimationField;
        
        private string instrumentAppliedAutolockHorizontalCollimationField;
        
        private string instrumentAppliedAutolockVerticalCollimationField;
        
        private string trunionAxisTiltCorrectionField;
        
        private string instrumentAppliedEDMConstantField;
        
        private string atmosphericCorrectionCoefficientField;
        
        private string levelAdditiveConstantField;
        
        private Notes notesField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string RefractiveIndex {
            get {
                return this.refractiveIndexField;
            }
            set {
                this.refractiveIndexField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string CarrierWavelength {
            get {
                return this.carrierWavelengthField;
            }
            set {
                this.carrierWavelengthField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public measurementModeType EDMMeasurementMode {
            get {
                return this.eDMMeasurementModeField;
            }
            set {
                this.eDMMeasurementModeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public setHorizCircleModeType SetHorizontalCircleMode {
            get {
                return this.setHorizontalCircleModeField;
            }
            set {
                this.setHorizontalCircleModeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public servoType Servo {
            get {
                return this.servoField;
            }
            set {
                this.servoField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string AnglesOnlyRate {
            get {
                return this.anglesOnlyRateField;
            }
            set {
                this.anglesOnlyRateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public booleanType TurnToZero {
            get {
                return this.turnToZeroField;
            }
            set {
                this.turnToZeroField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="integer")]
        public string AverageMeasurements {
            get {
                return this.averageMeasurementsField;
            }
            set {
                this.averageMeasurementsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string HorizontalAnglePrecision {
            get {
                return this.horizontalAnglePrecisionField;
            }
            set {
                this.horizontalAnglePrecisionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string VerticalAnglePrecision {
            get {
                return this.verticalAnglePrecisionField;
            }
            set {
                this.verticalAnglePrecisionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string EDMPrecision {
            get {
                return this.eDMPrecisionField;
            }
            set {
                this.eDMPrecisionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string EDMppm {
            get {
                return this.eDMppmField;
            }
            set {
                this.eDMppmField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public precisionsSourceType InstrumentPrecisionsSource {
            get {
                return this.instrumentPrecisionsSourceField;
            }
            set {
                this.instrumentPrecisionsSourceField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double CenteringError {
            get {
                return this.centeringErrorField;
            }
            set {
                this.centeringErrorField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double BacksightCenteringError {
            get {
                return this.backsightCenteringErrorField;
            }
            set {
                this.backsightCenteringErrorField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Model {
            get {
                return this.modelField;
            }
            set {
                this.modelField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Serial {
            get {
                return this.serialField;
            }
            set {
                this.serialField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string FirmwareVersion {
            get {
                return this.firmwareVersionField;
            }
            set {
                this.firmwareVersionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string UserDefinedName {
            get {
                return this.userDefinedNameField;
            }
            set {
                this.userDefinedNameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string InstrumentAppliedHorizontalCollimation {
            get {
                return this.instrumentAppliedHorizontalCollimationField;
            }
            set {
                this.instrumentAppliedHorizontalCollimationField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string InstrumentAppliedVerticalCollimation {
            get {
                return this.instrumentAppliedVerticalCollimationField;
            }
            set {
                this.instrumentAppliedVerticalCollimationField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string InstrumentAppliedAutolockHorizontalCollimation {
            get {
                return this.instrumentAppliedAutolockHorizontalCollimationField;
            }
            set {
                this.instrumentAppliedAutolockHorizontalCollimationField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string InstrumentAppliedAutolockVerticalCollimation {
            get {
                return this.instrumentAppliedAutolockVerticalCollimationField;
            }
            set {
                this.instrumentAppliedAutolockVerticalCollimationField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string TrunionAxisTiltCorrection {
            get {
                return this.trunionAxisTiltCorrectionField;
            }
            set {
                this.trunionAxisTiltCorrectionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string InstrumentAppliedEDMConstant {
            get {
                return this.instrumentAppliedEDMConstantField;
            }
            set {
                this.instrumentAppliedEDMConstantField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string AtmosphericCorrectionCoefficient {
            get {
                return this.atmosphericCorrectionCoefficientField;
            }
            set {
                this.atmosphericCorrectionCoefficientField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string LevelAdditiveConstant {
            get {
                return this.levelAdditiveConstantField;
            }
            set {
                this.levelAdditiveConstantField = value;
            }
        }
        
        /// <remarks/>
        public Notes Notes {
            get {
                return this.notesField;
            }
            set {
                this.notesField = value;
            }
        }
    }
}
