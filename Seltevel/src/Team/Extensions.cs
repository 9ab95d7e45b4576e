/*
 * Extension helpers for directory principals and people: they build a display name and a tooltip,
 * judge whether a principal is still usable, and decide whether a person is assigned to something.
 * Assignment is checked against an entity's assignees, either directly by email or through
 * membership in an assigned group, or against a plain list of job service people by email.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brimeto.Connect.Data;
using Brimeto.Connect.Data.Models;

namespace Seltevel.Team
{
    public static class Extensions
    {
        public static string GetFullName(this Person person)
        {
            // Joins first and last name with one space, for example "Ann" and "Lee" give "Ann
            // Lee". A null part becomes empty in string concatenation, so a missing last name
            // leaves a trailing space.
            return person.FirstName + " " + person.LastName;
        }

        public static string GetName(this Principal principal)
        {
            if (principal is Person person)
            {
                return GetFullName(person);
            }

            if (principal is Group group)
            {
                return group.Name;
            }

            // A null principal, or one that is neither Person nor Group, gets an empty string.
            return string.Empty;
        }

        public static string GetTooltip(this Principal principal)
        {
            if (principal is Person person)
            {
                return person.Email;
            }

            if (principal is Group group)
            {
                return group.Name;
            }

            return string.Empty;
        }

        public static bool IsValid(this Principal principal)
        {
            if (principal is Person person)
            {
                // Only these two exact, case-sensitive statuses count as valid.
                return person.Status == "ACTIVE" ||
                       person.Status == "PENDING";
            }

            if (principal is Group group)
            {
                // A group stays valid until its Deleted timestamp is set.
                return !group.Deleted.HasValue;
            }

            return false;
        }

        public static bool IsAssignee(this Person person, IAssigneable entity, IStorage storage)
        {
            // A null argument yields false instead of throwing.
            if (person == null || entity == null || storage == null)
            {
                return false;
            }

            var assignedUsers = entity.AssignedTo.OfType<Person>()
                .ToList();
            if (assignedUsers.Exists(assignee => assignee.Email.Equals(person.Email, StringComparison.InvariantCultureIgnoreCase)))
            {
                return true;
            }

            var assignedUserGroups = entity.AssignedTo.OfType<Group>().ToList();
            var userMemberGroupIds = storage.Groups.WithMember(person.Id).ToList();
            // True when any assigned group's Id is among the groups storage reports for this
            // person's Id.
            var result = assignedUserGroups.Any(assignedUserGoup => userMemberGroupIds.Contains(assignedUserGoup.Id));
            return result;
        }

        public static bool IsAssignee(this Person person, List<Seltevel.Common.JobService.Response.JobAPIPersonResponse> jobAPIPerson)
        {
            if (person == null)
            {
                return false;
            }

            // Only person is guarded against null. The email match is case-insensitive, as in the
            // other overload.
            if (jobAPIPerson.Exists(assignee => assignee.Email.Equals(person.Email, StringComparison.InvariantCultureIgnoreCase)))
            {
                return true;
            }
            else
                return false;
        }
    }
}
