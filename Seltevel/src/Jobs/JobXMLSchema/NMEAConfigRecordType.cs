namespace Seltevel.Jobs.JobXMLSchema {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class NMEAConfigRecordType {
        
        private NMEAConfigRecordTypeOutputs outputsField;
        
        private booleanType useJobCoordinatesField;
        
        private booleanType maximumDQI2InGGAField;
        
        private booleanType maximumAge9sInGGAField;
        
        private booleanType extendedGGA_RMCField;
        
        private booleanType gPGSTAlwaysField;
        
        private booleanType gNSSExtensionsField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public NMEAConfigRecordTypeOutputs Outputs {
            get {
                return this.outputsField;
            }
            set {
                this.outputsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public booleanType UseJobCoordinates {
            get {
                return this.useJobCoordinatesField;
            }
            set {
                this.useJobCoordinatesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public booleanType MaximumDQI2InGGA {
            get {
                return this.maximumDQI2InGGAField;
            }
            set {
                this.maximumDQI2InGGAField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public booleanType MaximumAge9sInGGA {
            get {
                return this.maximumAge9sInGGAField;
            }
            set {
                this.maximumAge9sInGGAField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public booleanType ExtendedGGA_RMC {
            get {
                return this.extendedGGA_RMCField;
            }
            set {
                this.extendedGGA_RMCField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public booleanType GPGSTAlways {
            get {
                return this.gPGSTAlwaysField;
            }
            set {
                this.gPGSTAlwaysField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public booleanType GNSSExtensions {
            get {
                return this.gNSSExtensionsField;
            }
            set {
                this.gNSSExtensionsField = value;
            }
        }
    }
}
