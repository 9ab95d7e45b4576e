namespace Seltevel.Jobs.JobXMLSchema {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(ellipsoidRecWithIDType))]
    public class ellipsoidRecType {
        
        private string earthRadiusField;
        
        private string flatteningField;
        
        private string[] notesField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string EarthRadius {
            get {
                return earthRadiusField;
            }
            set {
                earthRadiusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Flattening {
            get {
                return flatteningField;
            }
            set {
                flatteningField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Note", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string[] Notes {
            get {
                return notesField;
            }
            set {
                notesField = value;
            }
        }
    }
}
