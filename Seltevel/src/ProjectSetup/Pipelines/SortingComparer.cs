using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Seltevel.ProjectSetup.Pipelines
{
    /// <summary>
    /// Orders names as people read them: runs of digits by their value ("Joint2" before "Joint10"), the rest ignoring case.
    /// </summary>
    public class SortingComparer : IComparer<string>
    {
        private static readonly Regex Parts = new Regex(@"\d+|\D+");

        public int Compare(string x, string y)
        {
            // Null counts as empty, so it ties with "" and sorts before any other name.
            var left = Parts.Matches(x ?? string.Empty);
            var right = Parts.Matches(y ?? string.Empty);
            for (var i = 0; i < left.Count && i < right.Count; i++)
            {
                var a = left[i].Value;
                var b = right[i].Value;
                // Digit runs compare by value, so "007" and "7" tie and "Joint007" equals
                // "Joint7".
                var result = char.IsDigit(a[0]) && char.IsDigit(b[0])
                    ? decimal.Parse(a).CompareTo(decimal.Parse(b))
                    : string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
                if (result != 0)
                {
                    return result;
                }
            }
            // Every shared part tied, so the name with fewer parts sorts first: "Joint" before
            // "Joint2".
            return left.Count.CompareTo(right.Count);
        }
    }
}
