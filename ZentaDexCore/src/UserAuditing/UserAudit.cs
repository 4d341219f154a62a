/*
 * Static gateway to the user-audit database and its registry settings. Events are recorded through
 * one shared ATLUSERAUDITLib.UserAudit instance, and logins and logoffs are also copied to
 * AuditLog. Report methods build EXEC strings for the vigil_audit_reports procedures, escaping
 * text with DatabaseUtil.PrepSQL and formatting dates as yyyy-MM-dd HH:mm:ss, and return
 * DataTables. Saving settings writes criteria rows, then registry thresholds, then empties the
 * daily performance cache. Review stations skip server-side event and user-sync writes.
 */
using ATLAUDITLib;
using ATLUSERAUDITLib;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using ZentaDex.Core.Logging;
using ZentaDex.Core.Utils;

namespace ZentaDex.Core.UserAuditing
{
    internal static class UserAudit
    {
        /// <summary>
        /// One instance is shared by every call. Each event is a header record plus detail records,
        /// all carrying the same record ID.
        /// </summary>
        private readonly static ATLUSERAUDITLib.UserAudit userAudit = new ATLUSERAUDITLib.UserAudit();

        /// <summary>
        /// Value names under Software\ZENLELIX Tech\Vigil DVR in HKLM, read and written by the
        /// threshold getters and by SaveUserAuditSettings.
        /// </summary>
        public const string REG_KEY_USER_PERF_IDLE_DWELL = "UsagePerformanceIdleDwell";
        public const string REG_KEY_USER_PERF_YELLOW_THRESHOLD = "UsagePerformanceYellowThreshold";
        public const string REG_KEY_USER_PERF_GREEN_THRESHOLD = "UsagePerformanceGreenThreshold";
        public const string REG_KEY_USER_PERF_RED_GREEN_ONLY = "UsagePerformanceRedGreenOnly";
        public const string REG_KEY_USER_PERF_SHOW_MONTHLY_PERF = "ShowMonthlyPerformance";
        public const int USER_PERF_IDLE_DWELL_DEFAULT = 60 * 1000; // in milliseconds
        public const int USER_PERF_YELLOW_THRESHOLD_DEFAULT = 80; // as a percentage
        public const int USER_PERF_GREEN_THRESHOLD_DEFAULT = 100; // as a percentage
        public const bool USER_PERF_RED_GREEN_ONLY_DEFAULT = false;

        public const string UA_LOGIN = "login";
        public const string UA_LOGOFF = "logoff";
        public const string UA_LOGIN_FAILED = "login_failed";

        /// <summary>
        /// Same numbering that GetUniqueUserAuditTimeSpanFromIndex maps to the Daily, Weekly and
        /// Monthly criteria strings.
        /// </summary>
        public const int UA_REPORT_TYPE_DAILY = 0;
        public const int UA_REPORT_TYPE_WEEKLY = 1;
        public const int UA_REPORT_TYPE_MONTHLY = 2;

        public const string UA_CRITERIA_TYPE_DAILY = "Daily";
        public const string UA_CRITERIA_TYPE_WEEKLY = "Weekly";
        public const string UA_CRITERIA_TYPE_MONTHLY = "Monthly";

        /// <summary>
        /// These four keywords route GetReportDataEx to vigil_audit_reports_ext instead of
        /// vigil_audit_reports.
        /// </summary>
        public const string UA_REPORT_KEYWORD_IDLE_TIME_SUMMARY = "IDLE_TIME_SUM";
        public const string UA_REPORT_KEYWORD_TOTAL_TIME_LOGGED_IN_SUMMARY = "TIME_LOGGED_IN_SUM";
        public const string UA_REPORT_KEYWORD_ACTIVE_TIME_SUMMARY = "ACTIVE_TIME_SUM";
        public const string UA_REPORT_KEYWORD_POS_QUERY_SUMMARY = "POS_QUERY_SUM";

