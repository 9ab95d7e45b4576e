using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Brimeto.Coordinates.Model;
using Fusion;
using Fusion.Formatting;

namespace Seltevel.CoordinateSystemUI
{
    /// <summary>
    /// Picks the suggested datums and geoids, measures how far apart library entries lie, and checks the values the
    /// coordinate system screens are given.
    /// </summary>
    public class CoordinateSystemHelper
    {
        /// <summary>
        /// Takes the first suggestions of a list ordered by preference: no more than the limit, from no more than the candidates.
        /// </summary>
        public static IEnumerable<T> SelectSuggestions<T>(IEnumerable<T> ordered, int limit, int candidates)
        {
            // A null list gives no suggestions. Example: a limit of 5 with 3 candidates gives at
            // most 3. ToList runs the query once, so later reads do not run it again.
            return (ordered ?? Enumerable.Empty<T>()).Take(Math.Min(limit, candidates)).ToList();
        }

        /// <summary>
        /// Joins two lists, keeping each item once and dropping empty ones, up to the limit.
        /// </summary>
        public static IEnumerable<T> MergeUnique<T>(IEnumerable<T> first, IEnumerable<T> second, int datalimit = int.MaxValue) where T : class
        {
            // Both lists must be non-null. Distinct uses T's own equality and keeps the first
            // occurrence, so items from first come ahead of items from second.
            return first.Concat(second).Where(item => item != null).Distinct().Take(datalimit).ToList();
        }

        /// <summary>
        /// Gets the distance in km between the middles of two entries' extents; the greatest distance when one has none.
        /// </summary>
        public double GreatCircleDistance(DatumX from, DatumX to) => Distance(from?.Extents, to?.Extents);

        /// <summary>
        /// Works the same as the datum overload.
        /// </summary>
        public double GreatCircleDistance(GeoidX from, GeoidX to) => Distance(from?.Extents, to?.Extents);

        /// <summary>
        /// A null value passes, because comparisons with null are false. Both bounds are inclusive.
        /// </summary>
        public static void Validate(double? value, double min, double max)
        {
            if (value < min || value > max)
            {
                throw new ArgumentException(string.Format("Please enter a valid value in the range {0}..{1}", min, max));
            }
        }

        /// <summary>
        /// Checks a number typed with its unit stripped; an empty entry or "?" is no value.
        /// </summary>
        public static void Validate(string text, double min, double max, string unit)
        {
            // Whitespace or "?" stands for an empty field and is never rejected.
            if (string.IsNullOrWhiteSpace(text) || text.Trim() == "?")
            {
                return;
            }

            // Parsed with the current culture, so ',' may be the decimal mark. Leading and
            // trailing spaces are allowed, and both bounds are inclusive.
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out var value) || value < min || value > max)
            {
                throw new ArgumentException(string.Format("Please enter a valid value in the range {0}..{1} {2}", min, max, unit));
            }
        }

        public static void Validate(Length value, Length min, Length max, IQuantityFormatter formatter, UnitSymbols symbols)
        {
            // NaN stands for an empty field and is never rejected.
            if (!Length.IsNaN(value) && (value < min || value > max))
            {
                throw new ArgumentException("Please enter a valid value in the range " + formatter.ToString(min, symbols) + ".." + formatter.ToString(max, symbols));
            }
        }

        public static void Validate(Angle value, Angle min, Angle max, IQuantityFormatter formatter, UnitSymbols symbols)
        {
            if (!Angle.IsNaN(value) && (value < min || value > max))
            {
                throw new ArgumentException("Please enter a valid value in the range " + formatter.ToString(min, symbols) + ".." + formatter.ToString(max, symbols));
            }
        }

        private static double Distance(Extents from, Extents to)
        {
            // double.MaxValue puts entries without extents last when sorted by distance. The
            // target point is the middle of the to box; example: lat 10..20 and lon 30..40 give
            // (15, 35).
            return from == null || to == null
                ? double.MaxValue
                : from.ProximityToMidPoint(new LLH { Latitude = (to.MinLat + to.MaxLat) / 2, Longitude = (to.MinLon + to.MaxLon) / 2 });
        }
    }
}
