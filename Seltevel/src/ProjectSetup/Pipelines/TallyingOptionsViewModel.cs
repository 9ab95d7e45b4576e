/*
 * Binds the tallying options view to the TallyingOptionsX inside ViewParam, reading and writing
 * its fields directly rather than keeping copies. Getters allow a missing parameter or options
 * object, while setters expect both to be set. A column is held by a "|Hold" suffix on its
 * heading, which ToggleHold adds or removes.
 */
using System.Collections.Generic;
using System.Linq;
using Fusion;
using Fusion.Formatting;

namespace Seltevel.ProjectSetup.Pipelines
{
    /// <summary>
    /// The pipeline's tallying options: the joint ID and length columns, the shortest pup, the mill manifest check, and the
    /// columns held on merge (marked "|Hold" in the column headings).
    /// </summary>
    public class TallyingOptionsViewModel : ViewModel
    {
        private const string HoldMark = "|Hold";

        public TallyingOptionsViewParam ViewParam { get; set; }

        public string[] Columns => ViewParam?.Options?.ColumnHeadersWithoutHold ?? new string[0];

        public string UniqueIdColumn
        {
            get { return ViewParam?.Options?.UniqueIdColumn; }
            set { ViewParam.Options.UniqueIdColumn = value; }
        }

        public string LengthColumn
        {
            get { return ViewParam?.Options?.LengthColumn; }
            set { ViewParam.Options.LengthColumn = value; }
        }

        public Length MinimumPupLength
        {
            // A missing minimum pup length is shown as a NaN length, and a NaN entered is stored
            // back as null, so "none" survives the round trip.
            get { return ViewParam?.Options?.MinimumPupLengthMeters is double metres ? new Length(metres) : new Length(double.NaN); }
            set { ViewParam.Options.MinimumPupLengthMeters = Length.IsNaN(value) ? (double?)null : value.Metres; }
        }

        public IQuantityFormatter DistanceFormatter => ViewParam?.DistanceFormatter;

        public bool DoManifestCheck
        {
            get { return ViewParam?.Options?.DoManifestCheck == true; }
            set { ViewParam.Options.DoManifestCheck = value; }
        }

        public string MillManifestFileName => ViewParam?.Options?.MillManifestFileName;

        public IEnumerable<string> HoldColumns => ViewParam?.Options?.GetHoldColumns() ?? Enumerable.Empty<string>();

        /// <summary>
        /// Holds the column on merge, or stops holding it.
        /// </summary>
        [CommandHandler]
        public void ToggleHold(object parameter)
        {
            var column = parameter as string;
            var headers = ViewParam?.Options?.ColumnHeaders;
            if (headers == null || column == null)
            {
                return;
            }

            // Only headings whose part before the first '|' equals the column change:
            // "Weight|Hold" becomes "Weight", "Weight" becomes "Weight|Hold", and the whole array
            // is replaced.
            ViewParam.Options.ColumnHeaders = headers
                .Select(header => header.Split('|').First() != column ? header : header.EndsWith(HoldMark) ? column : column + HoldMark)
                .ToArray();
            RaisePropertyChanged(nameof(HoldColumns));
        }
    }
}