        public static int GetUserAuditGreenThresholdPercent()
        {
            string hiveKey = "Software\\ZENLELIX Tech\\Vigil DVR";
            // Passes 100 as the default for when the value is not set.
            return RegistryUtil.ReadIntValue(Vigil.PInvoke.RegistryHive.LocalMachine, hiveKey, REG_KEY_USER_PERF_GREEN_THRESHOLD, USER_PERF_GREEN_THRESHOLD_DEFAULT);
        }

        public static int GetUserAuditYellowThresholdPercent()
        {
            string hiveKey = "Software\\ZENLELIX Tech\\Vigil DVR";
            // Passes 80 as the default for when the value is not set.
            return RegistryUtil.ReadIntValue(Vigil.PInvoke.RegistryHive.LocalMachine, hiveKey, REG_KEY_USER_PERF_YELLOW_THRESHOLD, USER_PERF_YELLOW_THRESHOLD_DEFAULT);
        }

        public static bool DoesUserOrGroupHaveUsageCriteria(string username)
        {
            string strSQL = "EXEC vigil_audit_reports @report='DOES_USER_OR_GROUP_HAVE_CRITERIA', @user='" + DatabaseUtil.PrepSQL(username) + "'";
            using (SqlConnection cnAudit = DatabaseUtil.GetVigilAuditDB())
            using (SqlCommand command = new SqlCommand(strSQL, cnAudit))
            using (SqlDataReader dataReader = command.ExecuteReader())
            {
                if (dataReader.Read())
                {
                    // Uses only the first row. No row at all falls through to false.
                    return (int)dataReader["user_criteria_count"] > 0;
                }
            }
            return false;
        }

        public static void AddUserAuditEvent(ZentaDexContext serverContext, string user, string eventType, string details = "", string detailTypes = "", string remoteIP = "", bool fromRelayServer = false)
        {
            // Review Station have their own User Audit database recored. We have skip the record keeping for server if running on Review mode
            if (serverContext.IsReviewStation || !serverContext.Initialized)
                return;

            // A fresh GUID links the header event with each of its detail records.
            string recordID = Guid.NewGuid().ToString();
            // details and detailTypes are parallel comma lists, such as "PC1,abc" with
            // "Device,LoginSession". With the default empty strings, each splits to one empty
            // element, so one blank detail record is written.
            string[] detailList = details.Split(',');
            string[] detailTypeList = detailTypes.Split(',');
            // The header, with user and event type, is written before any details, using blank
            // detail fields.
            userAudit.UserEvent(recordID, user, eventType, "", "");
            if (detailList.Length != detailTypeList.Length)
            {
                // When the counts differ, only the header is kept, and no login or logoff entry
                // reaches AuditLog.
                return;
            }
            for (int i = 0; i < detailList.Length; i++)
            {
                // Detail records leave user and event type blank and rely on the shared record ID.
                userAudit.UserEvent(recordID, "", "", detailList[i], detailTypeList[i]);
                if (detailTypeList[i] == "VPOSAlarmDate")
                {
                    // Alarm dates that do not parse are ignored without invalidating anything.
                    if (DateTime.TryParse(detailList[i], out DateTime alarmDate))
                    {
                        // invalidate the cache for anything past the next day
                        InvalidateDailyPerformance(user, alarmDate.AddDays(1));
                    }
                }
            }

            // After the details are stored, logins and logoffs are also copied into the general
            // audit log.
            if (eventType == UA_LOGIN || eventType == UA_LOGOFF)
            {
                string strDeviceName = "";
                string strSessionID = "";
                // If a type appears more than once, the last value wins.
                for (int i = 0; i < detailList.Length; i++)
                {
                    if (detailTypeList[i] == "Device")
                    {
                        strDeviceName = detailList[i];
                    }
                    else if (detailTypeList[i] == "LoginSession")
                    {
                        strSessionID = detailList[i];
                    }
                }
                if (eventType == UA_LOGIN)
                {
                    // With the relay flag, device PC1 and session abc, this gives the relay prefix
                    // followed by "Device: PC1, Session ID: abc".
                    string detailsString = (fromRelayServer ? "VIGIL Connect, " : "") + "Device: " + strDeviceName + ", Session ID: " + strSessionID;
                    AuditLog.AddEntry("User login: " + user, eErrorLevel.elInformation, "Login", detailsString, 0, "", remoteIP, false);
                }
                else
                {
                    // Logoff entries carry the session only, not the device.
                    string detailsString = (fromRelayServer ? "VIGIL Connect, " : "") + "Session ID: " + strSessionID;
                    AuditLog.AddEntry("User logoff: " + user, eErrorLevel.elInformation, "Logoff", detailsString, 0, "", remoteIP, false);
                }
            }
        }


