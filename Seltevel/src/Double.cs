using System;

namespace Seltevel
{
    /// <summary>
    /// Compares and converts the double values of the coordinate system screens, whose values come back from the
    /// coordinates service rounded.
    /// </summary>
    public static class Double
    {
        private const double Tolerance = 1e-9;

        public static bool IsEqual(this double value, double other)
        {
            // The tolerance is absolute below magnitude 1 and relative above it. For example, 1e6
            // and 1e6+0.0005 are equal, but 0.5 and 0.5+2e-9 are not.
            return Math.Abs(value - other) <= Tolerance * Math.Max(1.0, Math.Max(Math.Abs(value), Math.Abs(other)));
        }

        public static bool IsEqual(double? value, double? other)
        {
            // Two nulls are equal, and a null never equals a value.
            return value.HasValue && other.HasValue ? value.Value.IsEqual(other.Value) : value.HasValue == other.HasValue;
        }

        /// <summary>
        /// Converts radians to degrees.
        /// </summary>
        public static double ToDegrees(this double radians)
        {
            return radians * 180.0 / Math.PI;
        }

        public static double? ToDegrees(this double? radians)
        {
            return radians?.ToDegrees();
        }
    }
}
