/*
 * Value type for a force stored in newtons, converting to and from other units through one factor
 * per unit.
 */
using System;

namespace Fusion
{
    /// <summary>
    /// A force, kept in newtons.
    /// </summary>
    public struct Force : IEquatable<Force>
    {
        public Force(double newtons)
        {
            Newtons = newtons;
        }

        public double Newtons { get; }

        public static bool IsNaN(Force force) => double.IsNaN(force.Newtons);

        public static bool IsPositiveInfinity(Force force) => double.IsPositiveInfinity(force.Newtons);

        public static bool IsNegativeInfinity(Force force) => double.IsNegativeInfinity(force.Newtons);

        /// <summary>
        /// From multiplies by the unit's factor and To divides by it: 2 kilonewtons become 2000
        /// newtons, and To(Decanewton) then gives 200.
        /// </summary>
        public static Force From(double value, ForceUnit unit) => new Force(value * NewtonsPer(unit));

        public double To(ForceUnit unit) => Newtons / NewtonsPer(unit);

        /// <summary>
        /// double.Equals treats NaN as equal to NaN, so two NaN forces compare equal and share a
        /// hash code.
        /// </summary>
        public bool Equals(Force other) => Newtons.Equals(other.Newtons);

        public override bool Equals(object obj) => obj is Force other && Equals(other);

        public override int GetHashCode() => Newtons.GetHashCode();

        private static double NewtonsPer(ForceUnit unit)
        {
            switch (unit)
            {
                case ForceUnit.PoundForce:
                    return 4.4482216;
                case ForceUnit.KiloPound:
                    return 4448.2216;
                case ForceUnit.KilogramForce:
                    return 9.80665;
                case ForceUnit.TonneForce:
                    return 9806.65;
                case ForceUnit.Kilonewton:
                    return 1000;
                case ForceUnit.Decanewton:
                    return 10;
                // Newtons, and any unit not listed here, convert with factor 1.
                default:
                    return 1;
            }
        }
    }
}
