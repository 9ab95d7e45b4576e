/*
 * Holds the shared pattern that splits text into a leading number and its unit suffix.
 */
namespace Fusion.Formatting
{
    using System.Text.RegularExpressions;

    internal static class Regexes
    {
        public static readonly Regex DecimalFormat = new Regex(@"^([-+]?\d*[.,]?\d+([eE][-+]?\d+)?)\s*(.*)$");
    }
}
