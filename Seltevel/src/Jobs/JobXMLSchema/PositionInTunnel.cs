namespace Seltevel.Jobs.JobXMLSchema
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class PositionInTunnel
    {

        private string deltaField;

        private string horizontalOffsetField;

        private string verticalOffsetField;

        private string stationField;

        private EquatedStation equatedStationField;

        private string profileDistanceField;

        private string tunnelNameField;

        private string rotatedHorizontalOffsetField;

        private string rotatedVerticalOffsetField;

        private string distanceFromVertexField;

        private string templateSurfaceField;

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Delta
        {
            get
            {
                return this.deltaField;
            }
            set
            {
                this.deltaField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string HorizontalOffset
        {
            get
            {
                return this.horizontalOffsetField;
            }
            set
            {
                this.horizontalOffsetField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string VerticalOffset
        {
            get
            {
                return this.verticalOffsetField;
            }
            set
            {
                this.verticalOffsetField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Station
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

        public EquatedStation EquatedStation
        {
            get
            {
                return this.equatedStationField;
            }
            set
            {
                this.equatedStationField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string ProfileDistance
        {
            get
            {
                return this.profileDistanceField;
            }
            set
            {
                this.profileDistanceField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string TunnelName
        {
            get
            {
                return this.tunnelNameField;
            }
            set
            {
                this.tunnelNameField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string RotatedHorizontalOffset
        {
            get
            {
                return this.rotatedHorizontalOffsetField;
            }
            set
            {
                this.rotatedHorizontalOffsetField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string RotatedVerticalOffset
        {
            get
            {
                return this.rotatedVerticalOffsetField;
            }
            set
            {
                this.rotatedVerticalOffsetField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string DistanceFromVertex
        {
            get
            {
                return this.distanceFromVertexField;
            }
            set
            {
                this.distanceFromVertexField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string TemplateSurface
        {
            get
            {
                return this.templateSurfaceField;
            }
            set
            {
                this.templateSurfaceField = value;
            }
        }
    }
}
