using System.Xml.Linq;

namespace Seltevel.Jobs
{
    /// <summary>
    /// The job's JobXML Environment element that a job settings sub-view edits or shows read-only.
    /// </summary>
    public class JobEnvironmentData
    {
        public XElement EnvironmentElement { get; set; }

        /// <summary>
        /// When true, the sub-view shows the Environment element without allowing edits to it.
        /// </summary>
        public bool IsReadOnly { get; set; }
    }
}
