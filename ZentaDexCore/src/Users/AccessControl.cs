/*
 * Reads and changes the access-control tables through stored procedures: it lists users, groups,
 * permissions and the links between them, adds users or groups, purges them, assigns links and
 * removes records. Each method picks a procedure from its class string, builds the call, and runs
 * it on a connection from DatabaseUtil. The read method returns the result set as a DataTable.
 * Each write method reads the first result row and reports success only when its LastError column
 * is 0. No state is kept between calls, so the methods can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using ZentaDex.Core.Utils;

namespace ZentaDex.Core.Users
{
    internal class AccessControl
    {
        /// <summary>
        /// The procedure's last two arguments are a filter type and a filter value. sVal1 wins when
        /// it is set (type 1); otherwise sVal2 is used (type 2); otherwise type 0 is sent with an
        /// empty value. For example, AccessControlGet("Groups", "", "Admins") appends 2, N'Admins'
        /// to the groups procedure.
        /// </summary>
        public static DataTable AccessControlGet(string sClass, string sVal1 = "", string sVal2 = "")
        {
            string sql = "";
            switch (sClass)
            {
                case "Users":
                    sql = "Exec [Vigil-DVR].[dbo].[sp_acc_ctl_get_users] ";
                    break;
                case "Groups":
                    sql = "Exec [Vigil-DVR].[dbo].[sp_acc_ctl_get_groups] ";
                    break;
                case "Permissions":
                    sql = "Exec [Vigil-DVR].[dbo].[sp_acc_ctl_get_perms] ";
                    break;
                case "UserGroup":
                    sql = "Exec [Vigil-DVR].[dbo].[sp_acc_ctl_get_usergroup] ";
                    break;
                case "GroupPermission":
                    sql = "Exec [Vigil-DVR].[dbo].[sp_acc_ctl_get_grouppermission] ";
                    break;
                default:
                    break;
            }

            //
            // FilterType
            // 0 - None; 1 - UserName; 2 - GroupName
            //

            if (!string.IsNullOrEmpty(sVal1))
                sql += "1, N'" + DatabaseUtil.PrepSQL(sVal1) + "'"; // filtered by UserName or Group name
            else if (!string.IsNullOrEmpty(sVal2))
                sql += "2, N'" + DatabaseUtil.PrepSQL(sVal2) + "'"; // filtered by Group name
            else
                sql += "0, N''"; // no filter

            return DatabaseUtil.GetDataTable(Vigil.Dvr.Server.Database.DatabaseLocationType.VigilDVR, sql);
        }

        /// <summary>
        /// Adds a user (sVal1 is the name, sVal2 the password) or a group (sVal1 is the name)
        /// through parameterised calls. Returns true when the procedure reports LastError 0. For
        /// users sVal2 must not be null, because its Length is read.
        /// </summary>
        public static bool AccessControlAdd(string sClass, string sVal1, string sVal2, bool bIsPasswordHashed)
        {
            string sql = "";
            List<SqlParameter> parameters = new List<SqlParameter>();

            if (sClass == "User")
            {
                // Detects a hash the caller did not flag. The 32 characters are checked as four
                // 8-character chunks, and each chunk must parse as base 16. For example,
                // '0123abcd' parses, but a chunk holding 'g' throws and the password is sent as
                // text.
                if (!bIsPasswordHashed && sVal2.Length == 32) // 32 is the length of an MD5 Hash
                {
                    bIsPasswordHashed = true;
                    for (int i = 0; i < 32; i += 8)
                    {
                        bool bConverted = false;
                        try
                        {
                            // The parsed number is thrown away; only whether parsing throws
                            // matters. Any 8 hex digits fit, because base-16 conversion treats
                            // them as a 32-bit pattern.
                            Convert.ToInt32("0x" + sVal2.Substring(i, 8), 16);
                            bConverted = true;
                        }
                        catch { }

                        if (!bConverted)
                        {
                            bIsPasswordHashed = false;
                            break;
                        }
                    }
                }

                sql = "Exec [Vigil-DVR].[dbo].[sp_acc_ctl_add_user] @Username, @Password, @IsHashed";
                parameters.Add(new SqlParameter("@Username", SqlDbType.NVarChar) { Value = sVal1 ?? "" });
                // Hashed passwords are sent as raw bytes made from the hex text. A '0' is put in
                // front when the length is odd, so that FromHexString gets whole byte pairs.
                if (bIsPasswordHashed)
                    parameters.Add(new SqlParameter("@Password", SqlDbType.VarBinary) { Value = Convert.FromHexString(sVal2.Length % 2 == 0 ? sVal2 : "0" + sVal2) });
                else
                    parameters.Add(new SqlParameter("@Password", SqlDbType.NVarChar) { Value = sVal2 });
                // @IsHashed tells the procedure which form @Password holds: 1 for the byte array,
                // 0 for plain text.
                parameters.Add(new SqlParameter("@IsHashed", SqlDbType.Int) { Value = bIsPasswordHashed ? 1 : 0 });
            }
            else if (sClass == "Group")
            {
                sql = "Exec [Vigil-DVR].[dbo].[sp_acc_ctl_add_group] @GroupName";
                parameters.Add(new SqlParameter("@GroupName", SqlDbType.NVarChar) { Value = sVal1 ?? "" });
            }

            // The using blocks dispose the reader, command and connection on every exit, including
            // the return from inside the reader block.
            using (SqlConnection sqlConn = DatabaseUtil.GetVigilDvrDB())
            using (SqlCommand sqlCmd = new SqlCommand(sql,sqlConn))
            {
                sqlCmd.Parameters.AddRange(parameters.ToArray());

                using (SqlDataReader sqlReader = sqlCmd.ExecuteReader())
                {
                    // The return value of Read is not checked. If the procedure returns no row,
                    // reading LastError throws, and nothing here catches it.
                    sqlReader.Read();

                    int i = (int)sqlReader["LastError"];
                    return (i == 0);
                }
            }
        }

        /// <summary>
        /// Empties the user or group table through its purge procedure, chosen by sClass 'User' or
        /// 'Group'. Returns true when LastError is 0.
        /// </summary>
        public static bool AccessControlPurgeTable(string sClass)
        {
            string sql = "";
            if (sClass == "User")
                sql = "Exec [Vigil-DVR].[dbo].[sp_acc_ctl_purge_users]";
            else if (sClass == "Group")
                sql = "Exec [Vigil-DVR].[dbo].[sp_acc_ctl_purge_groups]";

            using (SqlConnection sqlConn = DatabaseUtil.GetVigilDvrDB())
            using (SqlCommand sqlCmd = new SqlCommand(sql, sqlConn))
            using (SqlDataReader sqlReader = sqlCmd.ExecuteReader())
            {
                sqlReader.Read();

                int i = (int)sqlReader["LastError"];
                return (i == 0);
            }
        }

        /// <summary>
        /// Links two named records. For 'User', sVal1 names the user and sVal2 the group; for
        /// 'Group', sVal1 names the group and sVal2 the permission ID. Both values go through
        /// DatabaseUtil.PrepSQL and are placed inside N'...' Unicode literals.
        /// </summary>
        public static bool AccessControlAssign(string sClass, string sVal1, string sVal2)
        {
            string sql = "";
            if (sClass == "User")
            {
                sql = "Exec [Vigil-DVR].[dbo].[sp_acc_ctl_assign_user_group] " +
                        "N'" + DatabaseUtil.PrepSQL(sVal1) + "', " + 
                        "N'" + DatabaseUtil.PrepSQL(sVal2) + "'"; // user, group
            }
            else if (sClass == "Group")
            {
                sql = "Exec [Vigil-DVR].[dbo].[sp_acc_ctl_assign_group_permission] " +
                        "N'" + DatabaseUtil.PrepSQL(sVal1) + "', " + 
                        "N'" + DatabaseUtil.PrepSQL(sVal2) + "'"; // group, permission ID
            }

            using (SqlConnection sqlConn = DatabaseUtil.GetVigilDvrDB())
            using (SqlCommand sqlCmd = new SqlCommand(sql, sqlConn))
            using (SqlDataReader sqlReader = sqlCmd.ExecuteReader())
            {
                sqlReader.Read();

                int i = (int)sqlReader["LastError"];
                return (i == 0);
            }
        }

        /// <summary>
        /// 'User' and 'Group' delete the record named by sVal1 and ignore sVal2. 'Permission'
        /// detaches permission sVal2 from group sVal1.
        /// </summary>
        public static bool AccessControlRemove(string sClass, string sVal1, string sVal2)
        {
            string sql = "";

            switch (sClass)
            {
                case "User":
                    sql = "Exec [Vigil-DVR].[dbo].[sp_acc_ctl_del_user] N'" + DatabaseUtil.PrepSQL(sVal1) + "'";
                    break;
                case "Group":
                    sql = "Exec [Vigil-DVR].[dbo].[sp_acc_ctl_del_group] N'" + DatabaseUtil.PrepSQL(sVal1) + "'";
                    break;
                case "Permission":
                    sql = "Exec [Vigil-DVR].[dbo].[sp_acc_ctl_del_group_perm] " +
                        "N'" + DatabaseUtil.PrepSQL(sVal1) + "', " + 
                        "N'" + DatabaseUtil.PrepSQL(sVal2) + "'"; // group, permission ID
                    break;
                default:
                    break;
            }

            using (SqlConnection sqlConn = DatabaseUtil.GetVigilDvrDB())
            using (SqlCommand sqlCmd = new SqlCommand(sql, sqlConn))
            using (SqlDataReader sqlReader = sqlCmd.ExecuteReader())
            {
                sqlReader.Read();

                int i = (int)sqlReader["LastError"];
                return (i == 0);
            }
        }
    }
}
