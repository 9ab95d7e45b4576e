namespace Seltevel.Jobs.JobXMLSchema {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(jobPropertiesRecWithIDType))]
    public class jobPropertiesRecType {
        
        private string referenceField;
        
        private string descriptionField;
        
        private string operatorField;
        
        private string jobNoteField;
        
        private tectonicPlateNameType tectonicPlateField;
        
        private booleanType applyJobPointNameRangeField;
        
        private string minimumJobPointNameField;
        
        private string maximumJobPointNameField;
        
        private string[] notesField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Reference {
            get {
                return referenceField;
            }
            set {
                referenceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Description {
            get {
                return descriptionField;
            }
            set {
                descriptionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Operator {
            get {
                return operatorField;
            }
            set {
                operatorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string JobNote {
            get {
                return jobNoteField;
            }
            set {
                jobNoteField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public tectonicPlateNameType TectonicPlate {
            get {
                return tectonicPlateField;
            }
            set {
                tectonicPlateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public booleanType ApplyJobPointNameRange {
            get {
                return applyJobPointNameRangeField;
            }
            set {
                applyJobPointNameRangeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string MinimumJobPointName {
            get {
                return minimumJobPointNameField;
            }
            set {
                minimumJobPointNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string MaximumJobPointName {
            get {
                return maximumJobPointNameField;
            }
            set {
                maximumJobPointNameField = value;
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
