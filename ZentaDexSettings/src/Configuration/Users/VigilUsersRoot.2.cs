/*
 * Plain settings data for users: a list of users, group names, a map from user name to that user's
 * groups, a map from group name to permission numbers, and fail-safe administrator credentials.
 * Both members with logic read only UserGroups and match the group name Administrators exactly, so
 * Users and Groups do not affect them.
 */
using System;
using System.Collections.Generic;

namespace ZentaDex.Settings.Configuration.Users
{
    public class VigilUsersRoot : VigilSettingsBase<VigilUsersRoot>
    {
        public bool UsersManagedByVCM { get; set; }
        public List<VigilUser> Users { get; set; } = new List<VigilUser>();
        public List<string> Groups { get; set; } = new List<string>();
        public Dictionary<string, List<string>> UserGroups { get; set; } = new Dictionary<string, List<string>>();
        public Dictionary<string, List<int>> GroupPermissions { get; set; } = new Dictionary<string, List<int>>();
        public string FailSafeAdministratorUsername { get; set; } = "";
        public string FailSafeAdministratorPassword { get; set; } = "";

        /// <summary>
        /// Returns false when the name has no entry. With the default dictionary comparer and
        /// List.Contains, both the user name and the group name are matched case-sensitively.
        /// </summary>
        public bool IsAdministrator(string username)
        {
            return UserGroups.TryGetValue(username, out List<string>? value) && value.Contains("Administrators");
        }
        /// <summary>
        /// Recomputed on each read by counting the UserGroups entries whose list holds
        /// Administrators. For example, three users of whom one is an administrator give 1. A user
        /// with no UserGroups entry is not counted.
        /// </summary>
        public int AdministratorCount
        {
            get
            {
                int count = 0;
                foreach (string user in UserGroups.Keys)
                {
                    if (UserGroups[user].Contains("Administrators")) count++;
                }
                return count;
            }
        }
    }
}
