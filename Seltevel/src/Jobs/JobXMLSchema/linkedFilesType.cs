namespace Seltevel.Jobs.JobXMLSchema {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(linkedFilesRecWithIDType))]
    public class linkedFilesType {
        
        private associatedFileType[] itemsField;
        
        [System.Xml.Serialization.XmlElementAttribute("File", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public associatedFileType[] Items {
            get {
                return itemsField;
            }
            set {
                itemsField = value;
            }
        }
    }
}
