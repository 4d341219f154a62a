/*
 * Authenticates a client login and builds the reply carrying server settings, ports, permissions
 * and status flags. BuildResponse picks the basic or full path from the BasicAuth field, and both
 * run VerifyLogin. VerifyLogin checks the failsafe admin, lock-out and Active Directory, then runs
 * a permissions query whose rows become repeated GroupName/PermID entries. When IsCompositeCmd is
 * set, embedded sub-requests are extracted before login and afterwards run through their own
 * handlers, and their responses are appended. Every parameter goes into the one shared Response,
 * so call order fixes field order.
 */
using ZentaDex.Core.Users;
using System;
using System.Linq;
using System.Data.SqlClient;
using ATLREQUESTLib;
using System.Net.Sockets;
using System.IO;
using ZentaDex.Core.Utils;
using ATLPARSERLib;
using ZentaDex.Core.UserAuditing;
using ZentaDex.Core.Licensing;
using Vigil.PInvoke;
using System.Data.Common;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    class LoginRequestHandler : RequestHandler
    {
        public LoginRequestHandler(Parser request, Socket socket, ZentaDexContext serverContext) : base(request, socket, serverContext) { }

        public override void BuildResponse()
        {
            // A missing or unparseable IsCompositeCmd counts as false, so plain logins skip all
            // embedded handling.
            bool bIsCompositeCommand = (Vigil.Utils.NoneExceptionConvert.ToBooleanVerboseWithDefault(Request.Field("IsCompositeCmd", ""), false));
            Parser getCameraNamesForLoginParser = null;
            Parser audioLoginParser = null;
            Parser getRelayAlarmsLoginParser = null;
            Parser getCameraNamesForSearchLoginParser = null;
            Parser getPosPriorityCamerasLoginParser = null;
            Parser getPOSMappingsLoginParser = null;
            Parser getMotionAlarmedCamsParser = null;
            // Embedded requests are extracted before login runs. The null checks below skip any
            // command for which no parser comes back.
            if (bIsCompositeCommand)
            {
                getCameraNamesForLoginParser = GetEmbeddedRequest(Request, eCommand.CMD_GET_CAMERA_NAMES);
                audioLoginParser = GetEmbeddedRequest(Request, eCommand.CMD_GET_AUDIO_INFO);
                getRelayAlarmsLoginParser = GetEmbeddedRequest(Request, eCommand.CMD_GET_RELAY_STATUS);
                getCameraNamesForSearchLoginParser = GetEmbeddedRequest(Request, eCommand.CMD_REQ_GET_CAM_NAME_SEARCH);
                getPosPriorityCamerasLoginParser = GetEmbeddedRequest(Request, eCommand.CMD_GET_POS_PRIORITY_CAMERAS);
                getPOSMappingsLoginParser = GetEmbeddedRequest(Request, eCommand.CMD_GET_POS_MAPPINGS);
                getMotionAlarmedCamsParser = GetEmbeddedRequest(Request, eCommand.CMD_GET_MOTION_ALARMED_CAMS);

            }
            //login functions
            bool userIsLoggedIn = Vigil.Utils.NoneExceptionConvert.ToBooleanVerboseWithDefault(Request.Field("BasicAuth", ""), false) ? AddBasicLoginResponse() : AddLoginResponse();

            // The login result decides IgnoreUserValidation for the camera-name, audio and
            // search-name handlers. The relay, POS priority, POS mapping and motion handlers are
            // built without setting that flag.
            if (bIsCompositeCommand)
            {
                // This flag is sent even when login failed; the embedded handlers still run then,
                // with IgnoreUserValidation false.
                Response.AddParam("CompositeLoginSupported", "1");
                //camera names
                if (getCameraNamesForLoginParser != null)
                {
                    // Each sub-handler shares this connection's socket and context and builds its
                    // own Response, which AddEmbeddedResponse then attaches to this reply in the
                    // fixed order below.
                    GetCameraNamesRequestHandler getCameraNamesRequestHandler = new GetCameraNamesRequestHandler(getCameraNamesForLoginParser, this.socket, this.ServerContext);
                    getCameraNamesRequestHandler.IgnoreUserValidation = userIsLoggedIn;
                    getCameraNamesRequestHandler.BuildResponse();
                    AddEmbeddedResponse(getCameraNamesRequestHandler.Response);
                }
                //Audio
                if (audioLoginParser != null)
                {
                    AudioChannelInfoRequestHandler audioRequestHandler = new AudioChannelInfoRequestHandler(audioLoginParser, this.socket, this.ServerContext);
                    audioRequestHandler.IgnoreUserValidation = userIsLoggedIn;
                    audioRequestHandler.BuildResponse();
                    AddEmbeddedResponse(audioRequestHandler.Response);
                }
                //Relay Alarms
                if (getRelayAlarmsLoginParser != null)
                {
                    GetRelayStatusRequestHandler getRelayAlarmsHandler = new GetRelayStatusRequestHandler(getRelayAlarmsLoginParser, this.socket, this.ServerContext);
                    getRelayAlarmsHandler.BuildResponse();
                    AddEmbeddedResponse(getRelayAlarmsHandler.Response);
                }

                // Camera numbers for search
                if (getCameraNamesForSearchLoginParser != null)
                {
                    GetCameraNamesForSearchRequestHandler getCameraNamesSearchHandler = new GetCameraNamesForSearchRequestHandler(getCameraNamesForSearchLoginParser, this.socket, this.ServerContext);
                    getCameraNamesSearchHandler.IgnoreUserValidation = userIsLoggedIn;
                    getCameraNamesSearchHandler.BuildResponse();
                    AddEmbeddedResponse(getCameraNamesSearchHandler.Response);
                }

                //POS attached cameras
                if (getPosPriorityCamerasLoginParser != null)
                {
                    GetPOSPriorityCamerasRequestHandler getPosPriorityCamerasHandler = new GetPOSPriorityCamerasRequestHandler(getPosPriorityCamerasLoginParser, this.socket, this.ServerContext);
                    getPosPriorityCamerasHandler.BuildResponse();
                    AddEmbeddedResponse(getPosPriorityCamerasHandler.Response);
                }

                //Pos Mappings
                if (getPOSMappingsLoginParser != null)
                {
                    GetPOSMappingsRequesthandler getPosMappingsHandler = new GetPOSMappingsRequesthandler(getPOSMappingsLoginParser, this.socket, this.ServerContext);
                    getPosMappingsHandler.BuildResponse();
                    AddEmbeddedResponse(getPosMappingsHandler.Response);
                }

                //Cameras with motion alarm
                if (getMotionAlarmedCamsParser != null)
                {
                    GetMotionAlarmedCamsRequestHandler getMotionAlarmedCamsHandler = new GetMotionAlarmedCamsRequestHandler(getMotionAlarmedCamsParser, this.socket, this.ServerContext);
                    getMotionAlarmedCamsHandler.BuildResponse();
                    AddEmbeddedResponse(getMotionAlarmedCamsHandler.Response);
                }
            }
        }

        /// <summary>
        /// Full login path: it verifies credentials, records audit events and lock-out counters,
        /// and on success writes the server description. It returns the VerifyLogin result, so a
        /// failed registration check changes logged_on but not the value returned to BuildResponse.
        /// </summary>
        private bool AddLoginResponse()
        {
            bool success = true;
            // Registration is checked only when the client asks. A false answer forces logged_on
            // to False even for valid credentials.
            if (Vigil.Utils.NoneExceptionConvert.ToBooleanVerboseWithDefault(Request.Field("CheckVigilSdkRegister", "0"), false))
            {
                success = Registration.CheckModuleRegistration("VIGIL SDK");
                Response.AddParam("IsVigilSdkRegistered", success.ToString());
            }
            string userIP = GetRemoteHostIP();
            // Logging happens before verification, so rejected and locked-out attempts are logged
            // too.
            ServerContext.LogServerItem(Global.GetServerLogItem(userIP, Response.CommandString(eCommand.CMD_LOGIN), Request.Data.Length, ""), userIP);
            string userName = Request.Field("UserName", "");

            bool validLogin;
            bool isFailSafeAdmin;
            bool isAdministratorAccount;
            bool activeDirectoryAuthFailed;
            bool ignoreLogon;

            validLogin = VerifyLogin(out isFailSafeAdmin, out isAdministratorAccount, out activeDirectoryAuthFailed, out ignoreLogon);
            // Add user auditing failed login event.
            if (validLogin == false && ignoreLogon)
            {
                // This branch audits locked-out users, and the else branch further down audits
                // every other failure, so each failed login records exactly one audit event.
                UserAudit.AddUserAuditLoginFailedEvent(this.ServerContext, userName, "CLIENT", GetRemoteHostIP(), this.IsFromRelayServer());
            }

            // success stays true unless the registration check ran and failed. Valid credentials
            // with a failed check give logged_on=False, yet all the success fields below are still
            // added.
            Response.AddParam("logged_on", success ? validLogin.ToString() : "False");
            if (isFailSafeAdmin)
                Response.AddParam("IsFailsafeAdmin", "True");

            if (validLogin)
            {
                Response.AddParam("min_client_version_major", "5");  // note: match the version # to the version # on client side. make sure the version # match type is string. no conversion from int needed
                Response.AddParam("min_client_version_minor", "00");
                Response.AddParam("min_client_version_revision", "0000");

                Response.AddParam("SiteName", ServerContext.Settings.SiteName);
                Response.AddParam("POSRunning", ServerContext.POS.IsRunning().ToString());
                Response.AddParam("LimitSearchToOneDay", ServerContext.Settings.LimitSearchToOneDay.ToString());
                Response.AddParam("server_version_major", ServerContext.ServerVersion.Major.ToString());
                // Minor and revision are zero-padded to two and four digits. For example, version
                // 12.3.45 is sent as 12, 03 and 0045, in the same shape as the fixed
                // min_client_version strings.
                Response.AddParam("server_version_minor", ServerContext.ServerVersion.Minor.ToString("00"));
                Response.AddParam("server_version_revision", ServerContext.ServerVersion.Revision.ToString("0000"));
                Response.AddParam("camera_count", ServerContext.CameraCount.ToString());
                // RecorderType is sent as the enum's integer value, not its name.
                Response.AddParam("RecorderType", ((int)ServerContext.BoardType).ToString());
                Response.AddParam("LivePort", ServerContext.Settings.IPPortLive.ToString());
                Response.AddParam("PlaybackPort", ServerContext.Settings.IPPortPlayback.ToString());
                Response.AddParam("RemoteUpdatesPort", ServerContext.Settings.IPPortRemoteUpdates.ToString());
                Response.AddParam("CameraControlPort", ServerContext.Settings.IPPortCameraControl.ToString());
                Response.AddParam("RemoteRegPort", ServerContext.Settings.IPPortRemoteReg.ToString());
                Response.AddParam("SmartSearchPort", ServerContext.Settings.IPPortSmartSearch.ToString());
                Response.AddParam("ChatPort", ServerContext.Settings.IPPortChat.ToString());
                Response.AddParam("HTTPPort", ServerContext.Settings.IPPortHTTP.ToString());
                Response.AddParam("WebBrowserPort", ServerContext.Settings.IPPortWebBrowser.ToString());
                Response.AddParam("NTSCCameras", ServerContext.Settings.NTSCCameras.ToString());
                Response.AddParam("GUID", ServerContext.Master.GUID);  // this is a recorder-specific id used in PTZ free mode joystick control
                Response.AddParam("VPOSEnabled", ServerContext.IsVPOSEnabled().ToString());
                Response.AddParam("ReduceResolutionForClient", ServerContext.Settings.ReduceResolutionForClient.ToString());
                Response.AddParam("IsAllowRapidStreamOnLive", ServerContext.Settings.IsAllowRapidStreamOnLive.ToString());
                // ServerCurrentTime is local time and carries no zone offset.
                Response.AddParam("ServerCurrentTime", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                Response.AddParam("TaggedFootageSupported", "True"); // As of V 10.20.00, we now support tagged footage and screenshots, and they lock files on the server by default.
                Response.AddParam("VPOSAlarmPaginationSupported", "True"); //this server supports POS Alarm Pagination AKA version 11.30.00
                Response.AddParam("ServerLocalExportSupported", "True"); //this server supports local tagging and exporting introduced in version 11.30.00 (VSS support)
                Response.AddParam("IsReviewStation", ServerContext.IsReviewStation.ToString()); //review station introduced in version 11.30.01
                Response.AddParam("IsLinux", OperatingSystem.IsLinux().ToString());
                Response.AddParam("VPOSReportPaginationSupported", "True"); //this server supports POS Report Pagination AKA version 11.40.00
                Response.AddParam("ClientUserAuditSupported", "True"); //this server supports user auditing introduced in version 11.40.00
                Response.AddParam("SerialNumber", ServerContext.Master.GUID); //Maps to same value as RecorderId.  Seems redundant to us, but formerly used by Integrations
                Response.AddParam("PlaybackProtocolVersion", "2");
                RequestHelper.AddTimeInfo(Response);
                // 11.40, add user auditing if it is enabled.
                if (Request.Field("SkipClientAuditResponse", "") != "1" && RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, @"Software\ZENLELIX Tech\Vigil DVR", "ClientAuditEnabled", true, RegistryView.Default) == true)
                {
                    // The audit fields are sent unless the client passes SkipClientAuditResponse=1
                    // or the ClientAuditEnabled registry value is false; a missing value counts as
                    // enabled. The idle timeout falls back to 60000 when its registry value is
                    // absent.
                    Response.AddParam("UserAuditRequired", ServerContext.Settings.UsagePerformance.ToString());
                    Response.AddParam("UserAuditIdleTimeout", RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, @"Software\ZENLELIX Tech\Vigil DVR", "UsagePerformanceIdleDwell", 60000, RegistryView.Default).ToString());
                    Response.AddParam("UserHasUsageCriteria", UserAudit.DoesUserOrGroupHaveUsageCriteria(userName).ToString());
                    Response.AddParam("UsagePerformanceYellowThreshold", UserAudit.GetUserAuditYellowThresholdPercent().ToString());
                    Response.AddParam("UsagePerformanceGreenThreshold", UserAudit.GetUserAuditGreenThresholdPercent().ToString());
                    Response.AddParam("UsagePerformanceRedGreenOnly", RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, @"Software\ZENLELIX Tech\Vigil DVR", "UsagePerformanceRedGreenOnly", false, RegistryView.Default).ToString());
                    Response.AddParam("ShowMonthlyPerformance", RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, @"Software\ZENLELIX Tech\Vigil DVR", "ShowMonthlyPerformance", false, RegistryView.Default).ToString());
                }
                
                //V 12.30: supporting camera center
                for (int i = 1; i <= this.ServerContext.CameraCount; i++)
                    Response.AddParam("CameraCenterEnable" + i.ToString(),
                        RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, @"Software\ZENLELIX Tech\Vigil DVR\Channel" + i.ToString() + @"\DigitalPTZ", "DigitalPTZCenterlizeEnable", true, RegistryView.Default).ToString());

                // Valid credentials still get Result=Failed once the trial mode has expired, even
                // though logged_on is True and all the fields above were sent.
                if (Registration.ServerTrialModeExpired() == false)
                    Response.AddParam("Result", "OK");
                else
                    Response.AddParam("Result", "Failed");

                // A successful login clears the failed-attempt counter for this user and ClientID
                // pair. Administrator accounts are never counted, so they are skipped here.
                if (ServerContext.Settings.EnableLogonLimit && isAdministratorAccount == false)
                {
                    InvalidLoginManager.ResetFailedLoginAttempts(userName, Request.Field("ClientID", ""));
                }

                // CloseChannelFile=true closes the file of each channel, indexed from 0 to
                // Master.CameraCount-1.
                if (Vigil.Utils.NoneExceptionConvert.ToBooleanVerboseWithDefault(Request.Field("CloseChannelFile", ""), false) == true)
                {
                    for (int i = 0; i <= ServerContext.Master.CameraCount - 1; i++)
                        ServerContext.Recorder.CloseChannelFile(i, true);
                }
                Response.AddParam("CamControlRegistration", Registration.CheckModuleRegistration("Camera Control Module").ToString());
                Response.AddParam("JoystickRegistration", Registration.CheckModuleRegistration("Joystick Module").ToString());
                Response.AddParam("PanoramaPTZRegistration", "True"); // All Vigil installations can use this now.  We are removing the registration

                Response.AddParam("UsersManagedByVCM", RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, @"Software\ZENLELIX Tech\Vigil DVR", "UsersManagedByVCM", false, RegistryView.Default).ToString());
                Response.AddParam("HTTPSOnlyEnabled", ServerContext.Settings.HTTPSOnlyEnabled.ToString());
                // RequireComplexPasswords is sent as the inverse of the server's disable flag.
                Response.AddParam("RequireComplexPasswords", (!ServerContext.IsDisableComplexPassword).ToString());
                RequestHelper.AddLocaleInfo(Response); //add locale info to py-client
                RequestHelper.AddServerIssues(Response); //add server-wide issues to py-client
                RequestHelper.AddLicensingInfo(Response); //add licensing issues to py-client
                RequestHelper.AddHardDriveErrorInfo(Response, this.ServerContext); //add hdd issues to python-client
                RequestHelper.AddServerCriticalErrors(Response, this.ServerContext); //add server critical info to python-client
            }
            else
            {
                // Locked-out attempts were already audited above, so only other failures are
                // audited here.
                if (!ignoreLogon)
                    UserAudit.AddUserAuditLoginFailedEvent(ServerContext, userName, "CLIENT", GetRemoteHostIP(), IsFromRelayServer());

                // A locked-out user gets Result=Invalid, and the failure counter is not raised
                // again.
                if (ignoreLogon)
                    Response.AddParam("Result", "Invalid");
                else
                {
                    // Other failures raise the counter for non-administrators when the logon limit
                    // is on. An Active Directory failure is reported with its own result,
                    // ADAuthenticatedFailed.
                    if (ServerContext.Settings.EnableLogonLimit && isAdministratorAccount == false)
                        InvalidLoginManager.IncrementFailedLoginAttempts(userName, Request.Field("ClientID", ""));
                    Response.AddParam("Result", activeDirectoryAuthFailed ? "ADAuthenticatedFailed" : "Failed");
                }
            }
            return validLogin;
        }

        /// <summary>
        /// Basic path: it runs the same verification but writes only Result, with no logging, audit
        /// events or lock-out counting. VerifyLogin may still add ADError and the permission rows
        /// to the response.
        /// </summary>
        private bool AddBasicLoginResponse()
        {
            bool validLogin;
            bool isFailSafeAdmin;
            bool isAdministratorAccount;
            bool activeDirectoryAuthFailed;
            bool ignoreLogon;
            validLogin = VerifyLogin(out isFailSafeAdmin, out isAdministratorAccount, out activeDirectoryAuthFailed, out ignoreLogon);
            Response.AddParam("Result", validLogin ? "OK" : "Failed");

            return validLogin;
        }
        /// <summary>
        /// Decides whether the credentials are accepted and writes the permission rows into
        /// Response. The out flags report failsafe admin, administrator account, Active Directory
        /// failure and lock-out. Every flag is reset first, so an early return leaves the rest
        /// false. It returns true only when the permissions query yields rows with columns.
        /// </summary>
        private bool VerifyLogin(out bool isFailSafeAdmin, out bool isAdministratorAccount, out bool activeDirectoryAuthFailed, out bool ignoreLogon)
        {
            isFailSafeAdmin = false;
            isAdministratorAccount = false;
            ignoreLogon = false;
            activeDirectoryAuthFailed = false;

            // An uninitialized server rejects every login before any field is read.
            if (!ServerContext.Initialized)
                return false;

            string userName = Request.Field("UserName", "");
            string pwd = Request.Field("Password", "");
            bool isHashed = Vigil.Utils.NoneExceptionConvert.ToBooleanVerboseWithDefault(Request.Field("IsHashed", ""), false);

            // A failsafe admin skips the lock-out and Active Directory checks and is queried as
            // the Administrators group.
            isFailSafeAdmin = User.CheckFailsafeAdmin(userName, pwd);

            //if user is Administrator, then it is always okay to logon
            isAdministratorAccount = isFailSafeAdmin == true || User.IsAdministratorAccount(userName);

            string groupName;
            string strSQL;

            //check if client is trying to do too many invaild attempts
            if (isFailSafeAdmin == false)
            {
                //Check if its an admin log on attempt.  If not, continue with invalid login checks and AD.
                if (ServerContext.Settings.EnableLogonLimit && isAdministratorAccount == false)
                    ignoreLogon = InvalidLoginManager.IsLockedOut(userName, Request.Field("ClientID", ""));

                // Check Active Directory authentication. It only works for local AD database in Vigil Setting. 
                // Isn't considered for failsafe admin.
                ActiveDirectory activeDirectory = new ActiveDirectory();

                // Because the lock-out check runs first, a locked-out user is never sent to Active
                // Directory. On success, the authenticated name replaces the password and the
                // hashed flag is cleared, so the logon query receives that value.
                if (ignoreLogon == false && activeDirectory.Enabled)
                {
                    //If AD Authentication is successful, set bIsPasswordHashed = false and use AD encrypted password to look up permission in Vigil db
                    //sp_validate_logon has a REPLACE method for transcating single quotes.  Shouldn't be needed for AD since out of VIGIL DB control, but will convert the variable for consistency
                    if (activeDirectory.Authenticate(userName, pwd, out string authenticatedUserName, out string activeDirectoryError))
                    {
                        pwd = authenticatedUserName;
                        isHashed = false;
                    }
                    else
                    {
                        // The error text goes to the client, and the login stops below before any
                        // database query.
                        this.Response.AddParam("ADError", activeDirectoryError);
                        activeDirectoryAuthFailed = true;
                    }
                }
            }

            // Either failure ends verification here, so no permission rows are written.
            if (ignoreLogon || activeDirectoryAuthFailed)
                return false;

            groupName = "";
            // note: will be encrypted password if using AD
            if (isFailSafeAdmin)
            {
                groupName = "Administrators";
                // The failsafe admin's permissions are read directly for the Administrators group,
                // with no logon validation.
                strSQL = "exec [Vigil-DVR].[dbo].[sp_acc_ctl_get_perms] 0, '" + groupName + "'";
            }
            else
            {
                // Each request value passes through DatabaseUtil.PrepSQL and is wrapped as an
                // N'...' literal. The remote IP, GUID and ComputerName are sent along with the
                // credentials.
                strSQL = "exec [Vigil-DVR].[dbo].[sp_validate_logon] N'" + DatabaseUtil.PrepSQL(userName) + "', N'" + DatabaseUtil.PrepSQL(pwd)
                    + "', N'" + DatabaseUtil.PrepSQL(GetRemoteHostIP()) + "', N'" + DatabaseUtil.PrepSQL(Request.Field("GUID", "")) + "', N'" + DatabaseUtil.PrepSQL(Request.Field("ComputerName", "")) + "'";

                // The trailing 1 argument is added only for hashed passwords, and Active Directory
                // success always turns hashing off.
                if (isHashed)
                    strSQL += ", 1";
            }


            using (SqlConnection cn = DatabaseUtil.GetVigilDvrDB())
            {
                using (SqlCommand cmd = new SqlCommand(strSQL, cn))
                {
                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        // No rows, or a result with no columns, makes the login fail, and no
                        // permission fields are sent.
                        if (!reader.HasRows || reader.FieldCount == 0)
                        {
                            return false;
                        }
                        //In 11.40, admins can set a password update frequency.  If requested, return a value of IsPasswordUpToDate.  IsPasswordUpToDate = 1 if this is the first time the user is logging in (i.e. no PasswordModified column entry) or if current date is within the password modified frequency set.
                        bool managedBy = RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, @"Software\ZENLELIX Tech\Vigil DVR", "UsersManagedbyVcm", false, RegistryView.Default);
                        // IsPasswordUpToDate=1 is sent only when the client gives a positive
                        // IsSupportGDPR, the UsersManagedbyVcm flag is false, and the settings
                        // report the password as current. In every other case the field is absent
                        // rather than 0.
                        if (Request.Field("IsSupportGDPR", "") != "" && Vigil.Utils.NoneExceptionConvert.ToInt32WithDefault(Request.Field("IsSupportGDPR", ""), 0) > 0 && managedBy == false && this.ServerContext.Settings.get_IsPasswordUpToDate(userName) == true)
                            Response.AddParam("IsPasswordUpToDate", "1");

                        bool config = false;
                        bool setup = false;
                        bool integrity = false;
                        bool vcmAuditor = false;
                        bool vcmEditor = false;
                        bool vcmOwner = false;
                        bool nciPermission = false;
                        if (reader.FieldCount > 0)
                        {
                            while (reader.Read())
                            {
                                // Each row is one permission, and every row writes a GroupName,
                                // PermID, PermDescID and PermDescStr group. The client therefore
                                // reads these as repeated keys in row order.
                                int permissionId = (int)reader["permission_id"];
                                if (!isFailSafeAdmin)
                                    groupName = (string)reader["groupname"];

                                // These flags accumulate across rows. A group holding 70, 72 and
                                // 73 on any rows gets one extra combined entry after the loop.
                                config |= (permissionId == 70);      //config permissionID
                                setup |= (permissionId == 72);       //setup permissionID
                                integrity |= (permissionId == 73);   //integrity permissionID

                                // In the same way, holding all four of 13000, 13100, 13200 and
                                // 13300 adds one extra entry with PermID 12200.
                                vcmAuditor |= (permissionId == 13000);
                                vcmEditor |= (permissionId == 13100);
                                vcmOwner |= (permissionId == 13200);
                                nciPermission |= (permissionId == 13300);

                                Response.AddParam("GroupName", groupName);
                                Response.AddParam("PermID", permissionId.ToString());
                                int permissionDescId = (int)reader["permission_desc_id"];
                                Response.AddParam("PermDescID", permissionDescId.ToString());
                                // The description text is looked up from the description ID
                                // through the localization tables.
                                Response.AddParam("PermDescStr", Vigil.Localization.Languages.GetLanString((uint)permissionDescId));
                            }

                            // An empty group name skips both combined entries.
                            if (!string.IsNullOrEmpty(groupName))
                            {
                                //if user has config, setup, and integrity privileges, add the equivalent ODM config permID
                                if (config & setup & integrity)
                                {
                                    Response.AddParam("GroupName", groupName);
                                    Response.AddParam("PermID", (69).ToString());
                                    Response.AddParam("PermDescID", (12161).ToString());
                                    Response.AddParam("PermDescStr", Vigil.Localization.Languages.GetLanString(12161));
                                }
                                if (vcmAuditor & vcmEditor & vcmOwner & nciPermission)
                                {
                                    Response.AddParam("GroupName", groupName);
                                    Response.AddParam("PermID", (12200).ToString());
                                    Response.AddParam("PermDescID", (18421).ToString());
                                    Response.AddParam("PermDescStr", Vigil.Localization.Languages.GetLanString(18421));
                                }
                            }
                        }
                    }
                }
            }

            // Reaching this point means the query returned rows, so the login is accepted.
            return true;
        }
    }
}
