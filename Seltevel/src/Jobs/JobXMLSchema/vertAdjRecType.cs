namespace Seltevel.Jobs.JobXMLSchema {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(vertAdjRecWithIDType))]
    public class vertAdjRecType {
        
        private vertAdjType typeField;
        
        private double originNorthField;
        
        private bool originNorthFieldSpecified;
        
        private double originEastField;
        
        private bool originEastFieldSpecified;
        
        private double slopeNorthPerUnitField;
        
        private bool slopeNorthPerUnitFieldSpecified;
        
        private double slopeEastPerUnitField;
        
        private bool slopeEastPerUnitFieldSpecified;
        
        private double constantAdjustmentField;
        
        private bool constantAdjustmentFieldSpecified;
        
        private string geoidNameField;
        
        private string[] notesField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public vertAdjType Type {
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
        public double SlopeNorthPerUnit {
            get {
                return slopeNorthPerUnitField;
            }
            set {
                slopeNorthPerUnitField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SlopeNorthPerUnitSpecified {
            get {
                return slopeNorthPerUnitFieldSpecified;
            }
            set {
                slopeNorthPerUnitFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double SlopeEastPerUnit {
            get {
                return slopeEastPerUnitField;
            }
            set {
                slopeEastPerUnitField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SlopeEastPerUnitSpecified {
            get {
                return slopeEastPerUnitFieldSpecified;
            }
            set {
                slopeEastPerUnitFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double ConstantAdjustment {
            get {
                return constantAdjustmentField;
            }
            set {
                constantAdjustmentField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ConstantAdjustmentSpecified {
            get {
                return constantAdjustmentFieldSpecified;
            }
            set {
                constantAdjustmentFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string GeoidName {
            get {
                return geoidNameField;
            }
            set {
                geoidNameField = value;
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
