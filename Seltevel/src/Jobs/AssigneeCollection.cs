/*
 * Holds an observable list of principals for job assignment, with editing switched on by default.
 */
using System.Collections.ObjectModel;
using Seltevel.Team;
using Brimeto.Connect.Data.Models;

namespace Seltevel.Jobs
{
    public class AssigneeCollection : IPrincipalCollection
    {
        public ObservableCollection<Principal> Principals { get; set; } = new ObservableCollection<Principal>();
        public bool IsEditing { get; set; } = true;
    }
}
