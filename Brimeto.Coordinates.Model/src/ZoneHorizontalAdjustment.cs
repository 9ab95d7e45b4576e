using System;

namespace Brimeto.Coordinates.Model
{
    /// <summary>
    /// Scale starts at 1, so a new instance is already a null adjustment.
    /// </summary>
    public class ZoneHorizontalAdjustment : ICloneable
    {
        /// <summary>
        /// Gets or sets the north coordinate of the origin of the adjustment. In metres.
        /// </summary>
        public double OriginNorth { get; set; }

        /// <summary>
        /// Gets or sets the east coordinate of the origin of the adjustment. In metres.
        /// </summary>
        public double OriginEast { get; set; }

        /// <summary>
        /// Gets or sets the north translation. In metres.
        /// </summary>
        public double TranslationNorth { get; set; }

        /// <summary>
        /// Gets or sets the east translation. In metres.
        /// </summary>
        public double TranslationEast { get; set; }

        /// <summary>
        /// Gets or sets the rotation. In radians.
        /// </summary>
        public double Rotation { get; set; }

        /// <summary>
        /// Gets or sets the scale factor.
        /// </summary>
        public double Scale { get; set; } = 1.0;

        /// <summary>
        /// Gets a value indicating whether this instance is null adjustment.
        /// </summary>
        public bool IsNullAdjustment
        {
            get
            {
                // These comparisons are exact, unlike Equals. A scale of 1.000000001 is not null
                // here, yet it equals a null adjustment.
                return OriginNorth == 0 &&
                OriginEast == 0 &&
                TranslationNorth == 0 &&
                TranslationEast == 0 &&
                Rotation == 0 &&
                Scale == 1;
            }
        }

        public object Clone()
        {
            // All members are doubles, so a memberwise copy shares nothing with the original.
            return MemberwiseClone();
        }

        public override bool Equals(object obj)
        {
            ZoneHorizontalAdjustment p = obj as ZoneHorizontalAdjustment;
            if (p == null)
                return false;
            return OriginNorth.ApproxEqual(p.OriginNorth) &&
                OriginEast.ApproxEqual(p.OriginEast) &&
                TranslationNorth.ApproxEqual(p.TranslationNorth) &&
                TranslationEast.ApproxEqual(p.TranslationEast) &&
                Rotation.ApproxEqual(p.Rotation) &&
                Scale.ApproxEqual(p.Scale);
        }

        public override int GetHashCode()
        {
            // Equals uses a tolerance, so one constant hash keeps approximately equal adjustments
            // in the same hash bucket.
            return 1290735118;
        }
    }
}
