/*
 * Carries one report's identity, output path and option values as a plain settable data holder,
 * with two flags computed live from the other properties.
 */
using System;
using System.Collections.Generic;

namespace Seltevel.Pipelines
{
    public class Report
    {
        public string DisplayName { get; set; }

        public string Name { get; set; }

        public long Id { get; set; }

        public long XsltFileId { get; set; }

        public string ReportPath { get; set; }

        public string GeneratedOn { get; set; }

        public bool GenerateReport { get; set; }

        public bool IsReportAvailable => !string.IsNullOrEmpty(ReportPath);

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public IList<XslUserField> OptionsFields { get; set; }

        /// <summary>
        /// A null OptionsFields counts as having no fields, because the null-conditional Count
        /// yields null and null &gt; 0 is false.
        /// </summary>
        public bool HasOptions => StartDate != null || EndDate != null || OptionsFields?.Count > 0;
    }
}
