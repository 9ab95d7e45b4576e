/*
 * Holds no data: every instance equals every other, all share one hash, and a clone is just a new
 * instance.
 */
using System;

namespace Brimeto.Coordinates.Model
{
    /// <summary>
    /// The azimuth points of a zone
    /// </summary>
    public class ZoneAzimuthPoints : ICloneable
    {
        public object Clone()
        {
            return new ZoneAzimuthPoints();
        }

        public override bool Equals(object obj)
        {
            return obj is ZoneAzimuthPoints;
        }

        public override int GetHashCode()
        {
            return 0;
        }
    }
}
