/*
 * Extends the base datum record with a local and an optional global ellipsoid plus a reference
 * frame id. A missing ellipsoid is marked with a sentinel that the validity check tests for.
 * Extents and area can be copied in from a library entry that shares the same system id. Deep
 * cloning and value equality cover every added field, on top of the base fields.
 */
using System.Collections.Generic;
using System.Linq;

namespace Brimeto.Coordinates.Model
{
    public class DatumInfo : DatumX
    {
        public DatumInfo() : base()
        {

        }
        /// <summary>
        /// IsValid compares against this value with exact equality, so only this precise number
        /// marks a missing ellipsoid value. It is protected so that derived datums can use the same
        /// marker.
        /// </summary>
        protected static readonly double MISSING_VALUE = -9.99e+27;

        /// <summary>
        /// Takes the extents and area the library gives this datum when it has none of its own.
        /// </summary>
        public void PopulateReference(IEnumerable<DatumX> library)
        {
            // The first library entry with a matching DatumSystemId wins. A null library, or no
            // match, leaves this datum unchanged.
            var reference = library?.FirstOrDefault(d => d.DatumSystemId == DatumSystemId);
            if (reference != null)
            {
                // Only null values are filled, so extents or an area already set are kept. The
                // reference's Extents instance is assigned as is, so both datums then share one
                // object.
                Extents = Extents ?? reference.Extents;
                Area = Area ?? reference.Area;
            }
        }
        /// <summary>
        /// Gets or sets the ellipse name
        /// </summary>
        public string EllipseName { get; set; }
        /// <summary>
        /// Gets or sets the ellipse semi-major axis
        /// </summary>
        public double EllipseA { get; set; }
        /// <summary>
        /// Gets or sets the ellipse inverse flattening
        /// </summary>
        public double EllipseInverseFlat { get; set; }
        /// <summary>
        /// Gets or sets the ellipse system identifier
        /// </summary>
        public int EllipseSystemId { get; set; }
        /// <summary>
        /// Gets or sets the Global Ellipse name
        /// </summary>
        public string GlobalEllipseName { get; set; }
        /// <summary>
        /// Gets or sets the Global Ellipse semi-major axis
        /// </summary>
        public double? GlobalEllipseA { get; set; }
        /// <summary>
        /// Gets or sets the Global Ellipse inverse flattening
        /// </summary>
        public double? GlobalEllipseInverseFlat { get; set; }
        /// <summary>
        /// A null value here means no global ellipsoid id is set. Equality compares it as a
        /// nullable value, so null matches only null.
        /// </summary>
        public int? GlobalEllipseSystemId { get; set; }
        public uint? ReferenceGlobalFrameID { get; set; }

        /// <summary>
        /// Only the exact sentinel fails this check, so a zero semi-major axis still counts as
        /// valid. Derived datums add their own conditions on top.
        /// </summary>
        public virtual bool IsValid
        {
            get
            {
                return (this.EllipseA != MISSING_VALUE
                        && this.EllipseInverseFlat != MISSING_VALUE);
            }
        }

        public override object Clone()
        {
            // Always builds a plain DatumInfo, so every derived datum must override this to keep
            // its own type and extra fields. Extents is cloned here, while strings and values are
            // copied as they are.
            return new DatumInfo()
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
                m_bSupports2DCorrections = this.m_bSupports2DCorrections,
                m_bSupports3DCorrections = this.m_bSupports3DCorrections
            };
        }

        /// <summary>
        /// Overridden Equals method
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // obj may also be a derived datum, and its extra fields are not compared here.
            // base.Equals checks the id, type, name, area and extents.
            if (obj is DatumInfo datum)
            {
                // EllipseA is compared exactly, while the flattening and global values use a
                // relative tolerance. For example, an inverse flattening of 298.257223563
                // tolerates a difference of about 0.00000298. Two null nullables are equal, and
                // one null with one value is not.
                return base.Equals(obj)
                    && this.EllipseName == datum.EllipseName
                    && this.EllipseA == datum.EllipseA
                    && this.EllipseInverseFlat.ApproxEqual(datum.EllipseInverseFlat, 8)
                    && this.EllipseSystemId == datum.EllipseSystemId
                    && this.GlobalEllipseName == datum.GlobalEllipseName
                    && this.GlobalEllipseA.ApproxEqual(datum.GlobalEllipseA, 8)
                    && this.GlobalEllipseInverseFlat.ApproxEqual(datum.GlobalEllipseInverseFlat, 8)
                    && EqualityComparer<int?>.Default.Equals(this.GlobalEllipseSystemId, datum.GlobalEllipseSystemId)
                    && EqualityComparer<uint?>.Default.Equals(this.ReferenceGlobalFrameID, datum.ReferenceGlobalFrameID);
            }
            return false;
        }
        /// <summary>
        /// Overriden GetHashCode method
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Chains the base hash and then each field in the same order that Equals checks them.
            // Each step multiplies the running value by the same constant, so the order of fields
            // changes the result.
            var hashCode = -1451485254;
            hashCode = hashCode * -1521134295 + base.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.EllipseName);
            hashCode = hashCode * -1521134295 + this.EllipseA.GetHashCode();
            hashCode = hashCode * -1521134295 + this.EllipseInverseFlat.GetHashCode();
            hashCode = hashCode * -1521134295 + this.EllipseSystemId.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.GlobalEllipseName);
            hashCode = hashCode * -1521134295 + EqualityComparer<double?>.Default.GetHashCode(this.GlobalEllipseA);
            hashCode = hashCode * -1521134295 + EqualityComparer<double?>.Default.GetHashCode(this.GlobalEllipseInverseFlat);
            hashCode = hashCode * -1521134295 + EqualityComparer<int?>.Default.GetHashCode(this.GlobalEllipseSystemId);
            hashCode = hashCode * -1521134295 + EqualityComparer<uint?>.Default.GetHashCode(this.ReferenceGlobalFrameID);
            return hashCode;
        }
    }
}
