/*
 * Pairs a comment model with whether it can be edited; comments are editable by default.
 */
using Brimeto.Connect.Data.Models;

namespace Seltevel.Jobs
{
    public class JobComment
    {
        public Comment Comment { get; set; }

        public bool IsEditable { get; set; } = true;
    }
}