        public static DataTable GetUserPerformance(string user, string endDate)
        {
            string sql = "EXEC vigil_audit_reports @report='GET_USER_PERFORMANCE', @user='" + DatabaseUtil.PrepSQL(user) + "'";
            // A null or empty endDate leaves out the @end_date argument entirely.
            if (!string.IsNullOrEmpty(endDate))
                sql += ", @end_date='" + DatabaseUtil.PrepSQL(endDate) + "'";
            return DatabaseUtil.GetDataTable(Vigil.Dvr.Server.Database.DatabaseLocationType.AuditDb, sql);
        }

        public static DataTable GetDailyUserPerformance(string sUser, DateTime dtStart, DateTime dtEnd)
        {
            // User text is escaped; the dates are sent as fixed-format strings.
            string sql = "EXEC vigil_audit_reports @report='GET_DAILY_USER_PERFORMANCE'" +
                ", @user='" + DatabaseUtil.PrepSQL(sUser) + "'" +
                ", @start_date = '" + dtStart.ToString("yyyy-MM-dd HH:mm:ss") + "'" +
                ", @end_date = '" + dtEnd.ToString("yyyy-MM-dd HH:mm:ss") + "'";
            return DatabaseUtil.GetDataTable(Vigil.Dvr.Server.Database.DatabaseLocationType.AuditDb, sql);
        }

        public static string GetReportTypeKeyword(int lngReportType)
        {
            // Passes the report name by position rather than as @report.
            string strSQL = "EXEC vigil_audit_reports 'GET_REPORTS_LIST'";

            using (SqlConnection cnAudit = DatabaseUtil.GetVigilAuditDB())
            using (SqlCommand command = new SqlCommand(strSQL, cnAudit))
            using (SqlDataReader dataReader = command.ExecuteReader())
            {
                while (dataReader.Read())
                {
                    // Returns the keyword of the first non-summary row whose ids_report matches,
                    // or "" when none does.
                    if ((int)dataReader["ids_report"] == lngReportType && !(bool)dataReader["summary"])
                    {
                        return (string)dataReader["keyword"];
                    }
                }
            }

            return "";
        }

        public static DataTable GetReportDataEx(string sUser, DateTime dtStartDate, DateTime dtEndDate, string sReportType, bool bGroupReport = false)
        {
            // Picks the extended procedure only for the four summary keywords.
            bool bUseNewSP = sReportType == UA_REPORT_KEYWORD_IDLE_TIME_SUMMARY || sReportType == UA_REPORT_KEYWORD_TOTAL_TIME_LOGGED_IN_SUMMARY || sReportType == UA_REPORT_KEYWORD_ACTIVE_TIME_SUMMARY || sReportType == UA_REPORT_KEYWORD_POS_QUERY_SUMMARY;
            // Arguments go by position: report, start, end, user. For example, IDLE_TIME_SUM with
            // bGroupReport becomes EXEC vigil_audit_reports_ext 'IDLE_TIME_SUM_BY_GROUP', start,
            // end, user.
            string strSQL = "EXEC " + (bUseNewSP ? "vigil_audit_reports_ext" : "vigil_audit_reports") + " '" + DatabaseUtil.PrepSQL(sReportType) + (bGroupReport ? "_BY_GROUP" : "") + "'" +
                ", '" + dtStartDate.ToString("yyyy-MM-dd HH:mm:ss") + "'" +
                ", '" + dtEndDate.ToString("yyyy-MM-dd HH:mm:ss") + "'" +
                ", '" + DatabaseUtil.PrepSQL(sUser) + "'";
            return DatabaseUtil.GetDataTable(Vigil.Dvr.Server.Database.DatabaseLocationType.AuditDb, strSQL);
        }

