namespace Seltevel.Jobs.JobXMLSchema {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class quickMarkAndContinuousSettingsTypeMeasurement {
        
        private string horizontalPrecisionField;
        
        private string verticalPrecisionField;
        
        private booleanType autoPrecisionsField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string HorizontalPrecision {
            get {
                return this.horizontalPrecisionField;
            }
            set {
                this.horizontalPrecisionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string VerticalPrecision {
            get {
                return this.verticalPrecisionField;
            }
            set {
                this.verticalPrecisionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public booleanType AutoPrecisions {
            get {
                return this.autoPrecisionsField;
            }
            set {
                this.autoPrecisionsField = value;
            }
        }
    }
}
