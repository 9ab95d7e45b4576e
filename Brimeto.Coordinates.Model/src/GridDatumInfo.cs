/*
 * Describes a datum defined by shift-grid files, adding latitude, longitude and height grid names
 * to the ellipsoid data. A grid datum is valid only when the ellipsoid is present and both
 * horizontal grids are named. Grid files are compared by bare file name, without directory or
 * extension and ignoring case. The hash uses the same normalization, so equal datums hash alike.
 */
using System.Collections.Generic;
using System.IO;

namespace Brimeto.Coordinates.Model
{
    /// <summary>
    /// Used for grid based datums
    /// </summary>
    public class GridDatumInfo : DatumInfo
    {
        /// <summary>
        /// The base constructor runs first, and then the type is set here. Clone's object
        /// initializer runs after this, so a copy takes the source's DatumType even if that value
        /// was changed.
        /// </summary>
        public GridDatumInfo()
        {
            this.DatumType = DatumType.GridDatum;
        }
        /// <summary>
        /// Gets or sets the latitude shift grid file name
        /// </summary>
        public string LatitudeShiftGridFileName { get; set; }
        /// <summary>
        /// Gets or sets the longitude shift grid file name
        /// </summary>
        public string LongitudeShiftGridFileName { get; set; }
        /// <summary>
        /// Gets or sets the height (ellipsoid height shift) grid file name
        /// </summary>
        public string HeightShiftGridFileName { get; set; }

        /// <summary>
        /// The height grid is optional, and an empty name counts the same as a missing one.
        /// </summary>
        public override bool IsValid
        {
            get
            {
                return base.IsValid && !string.IsNullOrEmpty(LatitudeShiftGridFileName) && !string.IsNullOrEmpty(LongitudeShiftGridFileName);
            }
        }

        /// <summary>
        /// This override keeps the copy a GridDatumInfo. CoordinateSystem.Files checks for that
        /// type to list the grid files, so without it a cloned system would lose them.
        /// </summary>
        public override object Clone()
        {
            return new GridDatumInfo()
            {
                DatumSystemId = this.DatumSystemId,
                DatumType = this.DatumType,
                DatumName = this.DatumName,
                Area = this.Area,
                Extents = (Extents)this.Extents?.Clone(),
                EllipseName = this.EllipseName,
                EllipseA = this.EllipseA,
                EllipseInverseFlat = this.EllipseInverseFlat,
                EllipseSystemId = this.EllipseSystemId,
                GlobalEllipseName = this.GlobalEllipseName,
                GlobalEllipseA = this.GlobalEllipseA,
                GlobalEllipseInverseFlat = this.GlobalEllipseInverseFlat,
                GlobalEllipseSystemId = this.GlobalEllipseSystemId,
                ReferenceGlobalFrameID = this.ReferenceGlobalFrameID,
                LatitudeShiftGridFileName = this.LatitudeShiftGridFileName,
                LongitudeShiftGridFileName = this.LongitudeShiftGridFileName,
                HeightShiftGridFileName = this.HeightShiftGridFileName,
                m_bSupports2DCorrections = this.m_bSupports2DCorrections,
                m_bSupports3DCorrections = this.m_bSupports3DCorrections
            };
        }

        /// <summary>
        /// For example, "grids/ab.las" and "AB.gsb" both reduce to "ab" and match. Null on both
        /// sides counts as equal, while null against a name does not.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is GridDatumInfo datum)
            {
                return base.Equals(obj)
                    && string.Equals(Path.GetFileNameWithoutExtension(this.LatitudeShiftGridFileName), Path.GetFileNameWithoutExtension(datum.LatitudeShiftGridFileName), System.StringComparison.InvariantCultureIgnoreCase)
                    && string.Equals(Path.GetFileNameWithoutExtension(this.LongitudeShiftGridFileName), Path.GetFileNameWithoutExtension(datum.LongitudeShiftGridFileName), System.StringComparison.InvariantCultureIgnoreCase)
                    && string.Equals(Path.GetFileNameWithoutExtension(this.HeightShiftGridFileName), Path.GetFileNameWithoutExtension(datum.HeightShiftGridFileName), System.StringComparison.InvariantCultureIgnoreCase);
            }
            return false;
        }

        /// <summary>
        /// Hashing the normalized names keeps the hash consistent with Equals, so names that differ
        /// only in folder, extension or case produce the same value.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = -1720046298;
            hashCode = hashCode * -1521134295 + base.GetHashCode();
            hashCode = hashCode * -1521134295 + GridFileNameHash(this.LatitudeShiftGridFileName);
            hashCode = hashCode * -1521134295 + GridFileNameHash(this.LongitudeShiftGridFileName);
            hashCode = hashCode * -1521134295 + GridFileNameHash(this.HeightShiftGridFileName);
            return hashCode;
        }

        /// <summary>
        /// A null file name hashes to 0, and any other name is hashed case-insensitively with the
        /// invariant culture.
        /// </summary>
        private static int GridFileNameHash(string fileName)
        {
            var name = Path.GetFileNameWithoutExtension(fileName);
            return name == null ? 0 : System.StringComparer.InvariantCultureIgnoreCase.GetHashCode(name);
        }
    }
}
