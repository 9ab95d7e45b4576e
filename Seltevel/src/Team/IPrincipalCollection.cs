using System.Collections.ObjectModel;
using Brimeto.Connect.Data.Models;

namespace Seltevel.Team
{
    /// <summary>
    /// The persons and groups chosen for something, e.g. the assignees of a job.
    /// </summary>
    public interface IPrincipalCollection
    {
        ObservableCollection<Principal> Principals { get; set; }

        /// <summary>
        /// When true, PrincipalViewModel marks items editable and shows the search box.
        /// </summary>
        bool IsEditing { get; set; }
    }
}
