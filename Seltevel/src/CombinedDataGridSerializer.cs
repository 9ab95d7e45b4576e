using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Seltevel
{
    /// <summary>
    /// Writes the combined datum grid (.cdg) of a grid datum from its latitude, longitude and optional height shift grids.
    /// A shift grid is text: its extent and size ("south west north east rows columns", degrees) then rows × columns shifts,
    /// row by row from the south-west. The combined grid is text as well: "CDG 1", the ellipsoid ("EarthRadius a",
    /// "Flattening f"), the grid ("Grid south west north east rows columns"), then one line a node with its latitude,
    /// longitude and height shifts (0 without a height grid).
    /// </summary>
    public class CombinedDataGridSerializer : ICombinedDataGridSerializer
    {
        public void Write(string cdgPath, string latPath, string lonPath, string htPath, double earthRadius, double flattening)
        {
            var latitude = ShiftGrid.Read(latPath);
            var longitude = ShiftGrid.Read(lonPath);
            // A null or empty htPath means no height grid, and every height shift is written as 0.
            var height = string.IsNullOrEmpty(htPath) ? null : ShiftGrid.Read(htPath);
            // The headers must match exactly, so that node i is the same point in every grid. The
            // comparison is of doubles, so the extents must be written identically in each file.
            if (!longitude.HasExtentOf(latitude) || (height != null && !height.HasExtentOf(latitude)))
            {
                throw new InvalidDataException("The shift grids of the datum do not cover the same extent.");
            }

            using (var writer = new StreamWriter(cdgPath))
            {
                writer.WriteLine("CDG 1");
                writer.WriteLine(Invariant($"EarthRadius {earthRadius}"));
                writer.WriteLine(Invariant($"Flattening {flattening}"));
                // The "R" format round-trips each double, so the written extent equals the one
                // read.
                writer.WriteLine("Grid " + string.Join(" ", latitude.Header.Select(v => v.ToString("R", CultureInfo.InvariantCulture))));
                // One line per node. Indexing the other grids with i is sound because equal
                // headers mean equal rows × columns.
                for (var i = 0; i < latitude.Shifts.Length; i++)
                {
                    writer.WriteLine(Invariant($"{latitude.Shifts[i]} {longitude.Shifts[i]} {(height == null ? 0 : height.Shifts[i])}"));
                }
            }
        }

        /// <summary>
        /// The invariant culture keeps '.' as the decimal mark whatever the user's locale, so the
        /// file reads the same everywhere.
        /// </summary>
        private static string Invariant(FormattableString text) => text.ToString(CultureInfo.InvariantCulture);

        private class ShiftGrid
        {
            public double[] Header { get; private set; }

            public double[] Shifts { get; private set; }

            public static ShiftGrid Read(string path)
            {
                // A null separator splits on any whitespace, so spaces and line breaks both
                // separate values. A value that is not a number throws FormatException.
                var values = File.ReadAllText(path)
                    .Split((char[])null, StringSplitOptions.RemoveEmptyEntries)
                    .Select(v => double.Parse(v, CultureInfo.InvariantCulture))
                    .ToArray();
                // Rows and columns are truncated to int. Example: 3 rows × 4 columns needs 6 + 12
                // = 18 values; 17 or 19 values are rejected.
                if (values.Length < 6 || values.Length != 6 + (int)values[4] * (int)values[5])
                {
                    throw new InvalidDataException($"{Path.GetFileName(path)} is not a shift grid.");
                }

                return new ShiftGrid { Header = values.Take(6).ToArray(), Shifts = values.Skip(6).ToArray() };
            }

            public bool HasExtentOf(ShiftGrid other) => Header.SequenceEqual(other.Header);
        }
    }
}
