namespace Brimeto.Coordinates.Model
{
    /// <summary>
    /// Used for seven parameter (Helmert) datums
    /// </summary>
    public class SevenParameterDatumInfo : DatumInfo
    {
        public SevenParameterDatumInfo()
        {
            this.DatumType = DatumType.SevenParameter;
        }
        /// <summary>
        /// Gets or sets the rotation about X in radians
        /// </summary>
        public double RotationX { get; set; }
        /// <summary>
        /// Gets or sets the rotation about Y in radians
        /// </summary>
        public double RotationY { get; set; }
        /// <summary>
        /// Gets or sets the rotation about Z in radians
        /// </summary>
        public double RotationZ { get; set; }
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
        /// Gets or sets the scale factor (1 + ppm / 1e6)
        /// </summary>
        public double Scale { get; set; }
        /// <summary>
        /// Gets or sets whether the parameters transform from the local datum to WGS84
        /// </summary>
        public bool DirectionIsLocalToWGS84 { get; set; }

        public override bool IsValid
        {
            get
            {
                // Every parameter must differ from the MISSING_VALUE sentinel before the datum
                // counts as valid.
                return base.IsValid
                    && this.RotationX != MISSING_VALUE && this.RotationY != MISSING_VALUE && this.RotationZ != MISSING_VALUE
                    && this.TranslationX != MISSING_VALUE && this.TranslationY != MISSING_VALUE && this.TranslationZ != MISSING_VALUE
                    && this.Scale != MISSING_VALUE;
            }
        }

        /// <summary>
        /// Turns the parameters round to transform the other way
        /// </summary>
        public void ReverseDirection()
        {
            // Negating the rotations and translations and inverting the scale gives the
            // small-angle reverse transform. For example, a Scale of 1.000002 (2 ppm) becomes
            // about 0.999998. Calling this twice restores the values up to rounding in Scale.
            this.RotationX = -this.RotationX;
            this.RotationY = -this.RotationY;
            this.RotationZ = -this.RotationZ;
            this.TranslationX = -this.TranslationX;
            this.TranslationY = -this.TranslationY;
            this.TranslationZ = -this.TranslationZ;
            this.Scale = 1 / this.Scale;
            this.DirectionIsLocalToWGS84 = !this.DirectionIsLocalToWGS84;
        }

        public override object Clone()
        {
            // MemberwiseClone copies every field, including the base ones, and Extents is replaced
            // so the box is not shared.
            var clone = (SevenParameterDatumInfo)MemberwiseClone();
            clone.Extents = (Extents)this.Extents?.Clone();
            return clone;
        }

        public override bool Equals(object obj)
        {
            if (obj is SevenParameterDatumInfo datum)
            {
                // Tolerances are relative to this datum's values at 8 places. Rotations in radians
                // are tiny, so a rotation of 5e-6 allows only 5e-14. A Scale near 1 allows about
                // 1e-8, or 0.01 ppm.
                return base.Equals(obj)
                    && this.RotationX.ApproxEqual(datum.RotationX)
                    && this.RotationY.ApproxEqual(datum.RotationY)
                    && this.RotationZ.ApproxEqual(datum.RotationZ)
                    && this.TranslationX.ApproxEqual(datum.TranslationX)
                    && this.TranslationY.ApproxEqual(datum.TranslationY)
                    && this.TranslationZ.ApproxEqual(datum.TranslationZ)
                    && this.Scale.ApproxEqual(datum.Scale)
                    && this.DirectionIsLocalToWGS84 == datum.DirectionIsLocalToWGS84;
            }
            return false;
        }

        public override int GetHashCode()
        {
            var hashCode = -1046239471;
            hashCode = hashCode * -1521134295 + base.GetHashCode();
            hashCode = hashCode * -1521134295 + this.RotationX.GetHashCode();
            hashCode = hashCode * -1521134295 + this.RotationY.GetHashCode();
            hashCode = hashCode * -1521134295 + this.RotationZ.GetHashCode();
            hashCode = hashCode * -1521134295 + this.TranslationX.GetHashCode();
            hashCode = hashCode * -1521134295 + this.TranslationY.GetHashCode();
            hashCode = hashCode * -1521134295 + this.TranslationZ.GetHashCode();
            hashCode = hashCode * -1521134295 + this.Scale.GetHashCode();
            return hashCode;
        }
    }
}
