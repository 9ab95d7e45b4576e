/*
 * One merge entry with its status and attached files. Each tally file is picked from Files by
 * extension, ignoring case: .csv, .map, .idx or .dfn. Each lookup gives null when no file has that
 * extension and throws when more than one does.
 */
using Fusion;
using System.IO;
using System.Linq;
using Brimeto.Connect.Data.Models;

namespace Seltevel.Pipelines
{
    public class MergeItem : BindingSource
    {
        public string Title { get; set; }

        public string LastModified { get; set; }

        public string Status { get; set; }

        public LocalFile[] Files { get; set; }

        public LocalFile JointTallyFile
        {
            get
            {
                return Files.SingleOrDefault(ff => ".csv".Equals(Path.GetExtension(ff.Name), System.StringComparison.InvariantCultureIgnoreCase));
            }
        }

        public LocalFile JointMappingTallyFile
        {
            get
            {
                return Files.SingleOrDefault(ff => ".map".Equals(Path.GetExtension(ff.Name), System.StringComparison.InvariantCultureIgnoreCase));
            }
        }

        public LocalFile SystemTallyFile
        {
            get
            {
                return Files.SingleOrDefault(ff => ".idx".Equals(Path.GetExtension(ff.Name), System.StringComparison.InvariantCultureIgnoreCase));
            }
        }

        public LocalFile DefnTallyFile { get { return Files.SingleOrDefault(ff => ".dfn".Equals(Path.GetExtension(ff.Name), System.StringComparison.InvariantCultureIgnoreCase)); } }

        private bool canMerge;
        /// <summary>
        /// Raises change notification so the UI can enable or disable merging.
        /// </summary>
        public bool CanMerge { get { return canMerge; } set { SetValue(ref canMerge, value, nameof(CanMerge)); } }

        /// <summary>
        /// True only when Status is "Merged", ignoring case.
        /// </summary>
        public bool IsProcessed
        {
            get { return "Merged".Equals(Status, System.StringComparison.InvariantCultureIgnoreCase); }
        }
    }
}
