namespace Seltevel.Jobs.JobXMLSchema {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class rawInstTargetHeightType {
        
        private instTargetMeasurementMethodType measurementMethodField;
        
        private string measuredHeightField;
        
        private double horizontalOffsetField;
        
        private double verticalOffsetField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public instTargetMeasurementMethodType MeasurementMethod {
            get {
                return measurementMethodField;
            }
            set {
                measurementMethodField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string MeasuredHeight {
            get {
                return measuredHeightField;
            }
            set {
                measuredHeightField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double HorizontalOffset {
            get {
                return horizontalOffsetField;
            }
            set {
                horizontalOffsetField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double VerticalOffset {
            get {
                return verticalOffsetField;
            }
            set {
                verticalOffsetField = value;
            }
        }
    }
}
