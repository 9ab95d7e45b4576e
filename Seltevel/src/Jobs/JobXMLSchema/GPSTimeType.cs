namespace Seltevel.Jobs.JobXMLSchema {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class GPSTimeType {
        
        private string gPSWeekField;
        
        private double secondsField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="integer")]
        public string GPSWeek {
            get {
                return gPSWeekField;
            }
            set {
                gPSWeekField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double Seconds {
            get {
                return secondsField;
            }
            set {
                secondsField = value;
            }
        }
    }
}
