/*
 * Builds a logged-on user with a group and a permission set. Credentials are checked in a fixed
 * order: the failsafe administrator from the registry, then the directory service, then the
 * database logon procedure. GetUser picks one of three queries from that outcome, and each
 * returned row becomes an entry in the permission map; with no rows the result is null. The other
 * helpers check failsafe settings, user existence, administrator membership and group membership
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

using ZentaDex.Core.Utils;
using REGISTRY = ZentaDex.Core.Utils.RegistryUtil;

using Vigil.PInvoke;
using Serilog;

namespace ZentaDex.Core.Users
{
    internal class User
    {
        //
        // Properties
        //

        public string Username { get; private set; }
        public string Password { get; private set; }
        public string Group { get; private set; }
        public bool IsFailSafeAdmin { get; private set; }
        /// <summary>
        /// The group compares case-insensitively through ToUpper. Group must not be null here, and
        /// GetUser always sets at least an empty string.
        /// </summary>
        public bool IsAdministrator => IsFailSafeAdmin || Group.ToUpper() == "ADMINISTRATORS";

        //
        // Fields
        //

        private readonly Dictionary<int, int> permissions = new Dictionary<int, int>();

        //
        // Constructors
        //

        private User() { }

        //
        // Instance Methods
        //

        public bool HasPermission(int permID)
        {
            // Non-administrators pass only when the ID was the permission_id of a row loaded in
            // GetUser; the stored value is not consulted.
            return IsAdministrator || permissions.ContainsKey(permID); // Administrators have all rights
        }

        //
        // Static Methods
        //

        public static User GetUser(string username, string password, bool hashed = false, bool ignoreValidation = false)
        {
            // A failsafe match skips the directory check. A directory success replaces the
            // password with the one the service returns, and the database logon then checks that
            // one. With ignoreValidation, every credential check is skipped and the user's group
            // alone decides the result.
            bool isFailsafeAdmin = false;

            if (!ignoreValidation)
            {
                if (CheckFailsafeAdmin(username, password))
                {
                    isFailsafeAdmin = true;
                }
                else
                {
                    if (CheckActiveDirectory(username, password, out string vigilPassword))
                    {
                        // When the directory check fails or is disabled, the typed password is
                        // kept and checked against the database unchanged.
                        password = vigilPassword;
                    }
                }
            }

            //
            // Create SQL command based on validation status
            //

            string sql = "";
            string userGroup = "";

            if (ignoreValidation)
            {
                // For example, a user in 'Operators' gets the permission rows for filter type 2
                // with the value 'Operators'.
                userGroup = GetUserGroup(username);
                if (!string.IsNullOrEmpty(userGroup))
                {
                    // get permissions assigned to user group
                    sql = $"EXEC [Vigil-DVR].[dbo].[sp_acc_ctl_get_perms] 2, '{DatabaseUtil.PrepSQL(userGroup)}'";
                }
                // else -> userGroup EMPTY, username does not exist, return null
            }
            else if (isFailsafeAdmin)
            {
                userGroup = "Administrators";
                // Filter type 0 means no filter, so every permission row comes back.
                sql = "EXEC [Vigil-DVR].[dbo].[sp_acc_ctl_get_perms] 0, 'Administrators'"; // Admins get all permissions
            }
            else
            {
                // The rows are read below as permission_id, permission_desc_id and groupname, so
                // the logon procedure must return those columns. hashed appends a trailing
                // argument of 1.
                sql = "EXEC [Vigil-DVR].[dbo].[sp_validate_logon] N'" + DatabaseUtil.PrepSQL(username) + "', N'" + DatabaseUtil.PrepSQL(password) + "', N'',N'',N''";
                if (hashed)
                    sql += ", 1";
            }

            // sql is empty only when ignoreValidation found no group row for the username.
            if (string.IsNullOrEmpty(sql))
                return null;

            //
            // Get results from database and create user
            //

            User user = null;

            try
            {
                using (SqlConnection sqlConn = DatabaseUtil.GetVigilDvrDB())
                using (SqlCommand sqlCmd = new SqlCommand(sql, sqlConn))
                using (SqlDataReader sqlReader = sqlCmd.ExecuteReader())
                {
                    // With no rows, user stays null, the same result as a query that throws and is
                    // logged.
                    if (sqlReader.HasRows)
                    {
                        user = new User()
                        {
                            Username = username,
                            Password = password,
                            IsFailSafeAdmin = isFailsafeAdmin,
                            Group = (!string.IsNullOrEmpty(userGroup)) ? userGroup : ""
                        };

                        while (sqlReader.Read())
                        {
                            user.permissions.Add((int)sqlReader["permission_id"], (int)sqlReader["permission_desc_id"]);

                            // The group is taken from the first row only when none was known
                            // beforehand, which is the database logon path.
                            if (string.IsNullOrEmpty(user.Group))
                                user.Group = (string)sqlReader["groupname"];
                        }
                    }
                }
            }
            catch (Exception ex) { Log.Error(ex.ToString()); }

            return user;
        }

        public static bool FailsafeAdminEnabled()
        {
            // The last argument passes true as the default when the flag is read from the
            // registry.
            return REGISTRY.ReadBoolValue(RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR", "FailsafeAdminEnabled", true);
        }

        /// <summary>
        /// The failsafe feature must be on and both inputs non-empty. The username compares
        /// case-insensitively; the password must match exactly.
        /// </summary>
        public static bool CheckFailsafeAdmin(string username, string password)
        {
            if (FailsafeAdminEnabled() && !(string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password)))
            {
                string FS_USER = REGISTRY.ReadEncryptedStringValue(RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR", "FailsafeAdminUsername", "");
                string FS_PASS = REGISTRY.ReadEncryptedStringValue(RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR", "FailsafeAdminPassword", "");

                if (FS_USER.ToLower() == username.ToLower() && FS_PASS == password)
                    return true;
            }

            return false;
        }

        public static bool CheckActiveDirectory(string username, string password, out string vigilPassword)
        {
            vigilPassword = "";
            ActiveDirectory ad = new ActiveDirectory();
            // A new instance is built on each call, so the directory settings are reread from the
            // registry every time. Authenticate is skipped when the feature is disabled, and its
            // error text is discarded.
            return ad.Enabled && ad.Authenticate(username, password, out vigilPassword, out _);
        }

        public static bool UserExists(string username)
        {
            string sql = "SELECT * FROM users WHERE account_username = " + $"'{DatabaseUtil.PrepSQL(username)}'";
            using (SqlConnection sqlConn = DatabaseUtil.GetVigilDvrDB())
            using (SqlCommand sqlCmd = new SqlCommand(sql, sqlConn))
            using (SqlDataReader sqlReader = sqlCmd.ExecuteReader())
            {
                // HasRows answers existence without reading any row.
                return sqlReader.HasRows;
            }
        }

        public static bool IsAdministratorAccount(string username)
        {
            if (string.IsNullOrEmpty(username))
                return false;

            string FS_USER = REGISTRY.ReadEncryptedStringValue(RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR", "FailsafeAdminUsername", "");
            // The failsafe username counts as an administrator even without a usergroup row.
            if (username.ToLower() == FS_USER.ToLower())
                return true;
            
            string sql = "SELECT * FROM usergroup WHERE username = " + $"'{DatabaseUtil.PrepSQL(username)}' AND groupname = 'Administrators'";
            using (SqlConnection sqlConn = DatabaseUtil.GetVigilDvrDB())
            using (SqlCommand sqlCmd = new SqlCommand(sql, sqlConn))
            using (SqlDataReader sqlReader = sqlCmd.ExecuteReader())
            {
                return sqlReader.HasRows;
            }
        }

        /// <summary>
        /// When several groups are listed, only the first row's group is returned. With no row it
        /// returns an empty string, which GetUser treats as a missing user.
        /// </summary>
        private static string GetUserGroup(string username)
        {
            string sql = "SELECT groupname FROM usergroup WHERE username = " + $"'{DatabaseUtil.PrepSQL(username)}'";

            using (SqlConnection sqlConn = DatabaseUtil.GetVigilDvrDB())
            using (SqlCommand sqlCmd = new SqlCommand(sql, sqlConn))
            using (SqlDataReader sqlReader = sqlCmd.ExecuteReader())
                if (sqlReader.Read())
                    return (string)sqlReader["groupname"];
            
            return "";
        }
    }
}
