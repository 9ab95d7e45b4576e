namespace Brimeto.Coordinates.Model
{
    /// <summary>
    /// Used for three parameter (Molodensky) datums
    /// </summary>
    public class MolodenskyDatumInfo : DatumInfo
    {
        public MolodenskyDatumInfo()
        {
            this.DatumType = DatumType.Molodensky;
        }
        /// <summary>
        /// Gets a WGS84 datum with no shift
        /// </summary>
        public static MolodenskyDatumInfo Wgs84Molodensky => new MolodenskyDatumInfo
        {
            DatumName = "WGS 1984",
            EllipseName = "WGS 1984",
            EllipseA = 6378137.0,
            EllipseInverseFlat = 298.257223563
        };
        /// <summary>
        /// Gets or sets the X translation in metres
        /// </summary>
        public double TranslationX { get; set; }
        /// <summary>
        /// Gets or sets the Y translation in metres
        /// </summary>
        public double TranslationY { get; set; }
        /// <summary>
        /// Gets or sets the Z translation in metres
        /// </summary>
        public double TranslationZ { get; set; }
        /// <summary>
        /// Gets or sets whether the parameters transform from the local datum to WGS84
        /// </summary>
        public bool DirectionIsLocalToWGS84 { get; set; }

        public override bool IsValid
        {
            get
            {
                // Each translation must differ from the MISSING_VALUE sentinel. An unset
                // translation stays 0 and passes.
                return base.IsValid && this.TranslationX != MISSING_VALUE && this.TranslationY != MISSING_VALUE && this.TranslationZ != MISSING_VALUE;
            }
        }

        /// <summary>
        /// Turns the parameters round to transform the other way
        /// </summary>
        public void ReverseDirection()
        {
            // A pure shift is reversed exactly by negating it, so calling this twice restores the
            // original values.
            this.TranslationX = -this.TranslationX;
            this.TranslationY = -this.TranslationY;
            this.TranslationZ = -this.TranslationZ;
            this.DirectionIsLocalToWGS84 = !this.DirectionIsLocalToWGS84;
        }

        public override object Clone()
        {
            // MemberwiseClone copies every field, including the base ones. Only Extents is a
            // reference that needs its own copy.
            var clone = (MolodenskyDatumInfo)MemberwiseClone();
            clone.Extents = (Extents)this.Extents?.Clone();
            return clone;
        }

        public override bool Equals(object obj)
        {
            if (obj is MolodenskyDatumInfo datum)
            {
                // Tolerances are relative to this datum's values. A TranslationX of 120 allows
                // 1.2e-6 m, while a translation of 0 must match exactly.
                return base.Equals(obj)
                    && this.TranslationX.ApproxEqual(datum.TranslationX)
                    && this.TranslationY.ApproxEqual(datum.TranslationY)
                    && this.TranslationZ.ApproxEqual(datum.TranslationZ)
                    && this.DirectionIsLocalToWGS84 == datum.DirectionIsLocalToWGS84;
            }
            return false;
        }

        public override int GetHashCode()
        {
            var hashCode = 1370351742;
            hashCode = hashCode * -1521134295 + base.GetHashCode();
            hashCode = hashCode * -1521134295 + this.TranslationX.GetHashCode();
            hashCode = hashCode * -1521134295 + this.TranslationY.GetHashCode();
            hashCode = hashCode * -1521134295 + this.TranslationZ.GetHashCode();
            hashCode = hashCode * -1521134295 + this.DirectionIsLocalToWGS84.GetHashCode();
            return hashCode;
        }
    }
}
