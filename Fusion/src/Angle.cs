/*
 * Holds an angle in radians and converts from and to degrees, gons and mils using a factor of
 * units per radian. From divides by the factor and To multiplies by it: From(90, Degrees) gives 90
 * / (180/π) = π/2, and To(Degrees) gives back 90. Any other unit value uses a factor of 1.
 */
using System;

namespace Fusion
{
    /// <summary>
    /// An angle, kept in radians.
    /// </summary>
    public struct Angle : IEquatable<Angle>
    {
        public Angle(double radians)
        {
            Radians = radians;
        }

        public double Radians { get; }

        public static bool IsNaN(Angle angle) => double.IsNaN(angle.Radians);

        public static Angle From(double value, AngleUnit unit) => new Angle(value / PerRadian(unit));

        public double To(AngleUnit unit) => Radians * PerRadian(unit);

        /// <summary>
        /// Equality is exact; double.Equals makes NaN equal NaN, while &lt; and &gt; with NaN are
        /// false.
        /// </summary>
        public bool Equals(Angle other) => Radians.Equals(other.Radians);

        public override bool Equals(object obj) => obj is Angle other && Equals(other);

        public override int GetHashCode() => Radians.GetHashCode();

        public override string ToString() => Radians + " rad";

        public static Angle operator -(Angle angle) => new Angle(-angle.Radians);

        public static bool operator <(Angle left, Angle right) => left.Radians < right.Radians;

        public static bool operator >(Angle left, Angle right) => left.Radians > right.Radians;

        private static double PerRadian(AngleUnit unit)
        {
            switch (unit)
            {
                case AngleUnit.Degrees:
                    return 180 / Math.PI;
                case AngleUnit.Gons:
                    return 200 / Math.PI;
                case AngleUnit.Mils:
                    // 3200 per π radians puts 6400 mils in a full circle.
                    return 3200 / Math.PI;
                default:
                    return 1;
            }
        }
    }
}