        public static DataTable GetSummaryAll(string sUser, DateTime dtFrom, DateTime dtTo, bool bGroup = false)
        {
            // The group flag appends _BY_GROUP to the report name.
            string sql = "EXEC vigil_audit_reports @report='GET_SUMMARY_ALL" + (bGroup ? "_BY_GROUP" : "") + "'" +
                ", @start_date='" + dtFrom.ToString("yyyy-MM-dd HH:mm:ss") + "'" +
                ", @end_date='" + dtTo.ToString("yyyy-MM-dd HH:mm:ss") + "'" +
                ", @user='" + DatabaseUtil.PrepSQL(sUser) + "'";
            return DatabaseUtil.GetDataTable(Vigil.Dvr.Server.Database.DatabaseLocationType.AuditDb, sql);
        }

        public static DataTable GetSummaryPerformance(string sUser, string sDate = "")
        {
            string sql = "EXEC vigil_audit_reports @report='GET_SUM_PERFORMANCE', @user='" + DatabaseUtil.PrepSQL(sUser) + "'";

            // An empty or unparseable sDate leaves out @start_date. A parsed date is reformatted
            // before it is sent.
            if (DateTime.TryParse(sDate, out DateTime dt))
            {
                sql += ", @start_date='" + dt.ToString("yyyy-MM-dd HH:mm:ss") + "'";
            }
            return DatabaseUtil.GetDataTable(Vigil.Dvr.Server.Database.DatabaseLocationType.AuditDb, sql);
        }

        public static DataTable GetComboList()
        {
            string sql = "EXEC vigil_audit_reports @report='GET_REPORTS_COMBOLIST'";
            return DatabaseUtil.GetDataTable(Vigil.Dvr.Server.Database.DatabaseLocationType.AuditDb, sql);
        }

        public static DataTable GetUsageCriteriaAll()
        {
            string strSQL = "EXEC vigil_audit_reports @report = 'GET_REPORT_CRITERIAS_ALL'";
            return DatabaseUtil.GetDataTable(Vigil.Dvr.Server.Database.DatabaseLocationType.AuditDb, strSQL);
        }

        public static void GetUserAuditDataDateRange(out string sOldest, out string sNewest)
        {
            // Both outputs stay "" when audit_details is empty, because MIN and MAX then return
            // NULL.
            sOldest = "";
            sNewest = "";
            string strSQL = "select min(event_time) as oldest, max(event_time) as newest from audit_details";

            using (SqlConnection cnAudit = DatabaseUtil.GetVigilAuditDB())
            using (SqlCommand command = new SqlCommand(strSQL, cnAudit))
            using (SqlDataReader dataReader = command.ExecuteReader())
            {
                if (dataReader.Read() && !(dataReader["Oldest"] is DBNull) && !(dataReader["newest"] is DBNull))
                {
                    sOldest = ((DateTime)dataReader["Oldest"]).ToString("yyyy-MM-dd HH:mm:ss");
                    sNewest = ((DateTime)dataReader["newest"]).ToString("yyyy-MM-dd HH:mm:ss");
                }
            }
        }

        public static void SyncAuditUsers(ZentaDexContext serverContext)
        {
            // Review Station have their own User Audit database recored. We have skip the record keeping for server if running on Review mode
            if (!serverContext.IsReviewStation)
            {
                // Runs only on a full server, for the same reason given for AddUserAuditEvent.
                string strSQL = "EXEC sp_sync_audit_users";
                using (SqlConnection cnAudit = DatabaseUtil.GetVigilAuditDB())
                using (SqlCommand command = new SqlCommand(strSQL, cnAudit))
                {
                    command.ExecuteNonQuery();
                }
            }
        }

