/*
 * Serves access-control requests by gathering one or more request parsers and dispatching each
 * one, by its Operation field, to Get, Add, Assign, Remove or ActiveDirectory. In multi-request
 * mode each outer record carries a Base64 sub-request, and Get replies are wrapped the same way in
 * ResponseData parameters. Add, Assign and Remove walk the remaining records of their parser, so
 * records after the first supply the next Value1/Value2 pair. After each request the client
 * running as main interface may be told, through a registry value and a named global event, that
 * its user list changed. Once all requests are handled, changes trigger a report and registry
 * stamps, and Result=OK is added only when every step succeeded.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net.Sockets;
using System.Threading;
using ATLPARSERLib;
using ATLREQUESTLib;
using ATLVIGILCONFLib;
using Serilog;
using Vigil.Core;
using Vigil.Localization;
using Vigil.Utils;
using ZentaDex.Core.UserAuditing;
using ZentaDex.Core.Users;
using ZentaDex.Core.Utils;
using ZentaDex.Core.VigilServices;
using static ZentaDex.Core.Constants;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    /// <summary>
    /// <c>AccessControlRequestHandler</c> handles incoming requests from clients for access control list changes.
    /// </summary>
    internal class AccessControlRequestHandler : RequestHandler
    {
        /// <summary>
        /// Registry key shared with the client process: GetClientMainInterfaceLoggedUsername reads
        /// the logged-in user from it, and BuildResponse writes the user-changed notice to it.
        /// </summary>
        private const string VigilClientRegistryPath = "Software\\ZenleBex\\Vigil Client";

        /// <summary>
        /// <c>AccessControlRequestHandler</c> constructor.
        /// </summary>
        /// <param name="request">Request from client</param>
        /// <param name="socket">Socket between client and server</param>
        /// <param name="serverContext">Server object</param>
        public AccessControlRequestHandler(Parser request, Socket socket, ZentaDexContext serverContext)
            : base(request, socket, serverContext)
        {
        }

        /// <summary>
        /// Adds no Result when the server is not initialized. Otherwise Result=OK appears only if
        /// at least one request was gathered and no operation returned false.
        /// </summary>
        public override void BuildResponse()
        {
            // Logging comes before the Initialized check, so requests that are turned away are
            // still recorded.
            ServerContext.LogServerItem(Global.GetServerLogItem(GetRemoteHostIP(), Response.CommandString(ATLREQUESTLib.eCommand.VideoAccessControl), Request.Data.Length, ""), GetRemoteHostIP());

            if (!ServerContext.Initialized)
            {
                return;
            }

            var requests = new List<Parser>();
            // A missing or unparsable IsMultiRequest counts as false, which selects single-request
            // mode.
            bool bMultiRequest = NoneExceptionConvert.ToBooleanVerboseWithDefault(Request.Field("IsMultiRequest"), defaultValue: false);
            bool bTriggeredFromVCM = false;
            bool bResult;
            bool bSignalUpdate;

            if (bMultiRequest)
            {
                // Each outer record holds one sub-request as Base64, decoded with the system
                // default code page; the same encoding is used when Get builds ResponseData.
                while (!Request.IsEOF())
                {
                    var data = System.Text.Encoding.Default.GetString(Convert.FromBase64String(Request.Field("RequestData")));

                    // Records that decode to empty text are skipped and do not count toward
                    // requests.
                    if (!String.IsNullOrEmpty(data))
                    {
                        // The decoded text becomes its own Parser, so handlers can read and
                        // advance it without moving the outer request.
                        var newRequest = new Parser { Data = data };
                        newRequest.DataEnd();

                        requests.Add(newRequest);

                        // The flag is OR'd over the batch: one sub-request with Source VCM marks
                        // the whole batch as VCM-triggered.
                        bTriggeredFromVCM |= newRequest.Field("Source") == "VCM";
                    }

                    Request.MoveNext();
                }
            }
            else
            {
                requests.Add(Request);

                bTriggeredFromVCM |= Request.Field("Source") == "VCM";
            }

            // An empty multi-request starts with false, so it gets no OK even though nothing
            // failed.
            bResult = requests.Count > 0;
            bSignalUpdate = false;

            foreach (var r in requests)
            {
                string operation = r.Field("Operation");
                string informationClass = r.Field("Class");
                string value1 = r.Field("Value1");
                string value2 = r.Field("Value2");

                // Get leaves bResult untouched. Add, Assign and Remove set bSignalUpdate even when
                // they fail. ActiveDirectory affects only bResult, and an unknown operation forces
                // the whole batch to fail.
                switch (operation)
                {
                    case "Get":
                        Get(bMultiRequest, informationClass, value1, value2);
                        break;
                    case "Add":
                        bResult &= Add(r, informationClass, value1, value2);
                        bSignalUpdate = true;
                        break;
                    case "Assign":
                        bResult &= Assign(r, informationClass, value1, value2);
                        bSignalUpdate = true;
                        break;
                    case "Remove":
                        bResult &= Remove(r, informationClass, value1, value2);
                        bSignalUpdate = true;
                        break;
                    case "ActiveDirectory":
                        bResult &= ActiveDirectory(r);
                        break;
                    default:
                        bResult = false;
                        break;
                }

                // Add, Assign, Remove and SetActiveDirectorySettings advance the parser, so it is
                // rewound here to read Refresh from the first record.
                r.MoveFirst();

                // Runs per request, so a batch of three requests can notify the client three
                // times. It is skipped when Refresh is true, when the client-as-main-interface
                // setting is off, or when the client process is not running.
                if (Vigil.Utils.NoneExceptionConvert.ToBooleanVerboseWithDefault(r.Field("Refresh"), defaultValue: false) == false && ServerContext.Settings.UseClientAsMainInterface && Global.ProcessIsRunning("VIGIL Client.exe") == true)
                {
                    string lastLoggedUser = GetClientMainInterfaceLoggedUsername();

                    string username = $"[Refresh]{lastLoggedUser}";

                    // Example: if logged user "alice" no longer exists, the value becomes
                    // "[Deleted]alice"; otherwise it is "[Refresh]alice". An empty logged user
                    // gives just "[Refresh]".
                    if (!String.IsNullOrEmpty(lastLoggedUser) && !User.UserExists(lastLoggedUser))
                        username = $"[Deleted]{lastLoggedUser}";

                    try
                    {
                        // Tell the client change main users
                        using (var eventWaitHandle = new EventWaitHandle(false, EventResetMode.ManualReset, "Global\\ZentaDex Settings Changed Event"))
                        {
                            // The value is written before the event is set, so the woken client
                            // reads the new name. Because the event is manual-reset, it stays
                            // signaled after Set.
                            RegistryUtil.WriteStringValue(OTHERHKEY, VigilClientRegistryPath, "DvrClientAsMainInterfaceUserChanged", username);
                            eventWaitHandle.Set();
                        }
                    }
                    catch (Exception ex)
                    {
                        // A registry or event failure is logged only; the response continues and
                        // bResult is not affected.
                        Log.Error(ex.ToString());
                    }
                }
            }

            // Runs once per batch. UsersManagedByVCM is overwritten with this batch's flag, so a
            // later non-VCM change sets it back to false.
            if (bSignalUpdate)
            {
                ServerContext.VigilConnect.ReportInformation();
                RegistryUtil.WriteBoolValue(OTHERHKEY, ZentaDexRegistryPath, "UsersManagedByVCM", bTriggeredFromVCM);
                RegistryUtil.WriteStringValue(OTHERHKEY, ZentaDexRegistryPath, "LastACLUpdateUTC", DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss"));
            }

            if (bResult)
            {
                Response.AddParam("Result", "OK");
            }
        }

        /// <summary>
        /// <c>GetClientMainInterfaceLoggedUsername</c> gets the User account with which the Client as Main Interface is logged in as.
        /// </summary>
        /// <returns>The logged in as user account name.</returns>
        private string GetClientMainInterfaceLoggedUsername()
        {
			return RegistryUtil.ReadStringValue(OTHERHKEY, VigilClientRegistryPath, "DvrClientAsMainInterfaceLoggedUser");
        }

        /// <summary>
        /// Emits result rows as Field0..FieldN parameters. For a single request they go straight
        /// into Response. In a batch they go into a fresh Request whose serialized data becomes one
        /// Base64 ResponseData parameter, so each Get in a batch adds another ResponseData.
        /// </summary>
        private void Get(bool bMultiRequest, string sClass, string sValue1, string sValue2)
        {
            Request request;

            if (bMultiRequest)
            {
                request = new Request() { ServerCommand = ATLREQUESTLib.eCommand.VideoAccessControl };
                request.AddParam("Operation", "Get");
            }
            else
            {
                request = Response;
            }

            DataTable oData;
            oData = AccessControl.AccessControlGet(sClass, sValue1, sValue2);

            // Only the full permission listing (Class Permissions with both values empty) gets
            // display names: a camera name, an audio channel name, or a localized description.
            if (sClass == "Permissions" && sValue1 == "" && sValue2 == "")
            {
                string[] cameraNames = ServerContext.Settings.CameraNames;
                string[] audioChannelNames = ServerContext.Settings.AudioChannelNames;
                int nPermission;
                int nPermissionIndex = 0;

                foreach (DataRow r in oData.Rows)
                {
                    nPermission = (int)r["permission_id"];
                    if (Vigil.Core.Permissions.IsCameraPermission(nPermission, ref nPermissionIndex))
                    {
                        // Example: 1003400 becomes 3400, and 3400/100 gives cameraNames index 34;
                        // values below 1003300, such as 1200, are used as-is (index 12).
                        int nCameraPermission = nPermission < 1003300 ? nPermission : nPermission - 1000000;
                        // Permissions at or above the limit emit nothing at all. With CameraCount
                        // 16 the limit is 1700, so index 16 is the highest sent.
                        if (nCameraPermission < 100 + ServerContext.Master.CameraCount * 100)
                        {
                            request.AddParam("Field0", nPermission.ToString());
                            request.AddParam("Field1", cameraNames[nCameraPermission / 100]);
                            request.AddParam("Field2", "");
                        }

                    }
                    else if (Vigil.Core.Permissions.IsAudioChannelPermission(nPermission, ref nPermissionIndex))
                    {
                        int nChannelNo;
                        if (nPermission >= 3700 && nPermission <= 10000)
                        {
                            // Examples: 3900 gives ((3900-3700)/100)+1 = 3, and 2006600 gives
                            // (100/100)+65 = 66.
                            nChannelNo = ((nPermission - 3700) / 100) + 1;
                        }
                        else
                        {
                            nChannelNo = ((nPermission - 2006500) / 100) + 65;
                        }

                        string sChannelName;
                        // A channel number outside the name array's bounds yields an empty name
                        // instead of an index error.
                        if (nChannelNo >= audioChannelNames.GetLowerBound(0) && nChannelNo <= audioChannelNames.GetUpperBound(0))
                        {
                            sChannelName = audioChannelNames[nChannelNo];
                        }
                        else
                        {
                            sChannelName = "";
                        }

                        request.AddParam("Field0", nPermission.ToString());
                        request.AddParam("Field1", sChannelName);
                        request.AddParam("Field2", "");
                    }
                    else
                    {
                        request.AddParam("Field0", nPermission.ToString());
                        // Other permissions send the description's string id in Field1 and its
                        // localized text in Field2.
                        int nStringId = (int)r["permission_desc_id"];
                        request.AddParam("Field1", nStringId.ToString());
                        request.AddParam("Field2", Languages.GetLanString((uint)nStringId, false));
                    }
                }
            }
            else
            {
                // Field names repeat for every row in column order, so the client splits rows by
                // that repetition. Columns other than the Users password hash must hold either an
                // Int32 or a string.
                foreach (DataRow r in oData.Rows)
                {
                    for (int i = 0; i < oData.Columns.Count; i++)
                    {
                        if (sClass == "Users" && oData.Columns[i].ColumnName == "account_hashpass")
                        {
                            // The hash bytes are sent as hex, and an IsHashed=True marker is added
                            // once per row.
                            request.AddParam("Field" + i.ToString(), Global.BinToHex((byte[])r[i]));
                            request.AddParam("IsHashed", "True");
                        }
                        else
                        {
                            string value;
                            object o = r[i];
                            if (o is Int32)
                            {
                                var nValue = (Int32)o;
                                value = nValue.ToString();
                            }
                            else
                            {
                                value = (string)r[i];
                            }
                            request.AddParam("Field" + i.ToString(), value);
                        }
                    }
                }
            }

            if (bMultiRequest)
            {
                Response.AddParam("ResponseData", Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(request.Data())));
            }
        }

        /// <summary>
        /// Unless NoPurge is true, the class's whole table is purged first, so the records sent
        /// replace its contents. The first record's values come from the parameters, and each later
        /// record supplies its own Value1/Value2 and IsHashed.
        /// </summary>
        private bool Add(Parser oRequest, string sClass, string sValue1, string sValue2)
        {
            bool bResult = true;
            
            SettingAudit oSettingAudit = null;

            if (sClass == "User")
            {
                // For class User, a settings snapshot is taken before any change so
                // AuditSettingChange can compare against it after every record has been added.
                oSettingAudit = new SettingAudit()
                {
                    Source = oRequest.Field("Source"),
                    RemoteHost = GetRemoteHostIP(),
                    LoginSessionID = oRequest.Field("LoginSessionID"),
                    IsFromRelayServer = IsFromRelayServer()
                };

                oSettingAudit.TakeSnapshot();

                ServerContext.Settings.UpdateUserPasswordDate(2, oRequest.Field("Value1"));
            }

            if (NoneExceptionConvert.ToBooleanVerboseWithDefault(oRequest.Field("NoPurge"), defaultValue: false) == false)
            {
                bResult &= AccessControl.AccessControlPurgeTable(sClass);
            }

            while (!oRequest.IsEOF())
            {
                bool isHashed = NoneExceptionConvert.ToBooleanVerboseWithDefault(oRequest.Field("IsHashed"), defaultValue: false);

                bResult &= AccessControl.AccessControlAdd(sClass, sValue1, sValue2, isHashed);

                oRequest.MoveNext();

                // After the last MoveNext these reads hit EOF, and the loop ends before their
                // values are used.
                sValue1 = oRequest.Field("Value1");
                sValue2 = oRequest.Field("Value2");
            }

            if (oSettingAudit != null)
            {
                oSettingAudit.AuditSettingChange();
                oSettingAudit.DeleteSnapshot();
            }

            // Audit users are synced after every Add, whatever the class and whatever the result.
            UserAudit.SyncAuditUsers(ServerContext);

            return bResult;
        }

        /// <summary>
        /// Walks the records like Add but without purging. For class Group, success means at least
        /// one assign succeeded: three assigns where only the first fails still give true. Other
        /// classes need every assign to succeed.
        /// </summary>
        bool Assign(Parser oRequest, string sClass, string sValue1, string sValue2)
        {
            bool bResult = true;
            bool bGroupAssign = false;

            while (!oRequest.IsEOF())
            {
                if (sClass == "Group")
                {
                    bGroupAssign |= AccessControl.AccessControlAssign(sClass, sValue1, sValue2);
                }
                else
                {
                    bResult &= AccessControl.AccessControlAssign(sClass, sValue1, sValue2);
                }

                oRequest.MoveNext();

                sValue1 = oRequest.Field("Value1");
                sValue2 = oRequest.Field("Value2");
            }

            if (sClass == "Group")
            {
                /*
                 * When adding a new group, the call to the database proc will fail because they haven't added a permission to the group yet. So ignore that error.
                 */
                bResult &= bGroupAssign;
            }

            return bResult;
        }

        /// <summary>
        /// Removes one Value1/Value2 pair per record; a single failure makes the result false, but
        /// later records are still processed.
        /// </summary>
        private bool Remove(Parser oRequest, string sClass, string sValue1, string sValue2)
        {
            bool bResult = true;

            while (!oRequest.IsEOF())
            {
                bResult &= AccessControl.AccessControlRemove(sClass, sValue1, sValue2);
                
                oRequest.MoveNext();

                sValue1 = oRequest.Field("Value1");
                sValue2 = oRequest.Field("Value2");
            }

            return bResult;
        }

        private bool ActiveDirectory(Parser oRequest)
        {
            // The Action match ignores case; any other action returns false without changing
            // anything.
            switch (oRequest.Field("Action").ToLower())
            {
                case "refresh":
                    return RestartActiveDirectory();

                case "setsettings":
                    return SetActiveDirectorySettings(oRequest);
            }

            return false;
        }

        /// <summary>
        /// Restarts the named service only when Active Directory is enabled, and reports success
        /// either way.
        /// </summary>
        private bool RestartActiveDirectory()
        {
            var ad = new ActiveDirectory();

            if (ad.Enabled)
            {
                ServiceManager.RestartService("vigil.scavenger");
            }

            return true;
        }

        /// <summary>
        /// Scalar settings are read from the first record. Missing or unparsable booleans become
        /// false, and RefreshIntervalSeconds defaults to 120.
        /// </summary>
        private bool SetActiveDirectorySettings(Parser oRequest)
        {
            ActiveDirectorySettings settings = new ActiveDirectorySettings();

            settings.Enabled = NoneExceptionConvert.ToBooleanVerboseWithDefault(oRequest.Field("Enabled"), defaultValue: false);
            settings.Domain = oRequest.Field("Domain");
            settings.UseSSL = NoneExceptionConvert.ToBooleanVerboseWithDefault(oRequest.Field("UseSSL"), defaultValue: false);
            settings.Username = oRequest.Field("Username");
            settings.Password = oRequest.Field("Password");
            settings.UseVCMProxy = NoneExceptionConvert.ToBooleanVerboseWithDefault(oRequest.Field("UseVCMProxy"), defaultValue: false);
            settings.VCMServerAddress = oRequest.Field("VCMServerAddress");
            settings.RefreshIntervalSeconds = NoneExceptionConvert.ToInt32WithDefault(oRequest.Field("RefreshIntervalSeconds"), defaultValue: 120);

            // Group-to-DN pairs are read starting with that same first record. The loop stops at
            // the first record missing either value, and a repeated VigilGroup keeps its last DN.
            while(!oRequest.IsEOF())
            {
                string vigilGroup = oRequest.Field("VigilGroup");
                string DN = oRequest.Field("DN");

                if (String.IsNullOrEmpty(vigilGroup) || String.IsNullOrEmpty(DN))
                {
                    break;
                }

                settings.VigilGroupToDN[vigilGroup] = DN;

                oRequest.MoveNext();
            }

            var ad = new ActiveDirectory();

            return ad.SetSettings(settings);
        }
    }
}
