// Replacement of the Brimeto Connect data SDK: each project's entities are kept in its folder (.storage) and synchronised with the service folder.
using System.Collections.Generic;
using System.Linq;
using Brimeto.Connect.Data.Models;

namespace Brimeto.Connect.Data
{
    public class GroupStore : EntityStore<Group>
    {
        internal GroupStore(Storage storage)
            : base(storage, d => d.Groups)
        {
        }

        /// <summary>
        /// Gets the ids of the groups the person belongs to.
        /// </summary>
        public IEnumerable<long> WithMember(long personId)
        {
            var person = Storage.Persons.Get(personId);
            return person == null ? Enumerable.Empty<long>() : this.Where(g => g.MemberIdentifiers.Contains(person.Identifier)).Select(g => g.Id).ToList();
        }
    }
}
