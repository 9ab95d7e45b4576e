using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Seltevel.Jobs
{
    /// <summary>
    /// Class that represents a summary of what is embedded in a job package.
    /// This is used by controls that show a description and also used by the
    /// data selection when embedding geometry in the job.
    /// </summary>
    public class Manifest
    {
        /// <summary>
        /// The name of the coordinate system file to embed as part of the job
        /// </summary>
        public string? CoordinateSystemAndUnits { get; set; }

        /// <summary>
        /// A path to feature code library file path to embed as part of the job.
        /// </summary>
        public string? FeatureCodeLibrary { get; set; }

        /// <summary>
        /// An enumerable collection of the embedded data files to add as part of the job package.
        /// </summary>
        public IEnumerable<Selection>? EmbeddedData { get; set; }

        /// <summary>
        /// An enumerable collection of the linked data files to add to the site file as part of a job package.
        /// </summary>
        public IEnumerable<Selection>? LinkedData { get; set; }

        /// <summary>
        /// The ID of project in Brimeto Connect
        /// </summary>
        public Guid? TBCProjectId { get; set; }

        /// <summary>
        /// Generates the text description that summarises the embedded and linked data for display in a UI component
        /// </summary>
        public string Description
        {
            // Lines run feature library, then point selections, then linked files, each starting "
            // - " and ending in a newline. With nothing set the result is an empty string.
            get
            {
                // Add feature code library if present.
                StringBuilder sb = new StringBuilder();
                if (!string.IsNullOrEmpty(FeatureCodeLibrary))
                {
                    // Only the file name is shown, e.g. "C:\libs\codes.fxl" gives "codes.fxl".
                    sb.AppendLine(" - feature library '" + System.IO.Path.GetFileName(FeatureCodeLibrary) + "'");
                }

                // The null-conditional check lets an unset collection be skipped rather than
                // throw.
                if (EmbeddedData?.Any() == true)
                {
                    foreach (var item in EmbeddedData)
                    {
                        // A null SelectionName shows as empty quotes.
                        sb.AppendLine(" - point selection '" + item.SelectionName + "'");
                    }
                }

                if (LinkedData?.Any() == true)
                {
                    foreach (var item in LinkedData)
                    {
                        sb.AppendLine(" - file '" + Path.GetFileName(item.DataPath) + "'");
                    }
                }

                return sb.ToString();
            }
        }
    }

    /// <summary>
    /// One point selection or data file listed in a Manifest as embedded or linked data.
    /// </summary>
    public class Selection
    {
        /// <summary>
        /// Gets or sets the name of a point selection.
        /// </summary>
        public string? SelectionName { get; set; }

        /// <summary>
        /// Gets or sets the path of the data file.
        /// </summary>
        public string? DataPath { get; set; }

        /// <summary>
        /// Gets or sets whether the selection can be deleted.
        /// </summary>
        public bool CanDelete { get; set; }
    }
}
