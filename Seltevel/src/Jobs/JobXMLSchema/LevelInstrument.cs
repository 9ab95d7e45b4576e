namespace Seltevel.Jobs.JobXMLSchema {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class LevelInstrument {
        
        private booleanType refractionCorrectionAppliedField;
        
        private string refractionCoefficientField;
        
        private booleanType earthCurvatureCorrectionAppliedField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public booleanType RefractionCorrectionApplied {
            get {
                return refractionCorrectionAppliedField;
            }
            set {
                refractionCorrectionAppliedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string RefractionCoefficient {
            get {
                return refractionCoefficientField;
            }
            set {
                refractionCoefficientField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public booleanType EarthCurvatureCorrectionApplied {
            get {
                return earthCurvatureCorrectionAppliedField;
            }
            set {
                earthCurvatureCorrectionAppliedField = value;
            }
        }
    }
}
