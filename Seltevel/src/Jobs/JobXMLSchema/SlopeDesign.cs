namespace Seltevel.Jobs.JobXMLSchema
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class SlopeDesign
    {

        private leftRightSlopeDesignType slopeLeftField;

        private leftRightSlopeDesignType slopeRightField;

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public leftRightSlopeDesignType SlopeLeft
        {
            get
            {
                return this.slopeLeftField;
            }
            set
            {
                this.slopeLeftField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public leftRightSlopeDesignType SlopeRight
        {
            get
            {
                return this.slopeRightField;
            }
            set
            {
                this.slopeRightField = value;
            }
        }
    }
}
