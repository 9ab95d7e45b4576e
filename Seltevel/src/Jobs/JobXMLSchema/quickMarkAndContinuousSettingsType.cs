namespace Seltevel.Jobs.JobXMLSchema {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class quickMarkAndContinuousSettingsType {
        
        private quickMarkAndContinuousSettingsTypeMeasurement measurementField;
        
        private quickMarkAndContinuousSettingsTypeTilt tiltField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public quickMarkAndContinuousSettingsTypeMeasurement Measurement {
            get {
                return this.measurementField;
            }
            set {
                this.measurementField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public quickMarkAndContinuousSettingsTypeTilt Tilt {
            get {
                return this.tiltField;
            }
            set {
                this.tiltField = value;
            }
        }
    }
}
