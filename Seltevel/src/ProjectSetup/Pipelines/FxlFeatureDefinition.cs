using System.Collections.Generic;

namespace Seltevel.ProjectSetup.Pipelines
{
    /// <summary>
    /// A feature code of the pipeline's FXL file, or an attribute with the codes that carry it.
    /// </summary>
    public class FxlFeatureDefinition
    {
        public string Code { get; set; }

        public string Name { get; set; }

        public List<string> AttributeNames { get; set; }

        /// <summary>
        /// e.g. Code "WLD" and Name "Weld" show as "WLD (Weld)"; with no name, only "WLD" is shown.
        /// </summary>
        public string DisplayName => string.IsNullOrEmpty(Name) ? Code : $"{Code} ({Name})";
    }
}
