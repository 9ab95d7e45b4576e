namespace Seltevel.Jobs.JobXMLSchema {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class circleType {
        
        private string horizontalCircleField;
        
        private string verticalCircleField;
        
        private string eDMDistanceField;
        
        private faceType faceField;
        
        private string horizontalCircleStandardErrorField;
        
        private string verticalCircleStandardErrorField;
        
        private string eDMDistanceStandardErrorField;
        
        private measurementModeType eDMMeasurementModeField;
        
        private bool eDMMeasurementModeFieldSpecified;
        
        private string rawVerticalCircleField;
        
        private string rawEDMDistanceField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string HorizontalCircle {
            get {
                return horizontalCircleField;
            }
            set {
                horizontalCircleField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string VerticalCircle {
            get {
                return verticalCircleField;
            }
            set {
                verticalCircleField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string EDMDistance {
            get {
                return eDMDistanceField;
            }
            set {
                eDMDistanceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public faceType Face {
            get {
                return faceField;
            }
            set {
                faceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string HorizontalCircleStandardError {
            get {
                return horizontalCircleStandardErrorField;
            }
            set {
                horizontalCircleStandardErrorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string VerticalCircleStandardError {
            get {
                return verticalCircleStandardErrorField;
            }
            set {
                verticalCircleStandardErrorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string EDMDistanceStandardError {
            get {
                return eDMDistanceStandardErrorField;
            }
            set {
                eDMDistanceStandardErrorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public measurementModeType EDMMeasurementMode {
            get {
                return eDMMeasurementModeField;
            }
            set {
                eDMMeasurementModeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EDMMeasurementModeSpecified {
            get {
                return eDMMeasurementModeFieldSpecified;
            }
            set {
                eDMMeasurementModeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string RawVerticalCircle {
            get {
                return rawVerticalCircleField;
            }
            set {
                rawVerticalCircleField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string RawEDMDistance {
            get {
                return rawEDMDistanceField;
            }
            set {
                rawEDMDistanceField = value;
            }
        }
    }
}
