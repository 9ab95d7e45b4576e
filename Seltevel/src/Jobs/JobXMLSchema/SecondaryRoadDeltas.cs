namespace Seltevel.Jobs.JobXMLSchema
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class SecondaryRoadDeltas
    {

        private string roadNameField;

        private string codeField;

        private double calculatedHorizontalConstructionOffsetField;

        private double deltaElevationField;

        private double offsetToSecondaryMasterAlignmentField;

        private double stationField;

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string RoadName
        {
            get
            {
                return this.roadNameField;
            }
            set
            {
                this.roadNameField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Code
        {
            get
            {
                return this.codeField;
            }
            set
            {
                this.codeField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double CalculatedHorizontalConstructionOffset
        {
            get
            {
                return this.calculatedHorizontalConstructionOffsetField;
            }
            set
            {
                this.calculatedHorizontalConstructionOffsetField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double DeltaElevation
        {
            get
            {
                return this.deltaElevationField;
            }
            set
            {
                this.deltaElevationField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double OffsetToSecondaryMasterAlignment
        {
            get
            {
                return this.offsetToSecondaryMasterAlignmentField;
            }
            set
            {
                this.offsetToSecondaryMasterAlignmentField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public double Station
        {
            get
            {
                return this.stationField;
            }
            set
            {
                this.stationField = value;
            }
        }
    }
}
