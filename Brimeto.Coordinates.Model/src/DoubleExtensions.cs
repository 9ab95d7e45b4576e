using System;

namespace Brimeto.Coordinates.Model
{
    #region Extensions

    /// <summary>
    /// This class holds extensions for dealing with double values.  Specifically it can be used for examining approximate equality.
    /// </summary>
    internal static class DoubleExtensions
    {
        /// <summary>
        /// Determines whether the specified double value is equal to the 'that' specified either exactly or to the specified number of
        /// decimal places.  This is unlike a fuzzy match function which will return true if the value is +/- some small quantity of the 'that'.
        /// Instead this function is checking to see if a specific count of decimal places are the same.
        /// </summary>
        /// <param name="x">The x value that is the subject of the call.</param>
        /// <param name="that">The value to be matched with the subject value.</param>
        /// <param name="decimalPlaces">
        /// The number of decimal places to use when matching.
        /// Each position past the decimal place is 10% of the position before.
        /// </param>
        /// <returns></returns>
        public static bool ApproxEqual(this double x, double that, uint decimalPlaces = 8)
        {
            // The tolerance scales with x, not with that. With x = 250 and 8 places it is 250 *
            // 1e-8 = 2.5e-6, so 250.000002 matches. When x is 0 the tolerance is 0 and only an
            // exact 0 matches. A NaN on either side never matches.
            double delta = Math.Abs(x * (1 / Math.Pow(10, decimalPlaces)));
            return Math.Abs(x - that) <= delta;
        }

        /// <summary>
        /// Determines whether the specified double value is equal to the 'that' specified either exactly or to the specified number of
        /// decimal places.  This is unlike a fuzzy match function which will return true if the value is +/- some small quantity of the 'that'.
        /// Instead this function is checking to see if a specific count of decimal places are the same.
        /// </summary>
        /// <param name="x">The x value that is the subject of the call.</param>
        /// <param name="that">The value to be matched with the subject value.</param>
        /// <param name="decimalPlaces">
        /// The number of decimal places to use when matching.
        /// Each position past the decimal place is 10% of the position before.
        /// </param>
        /// <returns></returns>
        public static bool ApproxEqual(this double? x, double? that, uint decimalPlaces = 8)
        {
            // Two nulls count as equal, and exactly one null never does.
            if (!x.HasValue && !that.HasValue)
            {
                return true;
            }

            if (x.HasValue && that.HasValue)
            {
                // When both are present, the non-nullable rule applies, scaled by x.
                return x.Value.ApproxEqual(that.Value, decimalPlaces);
            }
            else
            {
                return false;
            }
        }
    }

    #endregion
}
