using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Brimeto.Coordinates.Model
{
    /// <summary>
    /// XmlSerializer only handles these DatumInfo subclasses in the DatumInfo property if they are
    /// listed here; a new subclass needs its own XmlInclude.
    /// </summary>
    [XmlInclude(typeof(MolodenskyDatumInfo))]
    [XmlInclude(typeof(SevenParameterDatumInfo))]
    [XmlInclude(typeof(GridDatumInfo))]
    [XmlInclude(typeof(RtcmDatumInfo))]
    public class CoordinateSystem : ICloneable
    {
        private const double footToMeter = 0.3048;
        /// <summary>
        /// The survey foot is 1200/3937 m, about 0.3048006096, which is about 6.1e-7 above the
        /// international foot. That gap is far wider than the 1e-8 tolerance, so the two never
        /// match each other.
        /// </summary>
        private const double surveyFootToMeter = 0.30480060960121924;
        private const double yardToMeter = 0.9144;
        private const double mileToMeter = 1609.344;
        private const double nauticalMileToMeter = 1852;
        private const double chainToMeter = 20.1168;
        private const double linkToMeter = 0.201168;
        private const double kilometerToMeter = 1000;
        private const double centimeterToMeter = 0.01;
        private const double millimeterToMeter = 0.001;
        /// <summary>
        /// Absolute tolerance, not relative. 1000.00000002 does not match the kilometer factor,
        /// while 0.01000000001 does match the centimeter factor.
        /// </summary>
        private const double fpArithForgiveness = 1e-8;

        /// <summary>
        /// Gets or sets the Id of this System
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// Gets or sets the system identifier of this item
        /// </summary>
        public int SystemId { get; set; }
        /// <summary>
        /// Gets or sets the system name of the datum
        /// </summary>
        public string SystemName { get; set; }
        /// <summary>
        /// Gets or sets the record name of the datum used in the datum definition.
        /// </summary>
        public string RecordName { get; set; }
        /// <summary>
        /// Gets or sets the datum info
        /// </summary>
        public DatumInfo DatumInfo { get; set; }
        /// <summary>
        /// Gets or sets the Geoid info.
        /// </summary>
        public GeoidX GeoidInfo { get; set; }
        /// <summary>
        /// Gets or sets the zone info
        /// </summary>
        public ZoneInfo ZoneInfo { get; set; }
        /// <summary>
        /// Gets the datum system identifier
        /// </summary>
        public int DatumSystemId => this.DatumInfo?.DatumSystemId ?? -1;
        /// <summary>
        /// Gets the geoid system identifier
        /// </summary>
        public int GeoidSystemId => this.GeoidInfo?.GeoidSystemId ?? -1;
        /// <summary>
        /// Gets the zone system identifier
        /// </summary>
        public int ZoneSystemId => this.ZoneInfo?.ZoneSystemId ?? -1;
        /// <summary>
        /// As geographic system.
        /// </summary>
        /// <returns></returns>
        public CoordinateSystem AsGeographicSystem()
        {
            // Clone first so the caller's system keeps its zone and geoid; the nested infos of the
            // result are copies, not shared.
            var result = this.Clone() as CoordinateSystem;
            // The zone becomes ZoneInfo.NullZone rather than null, so callers reading ZoneInfo
            // members on the result do not hit a null.
            result.ZoneInfo = ZoneInfo.NullZone;
            // With no geoid the result is no longer orthometric, and Files no longer lists a geoid
            // file.
            result.GeoidInfo = null;
            return result;
        }
        /// <summary>
        /// Gets a boolean value indicating whether this is a geographic system
        /// </summary>
        public bool IsGeographicSystem => this.ZoneInfo == null || this.ZoneInfo.IsNullZone || !this.ZoneInfo.IsValid || this.ZoneInfo.ZoneType == ZoneType.Unknown;
        /// <summary>
        /// Gets a boolean value indicating if the coordinates in this coordinate system are expressed orthometric
        /// </summary>
        /// <remarks>The geoid defines conversion from orthometric to a matching ellipsoid</remarks>
        public bool IsOrthometric => this.GeoidInfo != null;
        /// <summary>
        /// Gets or sets the associated CompoundCS EPSG
        /// </summary>
        public uint? CompdCSEPSG { get; set; }
        /// <summary>
        /// Gets or sets the associated ProjCS EPSG
        /// </summary>
        public uint? ProjEPSG { get; set; }
        /// <summary>
        /// Gets or sets the associated Datum Transformation EPSG
        /// </summary>
        public uint? DatumTransfoEPSG { get; set; }
        /// <summary>
        /// Gets or sets the associated Ellipsoid EPSG
        /// </summary>
        public uint? EllipsoidEPSG { get; set; }
        /// <summary>
        /// Gets or sets the associated LocalDatum EPSG
        /// </summary>
        public uint? LocalDatumEPSG { get; set; }
        /// <summary>
        /// Gets or sets the associated Global Datum EPSG
        /// </summary>
        public uint? GlobalDatumEPSG { get; set; }
        /// <summary>
        /// Gets or sets the associated Local Geographic CS EPSG
        /// </summary>
        public uint? LocalGeogCSEPSG { get; set; }
        /// <summary>
        /// Gets or sets the associated Local Geocentric CS EPSG
        /// </summary>
        public uint? LocalGeocCSEPSG { get; set; }
        /// <summary>
        /// Gets or sets the associated Global Geographic CS EPSG
        /// </summary>
        public uint? GlobalGeogCSEPSG { get; set; }
        /// <summary>
        /// Gets or sets the associated Global Geocentric CS EPSG
        /// </summary>
        public uint? GlobalGeocCSEPSG { get; set; }
        /// <summary>
        /// Gets or sets the associated VertCS EPSG
        /// </summary>
        public uint? VertCSEPSG { get; set; }
        /// <summary>
        /// Gets or sets the associated Vertical Datum EPSG
        /// </summary>
        public uint? VerticalDatumEPSG { get; set; }
        /// <summary>
        /// Gets or sets the angular unit to radians multiplier
        /// </summary>
        public double? AngularUnitToRadiansMultiplier { get; set; }
        /// <summary>
        /// Gets or sets the linear unit to meters multiplier
        /// </summary>
        public double? PlaneUnitToMetersMultiplier { get; set; }
        /// <summary>
        /// Gets or sets the vertical unit to meters multiplier
        /// </summary>
        public double? VerticalUnitToMetersMultiplier { get; set; }
        /// <summary>
        /// Gets or sets the angular unit's name
        /// </summary>
        public string AngularUnitName { get; set; }
        /// <summary>
        /// Gets or sets the linear unit's name
        /// </summary>
        public string PlaneUnitName { get; set; }
        /// <summary>
        /// Gets or sets the vertical unit's name
        /// </summary>
        public string VerticalUnitName { get; set; }
        /// <summary>
        /// Gets the files referenced by this coordinate system
        /// </summary>
        public Dictionary<CoordinateSystemFileTypes, string> Files
        {
            get
            {
                // A new dictionary is built on every read, so changes made to the returned
                // dictionary are not kept. Equals and GetHashCode rebuild it each time they run.
                var files = new Dictionary<CoordinateSystemFileTypes, string>();
                // Zone files are added before datum and geoid files. Every key here is distinct,
                // so the order only affects enumeration order. DatumGridCombinedShiftGrid is never
                // added by this getter.
                if (this.ZoneInfo != null)
                {
                    AddFile(files, CoordinateSystemFileTypes.ZoneNorthGrid, this.ZoneInfo.NorthGridFileName);
                    AddFile(files, CoordinateSystemFileTypes.ZoneEastGrid, this.ZoneInfo.EastGridFileName);
                    AddFile(files, CoordinateSystemFileTypes.ZoneGrid, this.ZoneInfo.GridFileName);
                    AddFile(files, CoordinateSystemFileTypes.ZoneShiftGrid, this.ZoneInfo.ShiftGridFileName);
                    AddFile(files, CoordinateSystemFileTypes.ZoneSnakeGrid, this.ZoneInfo.SnakeGridFileName);
                }
                // A grid datum and an RTCM datum are mutually exclusive here. Other datum kinds
                // contribute no files.
                if (this.DatumInfo is GridDatumInfo)
                {
                    AddFile(files, CoordinateSystemFileTypes.DatumGridLatitudeShiftGrid, (this.DatumInfo as GridDatumInfo).LatitudeShiftGridFileName);
                    AddFile(files, CoordinateSystemFileTypes.DatumGridLongitudeShiftGrid, (this.DatumInfo as GridDatumInfo).LongitudeShiftGridFileName);
                    AddFile(files, CoordinateSystemFileTypes.DatumGridHeightShiftGrid, (this.DatumInfo as GridDatumInfo).HeightShiftGridFileName);
                }
                else if (this.DatumInfo is RtcmDatumInfo)
                {
                    AddFile(files, CoordinateSystemFileTypes.Rtd, (this.DatumInfo as RtcmDatumInfo).RtdFileName);
                }
                if (this.GeoidInfo != null)
                {
                    var fileName = this.GeoidInfo.GeoidFileName;
                    // An explicit geoid file name takes precedence. Only when it is null or empty
                    // is the geoid name used instead.
                    if (string.IsNullOrEmpty(fileName))
                    {
                        fileName = this.GeoidInfo.GeoidName;
                        // The ".ggf" extension is appended only to a name that has none. "Geoid1"
                        // becomes "Geoid1.ggf", while "Geoid1.bin" stays as it is.
                        if (!string.IsNullOrEmpty(fileName) && string.IsNullOrEmpty(Path.GetExtension(fileName)))
                        {
                            fileName += ".ggf";
                        }
                    }
                    // If both the file name and the geoid name are empty, AddFile skips the entry
                    // and no Geoid key appears.
                    AddFile(files, CoordinateSystemFileTypes.Geoid, fileName);
                }
                return files;
            }
        }
        /// <summary>
        /// Makes a clone of this CoordinateSystem
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // Every property is copied here. A property added to the class must also be added here
            // or clones will lose it. Nested infos go through their own Clone and are cast back to
            // the property type.
            return new CoordinateSystem
            {
                Id = this.Id,
                SystemId = this.SystemId,
                SystemName = this.SystemName,
                RecordName = this.RecordName,
                DatumInfo = (DatumInfo)this.DatumInfo?.Clone(),
                GeoidInfo = (GeoidX)this.GeoidInfo?.Clone(),
                ZoneInfo = (ZoneInfo)this.ZoneInfo?.Clone(),
                CompdCSEPSG = this.CompdCSEPSG,
                ProjEPSG = this.ProjEPSG,
                DatumTransfoEPSG = this.DatumTransfoEPSG,
                EllipsoidEPSG = this.EllipsoidEPSG,
                LocalDatumEPSG = this.LocalDatumEPSG,
                GlobalDatumEPSG = this.GlobalDatumEPSG,
                LocalGeogCSEPSG = this.LocalGeogCSEPSG,
                LocalGeocCSEPSG = this.LocalGeocCSEPSG,
                GlobalGeogCSEPSG = this.GlobalGeogCSEPSG,
                GlobalGeocCSEPSG = this.GlobalGeocCSEPSG,
                VertCSEPSG = this.VertCSEPSG,
                VerticalDatumEPSG = this.VerticalDatumEPSG,
                AngularUnitToRadiansMultiplier = this.AngularUnitToRadiansMultiplier,
                PlaneUnitToMetersMultiplier = this.PlaneUnitToMetersMultiplier,
                VerticalUnitToMetersMultiplier = this.VerticalUnitToMetersMultiplier,
                AngularUnitName = this.AngularUnitName,
                PlaneUnitName = this.PlaneUnitName,
                VerticalUnitName = this.VerticalUnitName
            };
        }

        /// <summary>
        /// Overridden Equals method
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            if (obj is CoordinateSystem coordSys)
            {
                // The unit multipliers and unit names are not compared, so systems that differ
                // only in those are equal. Files are compared by content through FilesEqual.
                return this.Id == coordSys.Id
                    && this.SystemId == coordSys.SystemId
                    && this.SystemName == coordSys.SystemName
                    && this.RecordName == coordSys.RecordName
                    && EqualityComparer<DatumInfo>.Default.Equals(this.DatumInfo, coordSys.DatumInfo)
                    && EqualityComparer<GeoidX>.Default.Equals(this.GeoidInfo, coordSys.GeoidInfo)
                    && EqualityComparer<ZoneInfo>.Default.Equals(this.ZoneInfo, coordSys.ZoneInfo)
                    && this.DatumSystemId == coordSys.DatumSystemId
                    && this.GeoidSystemId == coordSys.GeoidSystemId
                    && this.ZoneSystemId == coordSys.ZoneSystemId
                    && EqualityComparer<uint?>.Default.Equals(this.CompdCSEPSG, coordSys.CompdCSEPSG)
                    && EqualityComparer<uint?>.Default.Equals(this.ProjEPSG, coordSys.ProjEPSG)
                    && EqualityComparer<uint?>.Default.Equals(this.DatumTransfoEPSG, coordSys.DatumTransfoEPSG)
                    && EqualityComparer<uint?>.Default.Equals(this.EllipsoidEPSG, coordSys.EllipsoidEPSG)
                    && EqualityComparer<uint?>.Default.Equals(this.LocalDatumEPSG, coordSys.LocalDatumEPSG)
                    && EqualityComparer<uint?>.Default.Equals(this.GlobalDatumEPSG, coordSys.GlobalDatumEPSG)
                    && EqualityComparer<uint?>.Default.Equals(this.LocalGeogCSEPSG, coordSys.LocalGeogCSEPSG)
                    && EqualityComparer<uint?>.Default.Equals(this.LocalGeocCSEPSG, coordSys.LocalGeocCSEPSG)
                    && EqualityComparer<uint?>.Default.Equals(this.GlobalGeogCSEPSG, coordSys.GlobalGeogCSEPSG)
                    && EqualityComparer<uint?>.Default.Equals(this.GlobalGeocCSEPSG, coordSys.GlobalGeocCSEPSG)
                    && EqualityComparer<uint?>.Default.Equals(this.VertCSEPSG, coordSys.VertCSEPSG)
                    && EqualityComparer<uint?>.Default.Equals(this.VerticalDatumEPSG, coordSys.VerticalDatumEPSG)
                    && FilesEqual(this.Files, coordSys.Files);
            }
            return false;
        }
        /// <summary>
        /// Overriden GetHashCode method
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // The arithmetic relies on the default unchecked context; in a checked build these
            // multiplications would throw on overflow.
            var hashCode = 702636508;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.Id);
            hashCode = hashCode * -1521134295 + this.SystemId.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.SystemName);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.RecordName);
            hashCode = hashCode * -1521134295 + EqualityComparer<DatumInfo>.Default.GetHashCode(this.DatumInfo);
            hashCode = hashCode * -1521134295 + EqualityComparer<GeoidX>.Default.GetHashCode(this.GeoidInfo);
            hashCode = hashCode * -1521134295 + EqualityComparer<ZoneInfo>.Default.GetHashCode(this.ZoneInfo);
            hashCode = hashCode * -1521134295 + this.DatumSystemId.GetHashCode();
            hashCode = hashCode * -1521134295 + this.GeoidSystemId.GetHashCode();
            hashCode = hashCode * -1521134295 + this.ZoneSystemId.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<uint?>.Default.GetHashCode(this.CompdCSEPSG);
            hashCode = hashCode * -1521134295 + EqualityComparer<uint?>.Default.GetHashCode(this.ProjEPSG);
            hashCode = hashCode * -1521134295 + EqualityComparer<uint?>.Default.GetHashCode(this.DatumTransfoEPSG);
            hashCode = hashCode * -1521134295 + EqualityComparer<uint?>.Default.GetHashCode(this.EllipsoidEPSG);
            hashCode = hashCode * -1521134295 + EqualityComparer<uint?>.Default.GetHashCode(this.LocalDatumEPSG);
            hashCode = hashCode * -1521134295 + EqualityComparer<uint?>.Default.GetHashCode(this.GlobalDatumEPSG);
            hashCode = hashCode * -1521134295 + EqualityComparer<uint?>.Default.GetHashCode(this.LocalGeogCSEPSG);
            hashCode = hashCode * -1521134295 + EqualityComparer<uint?>.Default.GetHashCode(this.LocalGeocCSEPSG);
            hashCode = hashCode * -1521134295 + EqualityComparer<uint?>.Default.GetHashCode(this.GlobalGeogCSEPSG);
            hashCode = hashCode * -1521134295 + EqualityComparer<uint?>.Default.GetHashCode(this.GlobalGeocCSEPSG);
            hashCode = hashCode * -1521134295 + EqualityComparer<uint?>.Default.GetHashCode(this.VertCSEPSG);
            hashCode = hashCode * -1521134295 + EqualityComparer<uint?>.Default.GetHashCode(this.VerticalDatumEPSG);
            // Only the file count is hashed, not the names. Systems that Equals treats as equal
            // have equal Files and so equal counts, which keeps the hash consistent with Equals.
            hashCode = hashCode * -1521134295 + this.Files.Count.GetHashCode();
            return hashCode;
        }
        /// <summary>
        /// Gets a string representation of this item
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // With no zone only the system name is returned, which may be null.
            if (this.ZoneInfo == null)
            {
                return this.SystemName;
            }
            // The result is tab-separated: zone group, zone name and datum type. A null part
            // becomes an empty field.
            return string.Format(
                "{0}\t{1}\t{2}",
                this.ZoneInfo?.ZoneGroupName,
                this.ZoneInfo?.ZoneName,
                this.DatumInfo?.DatumType);
        }

        /// <summary>
        /// The first name stored for a file type wins. Null or empty names are never stored, so the
        /// dictionary holds only usable names.
        /// </summary>
        private void AddFile(Dictionary<CoordinateSystemFileTypes, string> files, CoordinateSystemFileTypes fileType, string fileName)
        {
            if (!files.ContainsKey(fileType) && !string.IsNullOrEmpty(fileName)) files.Add(fileType, fileName);
        }

        /// <summary>
        /// Both arguments must be non-null; Files never returns null.
        /// </summary>
        private static bool FilesEqual(Dictionary<CoordinateSystemFileTypes, string> first, Dictionary<CoordinateSystemFileTypes, string> second)
        {
            // With equal counts, checking that every key of the first is in the second with the
            // same value is enough. Value comparison is ordinal and case-sensitive.
            if (first.Count != second.Count) return false;
            foreach (var pair in first)
            {
                if (!second.TryGetValue(pair.Key, out var other) || other != pair.Value) return false;
            }
            return true;
        }

        /// <summary>
        /// Maps a to-meter factor onto a unit code by tolerance match against the constants above.
        /// </summary>
        private int GetEPSGUnitOfMeasureCode(double? conversion)
        {
            // A missing factor gives the same code as a factor of exactly 1.
            if (!conversion.HasValue)
                return 9001;

            if (Math.Abs(1 - conversion.Value) < fpArithForgiveness)
                return 9001;

            // Only the foot and survey foot lie close together, and they differ by more than the
            // tolerance, so the order of these checks does not change the result.
            if (Math.Abs(footToMeter - conversion.Value) < fpArithForgiveness)
                return 9002;

            if (Math.Abs(surveyFootToMeter - conversion.Value) < fpArithForgiveness)
                return 9003;

            if (Math.Abs(yardToMeter - conversion.Value) < fpArithForgiveness)
                return 9096;

            if (Math.Abs(kilometerToMeter - conversion.Value) < fpArithForgiveness)
                return 9036;

            if (Math.Abs(mileToMeter - conversion.Value) < fpArithForgiveness)
                return 9093;

            if (Math.Abs(nauticalMileToMeter - conversion.Value) < fpArithForgiveness)
                return 9030;

            if (Math.Abs(millimeterToMeter - conversion.Value) < fpArithForgiveness)
                return 1025;

            if (Math.Abs(chainToMeter - conversion.Value) < fpArithForgiveness)
                return 9097;

            if (Math.Abs(linkToMeter - conversion.Value) < fpArithForgiveness)
                return 9098;

            if (Math.Abs(centimeterToMeter - conversion.Value) < fpArithForgiveness)
                return 1033;

            // Any unrecognised factor falls back to the same code as meters; a factor of 0.5
            // returns 9001.
            return 9001;
        }
    }
}
