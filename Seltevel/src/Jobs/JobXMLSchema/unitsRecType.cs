namespace Seltevel.Jobs.JobXMLSchema {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(unitsRecWithIDType))]
    public partial class unitsRecType {
        
        private distUnitsType distanceUnitsField;
        
        private distUnitsType heightUnitsField;
        
        private angleUnitsType angleUnitsField;
        
        private azimuthFormatType azimuthFormatField;
        
        private latLongUnitsType latitudeLongitudeUnitsField;
        
        private coordOrderType coordinateOrderField;
        
        private tempUnitsType temperatureUnitsField;
        
        private pressUnitsType pressureUnitsField;
        
        private gradeUnitsType gradeUnitsField;
        
        private areaUnitsType areaUnitsField;
        
        private volumeUnitsType volumeUnitsField;
        
        private stationingFormatType stationingFormatField;
        
        private string stationIndexIncrementField;
        
        private precisionUnitsType precisionUnitsField;
        
        private distanceDPsType distanceDisplayDPsField;
        
        private distanceDPsType coordinateDisplayDPsField;
        
        private distanceDPsType areaDisplayDPsField;
        
        private distanceDPsType volumeDisplayDPsField;
        
        private angleDPs angleDisplayDPsField;
        
        private verticalAngleType laserVADisplayField;
        
        private timeFormatType timeFormatField;
        
        private Notes notesField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public distUnitsType DistanceUnits {
            get {
                return this.distanceUnitsField;
            }
            set {
                this.distanceUnitsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public distUnitsType HeightUnits {
            get {
                return this.heightUnitsField;
            }
            set {
                this.heightUnitsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public angleUnitsType AngleUnits {
            get {
                return this.angleUnitsField;
            }
            set {
                this.angleUnitsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public azimuthFormatType AzimuthFormat {
            get {
                return this.azimuthFormatField;
            }
            set {
                this.azimuthFormatField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public latLongUnitsType LatitudeLongitudeUnits {
            get {
                return this.latitudeLongitudeUnitsField;
            }
            set {
                this.latitudeLongitudeUnitsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public coordOrderType CoordinateOrder {
            get {
                return this.coordinateOrderField;
            }
            set {
                this.coordinateOrderField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public tempUnitsType TemperatureUnits {
            get {
                return this.temperatureUnitsField;
            }
            set {
                this.temperatureUnitsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public pressUnitsType PressureUnits {
            get {
                return this.pressureUnitsField;
            }
            set {
                this.pressureUnitsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public gradeUnitsType GradeUnits {
            get {
                return this.gradeUnitsField;
            }
            set {
                this.gradeUnitsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public areaUnitsType AreaUnits {
            get {
                return this.areaUnitsField;
            }
            set {
                this.areaUnitsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public volumeUnitsType VolumeUnits {
            get {
                return this.volumeUnitsField;
            }
            set {
                this.volumeUnitsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public stationingFormatType StationingFormat {
            get {
                return this.stationingFormatField;
            }
            set {
                this.stationingFormatField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string StationIndexIncrement {
            get {
                return this.stationIndexIncrementField;
            }
            set {
                this.stationIndexIncrementField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public precisionUnitsType PrecisionUnits {
            get {
                return this.precisionUnitsField;
            }
            set {
                this.precisionUnitsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public distanceDPsType DistanceDisplayDPs {
            get {
                return this.distanceDisplayDPsField;
            }
            set {
                this.distanceDisplayDPsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public distanceDPsType CoordinateDisplayDPs {
            get {
                return this.coordinateDisplayDPsField;
            }
            set {
                this.coordinateDisplayDPsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public distanceDPsType AreaDisplayDPs {
            get {
                return this.areaDisplayDPsField;
            }
            set {
                this.areaDisplayDPsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public distanceDPsType VolumeDisplayDPs {
            get {
                return this.volumeDisplayDPsField;
            }
            set {
                this.volumeDisplayDPsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public angleDPs AngleDisplayDPs {
            get {
                return this.angleDisplayDPsField;
            }
            set {
                this.angleDisplayDPsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public verticalAngleType LaserVADisplay {
            get {
                return this.laserVADisplayField;
            }
            set {
                this.laserVADisplayField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public timeFormatType TimeFormat {
            get {
                return this.timeFormatField;
            }
            set {
                this.timeFormatField = value;
            }
        }
        
        /// <remarks/>
        public Notes Notes {
            get {
                return this.notesField;
            }
            set {
                this.notesField = value;
            }
        }
    }
}
