/*
 * Holds an area in square millimetres and converts through the number of square millimetres in one
 * unit: From multiplies by it and To divides. From(2, SquareMeter) stores 2e6 mm², and
 * To(SquareFoot) on that gives about 21.53. Any unit not listed uses 1, so the value is taken as
 * square millimetres.
 */
using System;

namespace Fusion
{
    /// <summary>
    /// An area, kept in square millimetres.
    /// </summary>
    public struct Area : IEquatable<Area>
    {
        public Area(double squareMillimeters)
        {
            SquareMillimeters = squareMillimeters;
        }

        public double SquareMillimeters { get; }

        public static bool IsNaN(Area area) => double.IsNaN(area.SquareMillimeters);

        public static bool IsPositiveInfinity(Area area) => double.IsPositiveInfinity(area.SquareMillimeters);

        public static bool IsNegativeInfinity(Area area) => double.IsNegativeInfinity(area.SquareMillimeters);

        public static Area From(double value, AreaUnit unit) => new Area(value * SquareMillimetersPer(unit));

        public double To(AreaUnit unit) => SquareMillimeters / SquareMillimetersPer(unit);

        /// <summary>
        /// Comparison is exact on the stored double, with no tolerance.
        /// </summary>
        public bool Equals(Area other) => SquareMillimeters.Equals(other.SquareMillimeters);

        public override bool Equals(object obj) => obj is Area other && Equals(other);

        public override int GetHashCode() => SquareMillimeters.GetHashCode();

        private static double SquareMillimetersPer(AreaUnit unit)
        {
            switch (unit)
            {
                case AreaUnit.SquareCentimeter:
                    return 100;
                case AreaUnit.SquareMeter:
                    return 1e6;
                case AreaUnit.SquareInch:
                    // The imperial factors follow from the 25.4 mm inch: 25.4² = 645.16, times 144
                    // gives a square foot, and that times 9 gives a square yard.
                    return 645.16;
                case AreaUnit.SquareFoot:
                    return 92903.04;
                case AreaUnit.SquareYard:
                    return 836127.36;
                default:
                    return 1;
            }
        }
    }
}
