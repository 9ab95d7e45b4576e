namespace Seltevel.Jobs.JobXMLSchema {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class NoteRecord {
        
        private string[] notesField;
        
        private byte[] idField;
        
        private string timeStampField;
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Note", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string[] Notes {
            get {
                return notesField;
            }
            set {
                notesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="hexBinary")]
        public byte[] ID {
            get {
                return idField;
            }
            set {
                idField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string TimeStamp {
            get {
                return timeStampField;
            }
            set {
                timeStampField = value;
            }
        }
    }
}
