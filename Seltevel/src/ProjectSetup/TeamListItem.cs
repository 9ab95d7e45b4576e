/*
 * Wraps a Person as one row of the project team list. Name, email, status and role are read from
 * the wrapped person on each access, so they reflect its current values. Setting Role writes back
 * into that person. Status codes are turned into display text through application resources.
 */
using Seltevel.Team;
using Brimeto.Connect.Data.Models;
using System.Linq;

namespace Seltevel.ProjectSetup
{
	/// <summary>
	/// an object to represent an item in the list of team members in the project setup window
	/// </summary>
	public class TeamListItem
	{
		private Person person;
		/// <summary>
		/// The role choices belong to each item. Role returns null when the person's role matches
		/// neither value.
		/// </summary>
		private UserRoleItem[] roles = new UserRoleItem[]
		{
			new UserRoleItem("ADMIN"),
			new UserRoleItem("USER"),
		};

		public TeamListItem(bool currentUserIsAdmin, Person person, Thumbnail thumbnail, string phone)
		{
			CurrentUserIsAdmin = currentUserIsAdmin;
			this.person = person;
			Phone = phone;
			// A null thumbnail leaves UserImage null.
			if (thumbnail != null)
				UserImage = thumbnail.Data;
		}

		public long Id => this.person.Id;
		public Person Person => person;
		public byte[] UserImage { get; set; }
		/// <summary>
		/// Gets the members name
		/// </summary>
		public string Name { get => person.GetFullName(); }
		public string Email { get => person.Email; }
		public bool CurrentUserIsAdmin { get; private set; }

		public string Status
		{
			get
			{
				string statusString = null;
				// A status other than the three handled codes returns null. A handled code whose
				// resource key is absent makes FindResource throw.
				switch (person.Status)
				{
					case "ACTIVE":
						{
							var resource = System.Windows.Application.Current.FindResource("TC.Team.Status.Active");
							statusString = resource?.ToString();
						}
						break;
					case "PENDING":
						{
							var resource = System.Windows.Application.Current.FindResource("TC.Team.Status.Pending");
							statusString = resource?.ToString();
						}
						break;
					case "REMOVED":
						{
							var resource = System.Windows.Application.Current.FindResource("TC.Team.Status.Removed");
							statusString = resource?.ToString();
						}
						break;
				}

				return statusString;
			}
		}

		public UserRoleItem Role
		{
			get { return roles.FirstOrDefault(x => x.UserRoleValue == person.Role); }
			// Assigning null sets the person's role to null.
			set { person.Role = value?.UserRoleValue; }
		}
		public UserRoleItem[] Roles { get => roles; }
		public string Phone { get; set; }
		/// <summary>
		/// The comparison is exact and case-sensitive, the same as in Status and CanRemove.
		/// </summary>
		public bool IsStatusPending { get => person.Status == "PENDING"; }
		public string Tooltip { get => person.GetFullName() + ", " + Email; }
		/// <summary>
		/// Only active members can be removed; pending and removed members cannot.
		/// </summary>
		public bool CanRemove
		{
			get => person.Status == "ACTIVE";
		}
	}
}
