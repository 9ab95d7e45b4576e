/*
 * Maps the role codes ADMIN and USER to display text found through application resource keys, and
 * maps text back to codes. Each instance wraps one code for a bound role list, and the static
 * helpers convert without an instance. Codes outside the map use the code itself as their key and
 * get no display text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Seltevel.Team
{
    public class UserRoleItem
    {
        /// <summary>
        /// Index 0 is ADMIN and index 1 is USER; the mapping and GetRoleValue rely on these
        /// positions.
        /// </summary>
        private static readonly string[] Roles = new[] { "ADMIN", "USER" };

        private static readonly Dictionary<string, string> UserRoleTextMapping = new Dictionary<string, string>()
        {
            { Roles[0], "TC.Team.Roles.Admin" },
            { Roles[1], "TC.Team.Roles.User" }
        };

        public UserRoleItem(string userRoleValue)
        {
            this.UserRoleValue = userRoleValue;
            // The lookup is case-sensitive, so 'admin' counts as unknown and leaves UserRoleText
            // null; FindResource throws if a mapped resource is missing.
            if (UserRoleTextMapping.ContainsKey(userRoleValue))
            {
                UserRoleTextKey = UserRoleTextMapping[userRoleValue];
                UserRoleText = Application.Current.FindResource(UserRoleTextKey).ToString();
            }
            else
            {
                UserRoleTextKey = UserRoleValue;
            }
        }

        public string UserRoleValue { get; private set; }

        public string UserRoleTextKey { get; private set; }

        public string UserRoleText { get; private set; }

        public static string GetRoleText(string userRoleValue)
        {
            // Null gives an empty string; an unmapped value is returned unchanged as its own text.
            if(userRoleValue == null)
            {
                return string.Empty;
            }

            if (UserRoleTextMapping.ContainsKey(userRoleValue))
            {
                return Application.Current.FindResource(UserRoleTextMapping[userRoleValue]).ToString();
            }

            return userRoleValue;
        }

        public static string GetRoleValue(string userRoleText, bool useLocalized)
        {
            if (userRoleText == null)
            {
                return string.Empty;
            }

            // With useLocalized the comparison uses the resource texts; otherwise it uses 'admin'
            // and 'user'. Matching ignores case and returns the code, or an empty string for no
            // match. Example: 'User' with useLocalized false returns USER.
            var localizedAdmin = useLocalized ? Application.Current.FindResource(UserRoleTextMapping[Roles[0]])?.ToString()?.ToLowerInvariant() : Roles[0].ToLower();
            var localizedUser = useLocalized ? Application.Current.FindResource(UserRoleTextMapping[Roles[1]])?.ToString()?.ToLowerInvariant() : Roles[1].ToLower();

            if(userRoleText.ToLowerInvariant() == localizedAdmin)
            {
                return Roles[0];
            }

            if (userRoleText.ToLowerInvariant() == localizedUser)
            {
                return Roles[1];
            }

            return string.Empty;
        }

        public static bool ValidateRoleValue(string userRoleValue)
        {
            // Case-sensitive: 'ADMIN' passes, 'admin' does not.
            return Roles.Contains(userRoleValue);
        }
    }
}
