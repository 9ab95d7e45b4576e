namespace Seltevel.Jobs.JobXMLSchema {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class SBASOffsetRecord {
        
        private string basePointField;
        
        private string roverPointField;
        
        private System.DateTime dateField;
        
        private string observationNoteField;
        
        private double sigmaEastField;
        
        private double sigmaNorthField;
        
        private double sigmaElevationField;
        
        private double deltaLatitudeField;
        
        private double deltaLongitudeField;
        
        private double deltaHeightField;
        
        private Notes notesField;
        
        private byte[] idField;
        
        private System.DateTime timeStampField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string BasePoint {
            get {
                return this.basePointField;
            }
            set {
                this.basePointField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string RoverPoint {
            get {
                return this.roverPointField;
            }
            set {
                this.roverPointField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public System.DateTime Date {
            get {
                return this.dateField;
            }
            set {
                this.dateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ObservationNote {
            get {
                return this.observationNoteField;
            }
            set {
                this.observationNoteField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double SigmaEast {
            get {
                return this.sigmaEastField;
            }
            set {
                this.sigmaEastField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double SigmaNorth {
            get {
                return this.sigmaNorthField;
            }
            set {
                this.sigmaNorthField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double SigmaElevation {
            get {
                return this.sigmaElevationField;
            }
            set {
                this.sigmaElevationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double DeltaLatitude {
            get {
                return this.deltaLatitudeField;
            }
            set {
                this.deltaLatitudeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double DeltaLongitude {
            get {
                return this.deltaLongitudeField;
            }
            set {
                this.deltaLongitudeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double DeltaHeight {
            get {
                return this.deltaHeightField;
            }
            set {
                this.deltaHeightField = value;
            }
        }
        
        public Notes Notes {
            get {
                return this.notesField;
            }
            set {
                this.notesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="hexBinary")]
        public byte[] ID {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public System.DateTime TimeStamp {
            get {
                return this.timeStampField;
            }
            set {
                this.timeStampField = value;
            }
        }
    }
}