        public static DataTable GetExclusionDates(string sUsername, string sGroupName)
        {
            string sql;
            // With both names empty, returns global dates stored with blank user and group. A
            // group alone selects that group's rows. Any username selects that user's rows and
            // ignores the group. Style 120 cut to 10 characters yields yyyy-mm-dd, so DISTINCT
            // merges times on the same day.
            if (string.IsNullOrEmpty(sUsername) && string.IsNullOrEmpty(sGroupName))
            {
                sql = "SELECT DISTINCT SUBSTRING(CONVERT(varchar, [date], 120), 1, 10) AS [date] FROM audit_exclusion_dates WHERE username = '' AND groupname = '' ORDER BY [date]";
            }
            else if (string.IsNullOrEmpty(sUsername))
            {
                sql = "SELECT DISTINCT SUBSTRING(CONVERT(varchar, [date], 120), 1, 10) AS [date] FROM audit_exclusion_dates WHERE groupname = '" + DatabaseUtil.PrepSQL(sGroupName) + "' ORDER BY [date]";
            }
            else
            {
                sql = "SELECT DISTINCT SUBSTRING(CONVERT(varchar, [date], 120), 1, 10) AS [date] FROM audit_exclusion_dates WHERE username = '" + DatabaseUtil.PrepSQL(sUsername) + "' ORDER BY [date]";
            }
            return DatabaseUtil.GetDataTable(Vigil.Dvr.Server.Database.DatabaseLocationType.AuditDb, sql);
        }

        public static void SaveExclusionDates(List<string> dates, string sUsername, string sGroupName)
        {
            // [D] is a placeholder replaced with each date string in the loop below.
            string sql = "INSERT INTO audit_exclusion_dates ([date], username, groupname) VALUES ('[D]', '" + DatabaseUtil.PrepSQL(sUsername) + "', '" + DatabaseUtil.PrepSQL(sGroupName) + "')";
            using (SqlConnection cnAudit = DatabaseUtil.GetVigilAuditDB())
            {
                // Replaces the whole set for this exact user/group pair: old rows are deleted
                // before the new ones are inserted.
                using (SqlCommand command = new SqlCommand("DELETE FROM audit_exclusion_dates WHERE username = '" + DatabaseUtil.PrepSQL(sUsername) + "' AND groupname = '" + DatabaseUtil.PrepSQL(sGroupName) + "'", cnAudit))
                {
                    command.ExecuteNonQuery();
                }
                // deleting invalid dates
                using (SqlCommand command = new SqlCommand("DELETE FROM audit_exclusion_dates WHERE username <> '' AND username NOT IN (SELECT username FROM [VIGIL-DVR].[dbo].[usergroup])", cnAudit))
                {
                    command.ExecuteNonQuery();
                }
                using (SqlCommand command = new SqlCommand("DELETE FROM audit_exclusion_dates WHERE groupname <> '' AND groupname NOT IN (SELECT groupname FROM [VIGIL-DVR].[dbo].[usergroup])", cnAudit))
                {
                    command.ExecuteNonQuery();
                }
                foreach (string date in dates)
                {
                    // Only strings that DateTime.TryParse accepts are inserted, and they are
                    // inserted as given, not reformatted.
                    if (DateTime.TryParse(date, out _))
                    {
                        using (SqlCommand command = new SqlCommand(sql.Replace("[D]", date), cnAudit))
                        {
                            command.ExecuteNonQuery();
                        }
                    }
                }
            }
        }

        public static DataTable GetVPOSActivity(DateTime dtStart, DateTime dtEnd)
        {
            string strSQL = "EXEC vigil_audit_get_vpos_activity" +
                " @start_date = '" + dtStart.ToString("yyyy-MM-dd HH:mm:ss") + "'" +
                ", @end_date = '" + dtEnd.ToString("yyyy-MM-dd HH:mm:ss") + "'";
            return DatabaseUtil.GetDataTable(Vigil.Dvr.Server.Database.DatabaseLocationType.AuditDb, strSQL);
        }

