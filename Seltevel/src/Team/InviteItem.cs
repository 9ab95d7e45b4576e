/*
 * Turns one split CSV row into an invite. Column 0 is the email, the optional column 1 is a group
 * name and the optional column 2 is a role. IsValid then checks the email and the role.
 */
using Seltevel.Common;
using System.Collections.Generic;
using System.Globalization;

namespace Seltevel.Team
{
    public class InviteItem
    {
        public InviteItem(IReadOnlyList<string> data)
        {
            // A null or empty row leaves Email, Group and Role all null.
            if (data == null || data.Count == 0)
            {
                return;
            }

            // The default role, kept when the row has fewer than three columns.
            this.Role = "USER";

            this.Email = data[0].Trim();
            if (data.Count >= 2)
            {
                this.Group = data[1].Trim();
            }

            if (data.Count >= 3)
            {
                // A blank third column falls back to "USER". Otherwise the untrimmed value goes to
                // GetRoleValue.
                string roleVal = string.IsNullOrEmpty(data[2].Trim()) ? "USER": data[2];
                this.Role = UserRoleItem.GetRoleValue(roleVal, false);
            }
        }

        public string Email { get; }
        public string Group { get; }
        public string Role { get; }

        public bool IsValid 
        {
            get
            {
                if(Validator.Emails(this.Email, CultureInfo.CurrentCulture) == false)
                {
                    return false;
                }

                if(UserRoleItem.ValidateRoleValue(this.Role) == false)
                {
                    return false;
                }

                return true;
            }
        }
    }
}
