/*
 * Bundles a label, a read-only flag, and the reductions and display-settings XML elements for a
 * job points view.
 */
using System.Xml.Linq;

namespace Seltevel.Jobs
{
    public class JobPointsViewParameter
    {
        public string Label { get; set; }

        public bool IsReadOnly { get; set; }

        public XElement ReductionsElement { get; set; }

        public XElement DisplaySettingsElement { get; set; }
    }
}