        public static void SaveUserAuditSettings(ZentaDexContext serverContext, bool bEnabled, List<UserAuditCriteria> dcUserAuditCriteria, int nIdleTimeout, int nYellowThreshold, int nGreenThreshold, bool bRedGreenOnly, bool bShowMonthlyPerformance)
        {
            // The enabled flag goes into the server settings, not the registry block below.
            serverContext.Settings.UsagePerformance = bEnabled;

            if (dcUserAuditCriteria != null)
            {
                foreach (UserAuditCriteria uac in dcUserAuditCriteria)
                {
                    // Enabled and existing criteria are updated by IDX. Enabled new ones are
                    // written by report, user or group. Disabled existing ones are deleted.
                    // Disabled new ones are skipped.
                    if (uac.Enabled)
                    {
                        if (uac.Exists)
                        {
                            UpdateCriteriaByID(uac.IDX, GetUniqueUserAuditTimeSpanFromIndex(uac.TimeSpan), uac.CriteriaValue);
                        }
                        else
                        {
                            UpdateCriteria(uac.ReportIdx.ToString(), uac.UserOrGroup, uac.IsGroup, GetUniqueUserAuditTimeSpanFromIndex(uac.TimeSpan), uac.CriteriaValue);
                        }
                    }
                    else if (uac.Exists)
                    {
                        DeleteCriteria(uac.IDX);
                    }
                }
            }

            const string hiveKey = "Software\\ZENLELIX Tech\\Vigil DVR";
            // The idle timeout is written only when it is positive, and as a string, while the
            // thresholds are written as integers.
            if (nIdleTimeout > 0)
                RegistryUtil.WriteStringValue(Vigil.PInvoke.RegistryHive.LocalMachine, hiveKey, REG_KEY_USER_PERF_IDLE_DWELL, nIdleTimeout.ToString());
            RegistryUtil.WriteIntValue(Vigil.PInvoke.RegistryHive.LocalMachine, hiveKey, REG_KEY_USER_PERF_YELLOW_THRESHOLD, nYellowThreshold);
            RegistryUtil.WriteIntValue(Vigil.PInvoke.RegistryHive.LocalMachine, hiveKey, REG_KEY_USER_PERF_GREEN_THRESHOLD, nGreenThreshold);
            RegistryUtil.WriteBoolValue(Vigil.PInvoke.RegistryHive.LocalMachine, hiveKey, REG_KEY_USER_PERF_RED_GREEN_ONLY, bRedGreenOnly);
            RegistryUtil.WriteBoolValue(Vigil.PInvoke.RegistryHive.LocalMachine, hiveKey, REG_KEY_USER_PERF_SHOW_MONTHLY_PERF, bShowMonthlyPerformance);

            // Runs after the criteria and thresholds are saved, so no cached daily performance
            // rows remain.
            ClearUserAuditDailyPerformanceCache();
        }


        public static void AddUserAuditLoginFailedEvent(ZentaDexContext serverContext, string sUsername, string sDevice = "", string sRemoteIP = "", bool fromRelayServer = false)
        {
            // This GUID is both the LoginFailedSession detail and the session ID in the audit log
            // entry.
            string recordID = Guid.NewGuid().ToString();
            // The user-audit Device detail is always SERVER, while the log entry below uses
            // sDevice when one is given. The user-audit write is skipped on review stations, but
            // the log entry is still added.
            AddUserAuditEvent(serverContext, sUsername, UA_LOGIN_FAILED, recordID + ",SERVER," + serverContext.ServerVersionString, "LoginFailedSession,Device,Version", sRemoteIP);
            string detailsString = (fromRelayServer ? "VIGIL Connect, " : "") + "Device: " + (string.IsNullOrEmpty(sDevice) ? "SERVER" : sDevice) + ", Session ID: " + recordID;
            AuditLog.AddEntry("User login failed: " + sUsername, eErrorLevel.elWarning, "Login", detailsString, 0, "", sRemoteIP, false);
        }


