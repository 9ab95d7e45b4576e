namespace Seltevel.Jobs.JobXMLSchema {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class IMUCenteringAlignmentRecord {
        
        private string serialNumberField;
        
        private tiltEventType tiltEventField;
        
        private string calibrationTimeRemainingField;
        
        private string calibrationTimeoutPeriodField;
        
        private tiltSensorStatusType sensorStatusField;
        
        private GPSTimeType calibrationTimeField;
        
        private string yawAdjustmentField;
        
        private string pitchAdjustmentField;
        
        private string rollAdjustmentField;
        
        private string pitchDistanceField;
        
        private string rollDistanceField;
        
        private byte[] idField;
        
        private System.DateTime timeStampField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string SerialNumber {
            get {
                return this.serialNumberField;
            }
            set {
                this.serialNumberField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public tiltEventType TiltEvent {
            get {
                return this.tiltEventField;
            }
            set {
                this.tiltEventField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string CalibrationTimeRemaining {
            get {
                return this.calibrationTimeRemainingField;
            }
            set {
                this.calibrationTimeRemainingField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string CalibrationTimeoutPeriod {
            get {
                return this.calibrationTimeoutPeriodField;
            }
            set {
                this.calibrationTimeoutPeriodField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public tiltSensorStatusType SensorStatus {
            get {
                return this.sensorStatusField;
            }
            set {
                this.sensorStatusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public GPSTimeType CalibrationTime {
            get {
                return this.calibrationTimeField;
            }
            set {
                this.calibrationTimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string YawAdjustment {
            get {
                return this.yawAdjustmentField;
            }
            set {
                this.yawAdjustmentField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string PitchAdjustment {
            get {
                return this.pitchAdjustmentField;
            }
            set {
                this.pitchAdjustmentField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string RollAdjustment {
            get {
                return this.rollAdjustmentField;
            }
            set {
                this.rollAdjustmentField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string PitchDistance {
            get {
                return this.pitchDistanceField;
            }
            set {
                this.pitchDistanceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string RollDistance {
            get {
                return this.rollDistanceField;
            }
            set {
                this.rollDistanceField = value;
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
}
