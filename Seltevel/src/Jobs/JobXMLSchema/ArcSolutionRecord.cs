namespace Seltevel.Jobs.JobXMLSchema {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class ArcSolutionRecord {
        
        private arcSolutionParamOneMethodType parameterOneMethodField;
        
        private arcSolutionParamTwoMethodType parameterTwoMethodField;
        
        private calcEnteredDistanceType radiusField;
        
        private calcEnteredAngleType deltaField;
        
        private calcEnteredAngleType degreeArcField;
        
        private calcEnteredAngleType degreeChordField;
        
        private calcEnteredDistanceType arcLengthField;
        
        private calcEnteredDistanceType chordLengthField;
        
        private calcEnteredDistanceType tangentLengthField;
        
        private calcEnteredDistanceType externalDistanceField;
        
        private calcEnteredDistanceType midOrdinateDistanceField;
        
        private double segmentAreaField;
        
        private double sectorAreaField;
        
        private double filletAreaField;
        
        private LayoutData layoutDataField;
        
        private Notes notesField;
        
        private byte[] idField;
        
        private System.DateTime timeStampField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public arcSolutionParamOneMethodType ParameterOneMethod {
            get {
                return this.parameterOneMethodField;
            }
            set {
                this.parameterOneMethodField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public arcSolutionParamTwoMethodType ParameterTwoMethod {
            get {
                return this.parameterTwoMethodField;
            }
            set {
                this.parameterTwoMethodField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public calcEnteredDistanceType Radius {
            get {
                return this.radiusField;
            }
            set {
                this.radiusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public calcEnteredAngleType Delta {
            get {
                return this.deltaField;
            }
            set {
                this.deltaField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public calcEnteredAngleType DegreeArc {
            get {
                return this.degreeArcField;
            }
            set {
                this.degreeArcField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public calcEnteredAngleType DegreeChord {
            get {
                return this.degreeChordField;
            }
            set {
                this.degreeChordField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public calcEnteredDistanceType ArcLength {
            get {
                return this.arcLengthField;
            }
            set {
                this.arcLengthField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public calcEnteredDistanceType ChordLength {
            get {
                return this.chordLengthField;
            }
            set {
                this.chordLengthField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public calcEnteredDistanceType TangentLength {
            get {
                return this.tangentLengthField;
            }
            set {
                this.tangentLengthField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public calcEnteredDistanceType ExternalDistance {
            get {
                return this.externalDistanceField;
            }
            set {
                this.externalDistanceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public calcEnteredDistanceType MidOrdinateDistance {
            get {
                return this.midOrdinateDistanceField;
            }
            set {
                this.midOrdinateDistanceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double SegmentArea {
            get {
                return this.segmentAreaField;
            }
            set {
                this.segmentAreaField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double SectorArea {
            get {
                return this.sectorAreaField;
            }
            set {
                this.sectorAreaField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double FilletArea {
            get {
                return this.filletAreaField;
            }
            set {
                this.filletAreaField = value;
            }
        }
        
        public LayoutData LayoutData {
            get {
                return this.layoutDataField;
            }
            set {
                this.layoutDataField = value;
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
