/*
 * Tallying settings whose column headers may carry a "|Hold" suffix, which the two helpers either
 * select or strip.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FenraLor.Pipelines.API
{
    public class TallyingOptions
    {
        public string InitialTallyFileName { get; set; }

        public string[] ColumnHeaders { get; set; }

        public string UniqueIdColumn { get; set; }

        public string LengthColumn { get; set; }

        public double? MinimumPupLengthMeters { get; set; }

        public string MillManifestFileName { get; set; }

        public bool? DoManifestCheck { get; set; }

        /// <summary>
        /// Returns null, not an empty list, when ColumnHeaders is null or empty; e.g. "Heat |Hold"
        /// ends with the case-sensitive suffix and yields the trimmed "Heat".
        /// </summary>
        public IEnumerable<string> GetHoldColumns()
		{
			string[] holds = null;
			if (ColumnHeaders?.Length > 0)
			{
				holds = ColumnHeaders.Where(cc => cc.EndsWith("|Hold")).Select(cc => cc.Split('|').First().Trim()).ToArray();
			}
			return holds;
		}

        public string[] ColumnHeadersWithoutHold
		{
			get
			{
				var colHeaders = ColumnHeaders;
				if (colHeaders == null) return null;
				// Keeps the text before the first '|' without trimming, so "Heat |Hold" becomes
				// "Heat " here; an empty array stays empty.
				return colHeaders.Select(hh => hh.Split('|').First()).ToArray();
			}
		}
    }
}
