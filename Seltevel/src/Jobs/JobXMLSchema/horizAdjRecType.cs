namespace Seltevel.Jobs.JobXMLSchema {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(horizAdjRecWithIDType))]
    public class horizAdjRecType {
        
        private horizAdjType typeField;
        
        private double originNorthField;
        
        private bool originNorthFieldSpecified;
        
        private double originEastField;
        
        private bool originEastFieldSpecified;
        
        private double translationNorthField;
        
        private bool translationNorthFieldSpecified;
        
        private double translationEastField;
        
        private bool translationEastFieldSpecified;
        
        private double rotationField;
        
        private bool rotationFieldSpecified;
        
        private double scaleFactorField;
        
        private bool scaleFactorFieldSpecified;
        
        private string[] notesField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public horizAdjType Type {
            get {
                return typeField;
            }
            set {
                typeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double OriginNorth {
            get {
                return originNorthField;
            }
            set {
                originNorthField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OriginNorthSpecified {
            get {
                return originNorthFieldSpecified;
            }
            set {
                originNorthFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double OriginEast {
            get {
                return originEastField;
            }
            set {
                originEastField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OriginEastSpecified {
            get {
                return originEastFieldSpecified;
            }
            set {
                originEastFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double TranslationNorth {
            get {
                return translationNorthField;
            }
            set {
                translationNorthField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TranslationNorthSpecified {
            get {
                return translationNorthFieldSpecified;
            }
            set {
                translationNorthFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double TranslationEast {
            get {
                return translationEastField;
            }
            set {
                translationEastField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TranslationEastSpecified {
            get {
                return translationEastFieldSpecified;
            }
            set {
                translationEastFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double Rotation {
            get {
                return rotationField;
            }
            set {
                rotationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RotationSpecified {
            get {
                return rotationFieldSpecified;
            }
            set {
                rotationFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double ScaleFactor {
            get {
                return scaleFactorField;
            }
            set {
                scaleFactorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ScaleFactorSpecified {
            get {
                return scaleFactorFieldSpecified;
            }
            set {
                scaleFactorFieldSpecified = value;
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
