/*
 * Stores a length as a single double in metres. It converts to and from feet and US survey feet by
 * multiplying or dividing by a fixed metres-per-unit factor, and NaN and the infinities pass
 * through unchanged.
 */
using System;

namespace Fusion
{
    /// <summary>
    /// A length, kept in metres.
    /// </summary>
    public struct Length : IEquatable<Length>
    {
        private const double MetresPerFoot = 0.3048;
        /// <summary>
        /// Exactly 1200/3937 m, about 0.3048006, which is slightly longer than the international
        /// foot.
        /// </summary>
        private const double MetresPerUSSurveyFoot = 1200.0 / 3937.0;

        public static readonly Length Zero = new Length(0);

        public Length(double metres)
        {
            Metres = metres;
        }

        public double Metres { get; }

        public static bool IsNaN(Length length) => double.IsNaN(length.Metres);

        public static bool IsPositiveInfinity(Length length) => double.IsPositiveInfinity(length.Metres);

        public static bool IsNegativeInfinity(Length length) => double.IsNegativeInfinity(length.Metres);

        /// <summary>
        /// Length.From(10, LengthUnit.Foot) is 3.048 m, and To(LengthUnit.Foot) divides that back
        /// to 10.
        /// </summary>
        public static Length From(double value, LengthUnit unit) => new Length(value * MetresPer(unit));

        public double To(LengthUnit unit) => Metres / MetresPer(unit);

        /// <summary>
        /// double.Equals treats NaN as equal to NaN, so two NaN lengths are equal here.
        /// </summary>
        public bool Equals(Length other) => Metres.Equals(other.Metres);

        public override bool Equals(object obj) => obj is Length other && Equals(other);

        public override int GetHashCode() => Metres.GetHashCode();

        public override string ToString() => Metres + " m";

        public static Length operator -(Length length) => new Length(-length.Metres);

        public static bool operator <(Length left, Length right) => left.Metres < right.Metres;

        public static bool operator >(Length left, Length right) => left.Metres > right.Metres;

        private static double MetresPer(LengthUnit unit)
        {
            switch (unit)
            {
                case LengthUnit.Foot:
                    return MetresPerFoot;
                case LengthUnit.USSurveyFoot:
                    return MetresPerUSSurveyFoot;
                default:
                    // Metre and any other value use a factor of 1.
                    return 1;
            }
        }
    }
}
