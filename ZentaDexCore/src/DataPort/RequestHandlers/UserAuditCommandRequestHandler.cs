/*
 * Routes user-audit requests to one handler per value of the "Operation" field, and echoes that
 * value into the response before dispatch. Many handlers read named fields from the request, call
 * a UserAudit method, and copy the returned DataTable into the response. In those handlers
 * "Result" is set to OK only when the table has rows, so an empty result sends no Result param at
 * all. AddEvent, SaveExclusionDates and SaveUserAuditSettings walk the request rows with IsEOF and
 * MoveNext. SaveExclusionDates, SyncUser and SaveUserAuditSettings never add a Result param, and
 * an unknown operation is only logged.
 */
using ATLAUDITLib;
using ATLPARSERLib;
using ATLREQUESTLib;
using ATLVIGILCONFLib;
using Serilog;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Sockets;
using System.Text.Json;
using static Vigil.Dvr.Server.Database;
using Vigil.PInvoke;
using Vigil.Utils;
using ZentaDex.Core.Logging;
using ZentaDex.Core.UserAuditing;
using ZentaDex.Core.Utils;
using ZentaDex.Core.VigilServices;
using ZentaDex.Settings;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    class UserAuditCommandRequestHandler : RequestHandler
    {
        public UserAuditCommandRequestHandler(Parser request, Socket socket, ZentaDexContext serverContext) : base(request, socket, serverContext)
        { }

        /// <summary>
        /// The Operation param is added before the switch, so an unrecognised operation still gets
        /// a response that carries it, with no Result.
        /// </summary>
        public override void BuildResponse()
        {
            // A missing field gives an empty string, which matches no case and ends in the warning
            // branch.
            string operation = Request.Field("Operation", "");
            Response.AddParam("Operation", operation);

            switch (operation)
            {
                case "AddEvent":
                    HandleAddEvent();
                    break;

                case "GetReportsComboList":
                    HandleGetReportsComboList();
                    break;

                case "GetUsersAndGroups":
                    HandleGetUsersAndGroups();
                    break;

                case "GetReportTypeKeyword":
                    HandleGetReportTypeKeyword();
                    break;

                case "GetReportData":
                    HandleGetReportData();
                    break;

                case "GetSummaryPerformance":
                    HandleGetSummaryPerformance();
                    break;

                case "GetSummaryAll":
                    HandleGetSummaryAll();
                    break;

                case "GetUserPerformance":
                    HandleGetUserPerformance();
                    break;

                case "GetDailyUserPerformance":
                    HandleGetDailyUserPerformance();
                    break;

                case "GetExclusionDates":
                    HandleGetExclusionDates();
                    break;

                case "SaveExclusionDates":
                    HandleSaveExclusionDates();
                    break;

                case "GetUsageCriteriaAll":
                    HandleGetUsageCriteriaAll();
                    break;

                case "SaveUserAuditSettings":
                    HandleSaveUserAuditSettings();
                    break;

                case "GetUserAuditDataDateRange":
                    HandleGetUserAuditDataDateRange();
                    break;

                case "GetVPOSActivity":
                    HandleGetVPOSActivity();
                    break;

                case "SyncUser":
                    HandleSyncUser();
                    break;

                default:
                    Log.Warning("Unhandled User Audit Command: " + operation);
                    break;
            }
        }

        /// <summary>
        /// Each remaining request row becomes one audit event, and every row gets the same remote
        /// IP and relay flag. Result is OK even when there are no rows and nothing is written.
        /// </summary>
        private void HandleAddEvent()
        {
            while (!Request.IsEOF())
            {
                UserAudit.AddUserAuditEvent(ServerContext,
                    Request.Field("User", ""), Request.Field("Event", ""), Request.Field("Details", ""),
                    Request.Field("DetailTypes", ""), GetRemoteHostIP(), IsFromRelayServer());
                Request.MoveNext();
            }

            Response.AddParam("Result", "OK");
        }

        private void HandleGetReportsComboList()
        {
            // When the combo list is empty, no Result param is added, and the client has to treat
            // that as a failure.
            using (DataTable dataTable = UserAudit.GetComboList())
            {
                if (dataTable.Rows.Count > 0)
                {
                    Response.AddParam("Result", "OK");
                    RequestHelper.AddDataTable(dataTable, Response);
                }
            }
        }
        /// <summary>
        /// For reviewstation, will get the audit users from Audit DB Server instead of 
        /// main ZentaDex DB
        /// </summary>
        private void GetAuditUserAndGroupsForReviewstation()
        {
            // Group names come from the DVR database and audit user names from the audit database,
            // through two connections whose readers are open at the same time.
            string groupNameQry = "SELECT groupname FROM groups (NOLOCK) ORDER BY groupname";
            string userNameQry = "SELECT name as username FROM audit_users ORDER BY name";

            //Get the groupname from the vigildvr database first then proceed with the audit_users
            using (SqlConnection groRowsConn = DatabaseUtil.GetVigilDvrDB())
            using (SqlConnection auditDBConn = DatabaseUtil.GetVigilAuditDB())
            using (SqlCommand groRows = new SqlCommand(groupNameQry, groRowsConn))
            using (SqlCommand auditUserRow = new SqlCommand(userNameQry, auditDBConn))
            using (SqlDataReader groupRowReader = groRows.ExecuteReader())
            using (SqlDataReader auditUserRowReader = auditUserRow.ExecuteReader())
            {
                string groupName = "";
                // The two readers move together by position, not by membership: the nth user is
                // paired with the nth group name. Once the group rows run out, the last group name
                // read is repeated, or an empty string if there were none. For example, users A, B
                // and C with the single group G1 give (A,G1), (B,G1), (C,G1).
                while (auditUserRowReader.Read())
                {
                    Response.AddParam("username", (string)auditUserRowReader["username"]);

                    if (groupRowReader.Read())
                    {
                        groupName = (string)groupRowReader["groupname"];
                    }

                    Response.AddParam("groupname", groupName);
                }

                // OK is sent even when no audit users were read.
                Response.AddParam("Result", "OK");
            }

        }

        private void HandleGetUsersAndGroups()
        {
            // A review station reads users from the audit database. Any other server reads the
            // username/groupname pairs from the main server's usergroup table.
            if (ServerContext.IsReviewStation)
            {
                //Login source was from reviewstation
                //Get the audit users from Vigil_Audit DB Server not the Main ZentaDex DB
                GetAuditUserAndGroupsForReviewstation();
            }
            else
            {
                string sql = "SELECT username,groupname FROM usergroup (NOLOCK) ORDER BY groupname";
                using (var dataTable = DatabaseUtil.GetDataTable(DatabaseLocationType.LocationMainServer, sql))
                {
                    RequestHelper.AddDataTable(dataTable, this.Response);
                }

                // Unlike the reports handlers, this path sends OK even when the table is empty.
                this.Response.AddParam("Result", "OK");
                return;
            }

        }

        private void HandleGetReportTypeKeyword()
        {
            // A missing or non-numeric ReportType becomes 0. Result and keyword are added only
            // when the lookup returns a non-blank keyword.
            string keyword = UserAudit.GetReportTypeKeyword(NoneExceptionConvert.ToInt32WithDefault(Request.Field("ReportType", ""), 0));
            if (!string.IsNullOrWhiteSpace(keyword))
            {
                Response.AddParam("Result", "OK");
                Response.AddParam("keyword", keyword);
            }
        }

        private void HandleGetUserPerformance()
        {
            using (DataTable dataTablePerformance = UserAudit.GetUserPerformance(Request.Field("User", ""), Request.Field("Date", "")))
            {
                // Besides the percentage, the client gets the threshold and display settings it
                // needs to colour the value. All of this is sent whether or not the performance
                // table has rows.
                Response.AddParam("Performance", UserAudit.GetPerformancePercentage(dataTablePerformance).ToString());
                Response.AddParam("UsagePerformanceYellowThreshold", UserAudit.GetUserAuditYellowThresholdPercent().ToString());
                Response.AddParam("UsagePerformanceGreenThreshold", UserAudit.GetUserAuditGreenThresholdPercent().ToString());
                Response.AddParam("UsagePerformanceRedGreenOnly", RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, "Software\\ZenleBex\\Vigil DVR", "UsagePerformanceRedGreenOnly", false, RegistryView.Default).ToString());
                // The registry value UsagePerformanceIdleDwell, defaulting to 60000, is sent under
                // the name UserAuditIdleTimeout.
                Response.AddParam("UserAuditIdleTimeout", RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, "Software\\ZenleBex\\Vigil DVR", "UsagePerformanceIdleDwell", 60000, RegistryView.Default).ToString());
                Response.AddParam("ShowMonthlyPerformance", RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, "Software\\ZenleBex\\Vigil DVR", "ShowMonthlyPerformance", false, RegistryView.Default).ToString());
                Response.AddParam("Result", "OK");
            }
        }

        private void HandleGetDailyUserPerformance()
        {
            // If parsing fails, the out value is DateTime.MinValue, so a bad or missing date
            // reaches the query as MinValue instead of raising an error.
            DateTime.TryParse(Request.Field("StartDate", ""), out DateTime startDate);
            DateTime.TryParse(Request.Field("EndDate", ""), out DateTime endDate);
            using (DataTable dataTablePerformance = UserAudit.GetDailyUserPerformance(Request.Field("User", ""), startDate, endDate))
            {
                if (dataTablePerformance.Rows.Count > 0)
                {
                    Response.AddParam("Result", "OK");
                    RequestHelper.AddDataTable(dataTablePerformance, Response);
                }
            }
        }

        private void HandleGetExclusionDates()
        {
            using (DataTable dataTableExclusions = UserAudit.GetExclusionDates(Request.Field("Username", ""), Request.Field("Groupname", "")))
            {
                if (dataTableExclusions.Rows.Count > 0)
                {
                    Response.AddParam("Result", "OK");
                    RequestHelper.AddDataTable(dataTableExclusions, Response);
                }
            }
        }

        private void HandleSaveExclusionDates()
        {
            // User and group are read from the current row before the loop, and every row, that
            // first one included, adds one Date. Empty Date fields are added as empty strings.
            string user = Request.Field("Username", "");
            string group = Request.Field("Groupname", "");
            List<string> dates = new List<string>();

            while (!Request.IsEOF())
            {
                dates.Add(Request.Field("Date", ""));
                Request.MoveNext();
            }

            // No Result param is added, so the client receives only the echoed Operation.
            UserAudit.SaveExclusionDates(dates, user, group);
        }

        private void HandleGetUsageCriteriaAll()
        {
            using (DataTable dataTableCriteria = UserAudit.GetUsageCriteriaAll())
            {
                if (dataTableCriteria.Rows.Count > 0)
                {
                    Response.AddParam("Result", "OK");
                    RequestHelper.AddDataTable(dataTableCriteria, Response);
                }
            }
        }

        private void HandleGetReportData()
        {
            string reportType;
            // A numeric ReportType is treated as an id and turned into its keyword. Any other text
            // is passed on as the keyword itself, so "5" is looked up while a non-numeric name is
            // used as is.
            if (int.TryParse(Request.Field("ReportType", ""), out int reportId))
            {
                reportType = UserAudit.GetReportTypeKeyword(reportId);
            }
            else
            {
                reportType = Request.Field("ReportType", "");
            }
            // Unparsable start or end times become DateTime.MinValue.
            DateTime.TryParse(Request.Field("StartTime", ""), out DateTime reportStart);
            DateTime.TryParse(Request.Field("EndTime", ""), out DateTime reportEnd);
            using (DataTable dataTableReport = UserAudit.GetReportDataEx(Request.Field("UserOrGroup", ""),
                                    reportStart, reportEnd,
                                    reportType,
                                    NoneExceptionConvert.ToBooleanVerboseWithDefault(Request.Field("IsGroupReport", ""), false)))
            {
                if (dataTableReport.Rows.Count > 0)
                {
                    Response.AddParam("Result", "OK");
                    RequestHelper.AddDataTable(dataTableReport, Response);
                }
            }
        }

        private void HandleGetSummaryPerformance()
        {
            using (DataTable dataTableSummary = UserAudit.GetSummaryPerformance(
                         Request.Field("User", ""), Request.Field("Date", "")))
            {
                if (dataTableSummary.Rows.Count > 0)
                {
                    Response.AddParam("Result", "OK");
                    RequestHelper.AddDataTable(dataTableSummary, Response);
                }
            }
        }

        private void HandleGetSummaryAll()
        {
            DateTime.TryParse(Request.Field("StartTime", ""), out DateTime reportStart);
            DateTime.TryParse(Request.Field("EndTime", ""), out DateTime reportEnd);
            // A missing IsGroup flag defaults to false, so "User" is then treated as a single user
            // name.
            bool isGroup = NoneExceptionConvert.ToBooleanVerboseWithDefault(Request.Field("IsGroup", ""), false);

            using (DataTable dataTableSummary = UserAudit.GetSummaryAll(Request.Field("User", ""), reportStart, reportEnd, isGroup))
            {
                if (dataTableSummary.Rows.Count > 0)
                {
                    Response.AddParam("Result", "OK");
                    RequestHelper.AddDataTable(dataTableSummary, Response);
                }
            }
        }

        private void HandleGetUserAuditDataDateRange()
        {
            // Oldest and Newest are sent as the strings the call returns, and Result is always OK.
            UserAudit.GetUserAuditDataDateRange(out string strOldest, out string strNewest);
            Response.AddParam("Result", "OK");
            Response.AddParam("Oldest", strOldest);
            Response.AddParam("Newest", strNewest);
        }

        private void HandleSyncUser()
        {
            // No Result param is added for a sync.
            UserAudit.SyncAuditUsers(this.ServerContext);
        }
      
        private void HandleSaveUserAuditSettings()
        {
            // The snapshot is taken before any setting is saved, and it is audited and deleted
            // only after the save. Keep new steps inside this bracket.
            SettingAudit settingAudit = new SettingAudit
            {
                RemoteHost = GetRemoteHostIP(),
                Source = Request.Field("Source", ""),
                UserName = Request.Field("User", ""),
                LoginSessionID = Request.Field("LoginSessionID", ""),
                IsFromRelayServer = IsFromRelayServer(),
            };

            settingAudit.TakeSnapshot();

            List<UserAuditCriteria> userAuditCriteriaList = new List<UserAuditCriteria>();

            // Each row becomes one criteria entry. Missing numeric fields become 0 and missing
            // flags become false.
            while (!Request.IsEOF())
            {
                UserAuditCriteria uac = new UserAuditCriteria()
                {
                    Exists = NoneExceptionConvert.ToBooleanVerboseWithDefault(Request.Field("Exists", ""), false),
                    IsGroup = NoneExceptionConvert.ToBooleanVerboseWithDefault(Request.Field("IsGroup", ""), false),
                    UserOrGroup = Request.Field("UserOrGroup", ""),
                    Enabled = NoneExceptionConvert.ToBooleanVerboseWithDefault(Request.Field("Enabled", ""), false),
                    ReportType = Request.Field("ReportType", ""),
                    ReportIdx = NoneExceptionConvert.ToInt32WithDefault(Request.Field("ReportIdx", ""), 0),
                    IDX = NoneExceptionConvert.ToInt32WithDefault(Request.Field("IDX", ""), 0),
                    CriteriaValue = NoneExceptionConvert.ToInt32WithDefault(Request.Field("CriteriaValue", ""), 0),
                    TimeSpan = NoneExceptionConvert.ToInt32WithDefault(Request.Field("TimeSpan", ""), 0),
                    UnitsId = NoneExceptionConvert.ToInt32WithDefault(Request.Field("UnitsId", ""), 0)
                };
                userAuditCriteriaList.Add(uac);
                Request.MoveNext();
            }
            // The loop leaves the parser at EOF, so it is rewound here so that the global settings
            // below are read from the first row.
            Request.MoveFirst();

            // The thresholds and idle timeout fall back to 0, and the flags to false, when their
            // fields are absent or invalid. No Result param is added on success.
            UserAudit.SaveUserAuditSettings(ServerContext,
                NoneExceptionConvert.ToBooleanVerboseWithDefault(Request.Field("UserAuditEnabled", ""), false),
                userAuditCriteriaList,
                NoneExceptionConvert.ToInt32WithDefault(Request.Field("IdleTimeout", ""), 0),
                NoneExceptionConvert.ToInt32WithDefault(Request.Field("YellowThreshold", ""), 0),
                NoneExceptionConvert.ToInt32WithDefault(Request.Field("GreenThreshold", ""), 0),
                NoneExceptionConvert.ToBooleanVerboseWithDefault(Request.Field("RedGreenOnly", ""), false),
                NoneExceptionConvert.ToBooleanVerboseWithDefault(Request.Field("ShowMonthlyPerformance", ""), false));

            settingAudit.AuditSettingChange();
            settingAudit.DeleteSnapshot();
        }

        private void HandleGetVPOSActivity()
        {
            // Unparsable dates become DateTime.MinValue before the activity query.
            DateTime.TryParse(Request.Field("StartDate", ""), out DateTime startDate);
            DateTime.TryParse(Request.Field("EndDate", ""), out DateTime endDate);
            using (DataTable dataTableVposActivity = UserAudit.GetVPOSActivity(startDate, endDate))
            {
                if (dataTableVposActivity.Rows.Count > 0)
                {
                    Response.AddParam("Result", "OK");
                    RequestHelper.AddDataTable(dataTableVposActivity, Response);
                }
            }
        }
    }
}
