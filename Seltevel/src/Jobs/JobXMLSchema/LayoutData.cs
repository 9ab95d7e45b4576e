namespace Seltevel.Jobs.JobXMLSchema {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class LayoutData {
        
        private arcLayoutMethodType layoutMethodField;
        
        private double stationField;
        
        private double pCStationField;
        
        private double deflectionAngleField;
        
        private bool deflectionAngleFieldSpecified;
        
        private double chordDistanceField;
        
        private bool chordDistanceFieldSpecified;
        
        private double previousStationField;
        
        private bool previousStationFieldSpecified;
        
        private double shortChordField;
        
        private bool shortChordFieldSpecified;
        
        private double pIStationDistanceField;
        
        private bool pIStationDistanceFieldSpecified;
        
        private double tangentDistanceField;
        
        private bool tangentDistanceFieldSpecified;
        
        private double tangentOffsetField;
        
        private bool tangentOffsetFieldSpecified;
        
        private double chordOffsetField;
        
        private bool chordOffsetFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public arcLayoutMethodType LayoutMethod {
            get {
                return this.layoutMethodField;
            }
            set {
                this.layoutMethodField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double Station {
            get {
                return this.stationField;
            }
            set {
                this.stationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double PCStation {
            get {
                return this.pCStationField;
            }
            set {
                this.pCStationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double DeflectionAngle {
            get {
                return this.deflectionAngleField;
            }
            set {
                this.deflectionAngleField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DeflectionAngleSpecified {
            get {
                return this.deflectionAngleFieldSpecified;
            }
            set {
                this.deflectionAngleFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double ChordDistance {
            get {
                return this.chordDistanceField;
            }
            set {
                this.chordDistanceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ChordDistanceSpecified {
            get {
                return this.chordDistanceFieldSpecified;
            }
            set {
                this.chordDistanceFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double PreviousStation {
            get {
                return this.previousStationField;
            }
            set {
                this.previousStationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PreviousStationSpecified {
            get {
                return this.previousStationFieldSpecified;
            }
            set {
                this.previousStationFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double ShortChord {
            get {
                return this.shortChordField;
            }
            set {
                this.shortChordField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShortChordSpecified {
            get {
                return this.shortChordFieldSpecified;
            }
            set {
                this.shortChordFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("PI-StationDistance", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double PIStationDistance {
            get {
                return this.pIStationDistanceField;
            }
            set {
                this.pIStationDistanceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PIStationDistanceSpecified {
            get {
                return this.pIStationDistanceFieldSpecified;
            }
            set {
                this.pIStationDistanceFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double TangentDistance {
            get {
                return this.tangentDistanceField;
            }
            set {
                this.tangentDistanceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TangentDistanceSpecified {
            get {
                return this.tangentDistanceFieldSpecified;
            }
            set {
                this.tangentDistanceFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double TangentOffset {
            get {
                return this.tangentOffsetField;
            }
            set {
                this.tangentOffsetField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TangentOffsetSpecified {
            get {
                return this.tangentOffsetFieldSpecified;
            }
            set {
                this.tangentOffsetFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double ChordOffset {
            get {
                return this.chordOffsetField;
            }
            set {
                this.chordOffsetField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ChordOffsetSpecified {
            get {
                return this.chordOffsetFieldSpecified;
            }
            set {
                this.chordOffsetFieldSpecified = value;
            }
        }
    }
}