        /// <summary>
        /// Averages the perf column, counting nulls as 0 and capping each value at 100, then rounds
        /// to 2 places. Values 120, 80 and null give (100+80+0)/3 = 60. An empty table returns -1.
        /// </summary>
        public static double GetPerformancePercentage(DataTable table)
        {
            int numRows = 0;
            double sum = 0;
            for (int i = 0; i < table.Rows.Count; i++)
            {
                // The cast expects the column to hold Decimal values.
                double value = (table.Rows[i]["perf"] is System.DBNull) ? 0 : (double)(Decimal)table.Rows[i]["perf"];
                if (value > 100)
                {
                    value = 100;
                }
                sum += value;
                numRows++;
            }
            if (numRows > 0)
            {
                return Math.Min(100, Math.Round(sum / numRows, 2));
            }
            return -1;
        }

        private static void InvalidateDailyPerformance(string sUser, DateTime day)
        {
            // Only the date part is sent; the time of day is dropped.
            string strSQL = "EXEC sp_invalidate_daily_performance @user = '" + DatabaseUtil.PrepSQL(sUser) + "', @day = '" + day.ToString("yyyy-MM-dd") + "'";

            using (SqlConnection cnAudit = DatabaseUtil.GetVigilAuditDB())
            using (SqlCommand command = new SqlCommand(strSQL, cnAudit))
            {
                command.ExecuteNonQuery();
            }
        }

        private static void UpdateCriteriaByID(int IDX, string sCriteriaType, int nVal)
        {
            // Targets an existing criterion by its row index.
            string strSQL = "EXEC vigil_audit_set_criteria" +
                " @idx = " + IDX.ToString() +
                ", @criteria_type = '" + DatabaseUtil.PrepSQL(sCriteriaType) + "'" +
                ", @val = '" + nVal.ToString() + "'";

            using (SqlConnection cnAudit = DatabaseUtil.GetVigilAuditDB())
            using (SqlCommand command = new SqlCommand(strSQL, cnAudit))
            {
                command.ExecuteNonQuery();
            }
        }


        private static void UpdateCriteria(string sReportID, string sName, bool bIsGroup, string sCriteriaType, int nVal)
        {
            // bIsGroup chooses whether the name is passed as @group_name or as @user_name.
            string sNameParam = bIsGroup ? "group_name" : "user_name";
            string strSQL = "EXEC vigil_audit_set_criteria" +
                " @report_id = " + sReportID +
                ", @" + sNameParam + " = '" + DatabaseUtil.PrepSQL(sName) + "'" +
                ", @criteria_type = '" + DatabaseUtil.PrepSQL(sCriteriaType) + "'" +
                ", @val = " + nVal.ToString();

            using (SqlConnection cnAudit = DatabaseUtil.GetVigilAuditDB())
            using (SqlCommand command = new SqlCommand(strSQL, cnAudit))
            {
                command.ExecuteNonQuery();
            }
        }

        private static void DeleteCriteria(int IDX)
        {
            // Removes the criterion by index, using the same procedure with @delete set to 1.
            string strSQL = "EXEC vigil_audit_set_criteria" +
                " @idx = " + IDX.ToString() +
                ", @delete = 1";

            using (SqlConnection cnAudit = DatabaseUtil.GetVigilAuditDB())
            using (SqlCommand command = new SqlCommand(strSQL, cnAudit))
            {
                command.ExecuteNonQuery();
            }
        }

        private static void ClearUserAuditDailyPerformanceCache()
        {
            // Deletes cached rows for every user, not just the users whose criteria changed.
            string strSQL = "DELETE FROM audit_daily_performance_cache";

            using (SqlConnection cnAudit = DatabaseUtil.GetVigilAuditDB())
            using (SqlCommand command = new SqlCommand(strSQL, cnAudit))
            {
                command.ExecuteNonQuery();
            }
        }

        private static string GetUniqueUserAuditTimeSpanFromIndex(int lngIndex)
        {
            // 1 maps to Weekly and 2 to Monthly. Any other value, including 0 or a negative, maps
            // to Daily.
            switch (lngIndex)
            {
                case 1:
                    return UA_CRITERIA_TYPE_WEEKLY;
                case 2:
                    return UA_CRITERIA_TYPE_MONTHLY;
                default:
                    return UA_CRITERIA_TYPE_DAILY;
            }
        }
    }
}
