namespace Seltevel.Jobs.JobXMLSchema {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class NMEAConfigRecordTypeOutputs {
        
        private NMEAOutputType[] itemsField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Output", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public NMEAOutputType[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
    }
}
