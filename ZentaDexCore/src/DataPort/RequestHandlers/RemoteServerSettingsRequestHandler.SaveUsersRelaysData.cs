/*
 * Applies settings received for the remote server by writing them to the registry, to the shared
 * server settings object and to two SQL databases. SaveUsersSettings stores the fail-safe account
 * and, unless users are managed externally, rebuilds groups, permissions and users.
 * SaveRelaysAlarmsSettings writes DIO devices to the registry and then rebuilds the per-input
 * alarm records. SaveDataSettings updates POS register settings, POS email settings and
 * ignore-text records. Each database step collects stored procedure calls, joins them with
 * semicolons into one batch, and binds text values through numbered parameters from AddSqlParam.
 * Registry writes in each method come before its database batch and are not undone if the batch
 * throws.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Serilog;
using ATLIPCAMERALib;
using ATLVIGILLib;
using System.Data.SqlClient;

using Vigil.PInvoke;

using ZentaDex.Core.DIO;
using ZentaDex.Core.Utils;

using ZentaDex.Settings.Configuration;
using ZentaDex.Settings.Configuration.Data;
using ZentaDex.Settings.Configuration.Users;
using ZentaDex.Settings.Configuration.RelaysAlarms;

namespace ZentaDex.Core.DataPort.RequestHandlers {
    internal partial class RemoteServerSettingsRequestHandler : RequestHandler {
        // adds a query parameter to the list and returns its name
        private static string AddSqlParam (List<SqlParameter> parameters, object value) {
            // Names come from the current list size, so the first parameter is @p0, the next @p1,
            // and so on. With three entries already present, the returned name is @p3. As long as
            // every parameter for one command goes into the same list, each placeholder in the
            // joined batch is unique.
            string xstrName = "@p" + parameters.Count;
            // A null value is stored as an empty string, so every placeholder is bound to a value
            // instead of being left without one.
            parameters.Add (new SqlParameter (xstrName, value ?? ""));
            return xstrName;
        }

        /// <summary>
        /// Writes the fail-safe account and the external-management flag to the registry. Then,
        /// only when users are not managed externally, it replaces every group, group permission,
        /// user and user-group link in the DVR database in a single batch. Statements run in list
        /// order: groups are purged and recreated before permissions refer to them, and users are
        /// created before they are assigned. An exception from the batch reaches the caller after
        /// the registry has already been changed.
        /// </summary>
        private void SaveUsersSettings (VigilUsersRoot settings) {
            // save fail-safe administrator account info to registry

            RegistryUtil.WriteEncryptedStringValue (RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR", "FailsafeAdminUsername",
                settings.FailSafeAdministratorUsername);

            RegistryUtil.WriteEncryptedStringValue (RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR", "FailsafeAdminPassword",
                settings.FailSafeAdministratorPassword);

            // This flag is stored before the early return below, so switching to external
            // management is recorded even though the database is then left alone.
            RegistryUtil.WriteBoolValue (RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR", "UsersManagedByVCM",
                settings.UsersManagedByVCM);

            // if users are managed externally, stop here and leave the database accounts untouched
            if (settings.UsersManagedByVCM) return;

            // Statement texts and their parameters are collected separately and only combined when
            // the batch command is built.
            List<string> xLstDBCommands = new List<string> ();
            List<SqlParameter> xLstDBParams = new List<SqlParameter> ();


            // clear out all existing admin groups
            xLstDBCommands.Add ("exec sp_acc_ctl_purge_groups");

            // create admin groups
            foreach (var xvgGroup in settings.Groups)
                xLstDBCommands.Add ("exec sp_acc_ctl_add_group " + AddSqlParam (xLstDBParams, xvgGroup));

            // store group permissions
            xLstDBCommands.Add ("delete from grouppermission");

            // Each group name is bound once, and the same placeholder is reused for all of that
            // group's permission calls. The permission values themselves are written into the text
            // as numbers, so a group with permissions {3, 7} yields two calls sharing one
            // parameter.
            foreach (var xstrGroup in settings.GroupPermissions.Keys) {
                string xstrGroupParam = AddSqlParam (xLstDBParams, xstrGroup);
                foreach (var xiPermission in settings.GroupPermissions [xstrGroup])
                    xLstDBCommands.Add ($"exec sp_acc_ctl_assign_group_permission {xstrGroupParam}, {xiPermission}");
            }


            // clear out all existing user accounts
            xLstDBCommands.Add ("exec sp_acc_ctl_purge_users");

            // create user accounts
            foreach (var xvuUser in settings.Users) {
                // The trailing 1 or 0 tells the procedure whether the second argument is an
                // already hashed value or cleartext. For hashed entries the hex text is turned
                // into bytes, e.g. "0AFF" becomes {0x0A, 0xFF}, and a null password becomes an
                // empty byte array. A string of odd length or with non-hex characters makes
                // FromHexString throw before any statement runs.
                if (xvuUser.PasswordHashed) // create user with pre-hashed password
                    xLstDBCommands.Add ($"exec sp_acc_ctl_add_user {AddSqlParam (xLstDBParams, xvuUser.Username)}, {AddSqlParam (xLstDBParams, Convert.FromHexString (xvuUser.Password ?? ""))}, 1");
                else // create user with cleartext password
                    xLstDBCommands.Add ($"exec sp_acc_ctl_add_user {AddSqlParam (xLstDBParams, xvuUser.Username)}, {AddSqlParam (xLstDBParams, xvuUser.Password)}, 0");
            }

            // assign users to admin group
            foreach (var xstrUser in settings.UserGroups.Keys)
                if (settings.UserGroups [xstrUser].Count > 0) // for now, assume the first group
                    xLstDBCommands.Add ($"exec sp_acc_ctl_assign_user_group {AddSqlParam (xLstDBParams, xstrUser)}, {AddSqlParam (xLstDBParams, settings.UserGroups [xstrUser] [0])}");


            // No Open call is made here, so the helper must return an already open connection for
            // ExecuteNonQuery to succeed. Both the connection and the command are disposed when
            // the block ends, even on error.
            using (SqlConnection xsqlConn = DatabaseUtil.GetVigilDvrDB ())
            using (SqlCommand xsqlInsert = new SqlCommand (String.Join (';', xLstDBCommands), xsqlConn)) {
                // All parameters from every statement are attached to this one command. Their @p
                // names match the placeholders because both were produced from this same list.
                xsqlInsert.Parameters.AddRange (xLstDBParams.ToArray ());

                // execute all commands at once
                xsqlInsert.ExecuteNonQuery ();
            }

        }

        /// <summary>
        /// Converts each DIO device into a DIOInfo and saves the whole device list to the registry.
        /// It then rebuilds the alarm input records in the DVR database and finally copies the
        /// alarm connection and latch relay values into the shared server settings. Positions in
        /// the incoming lists are 0-based while the DIOInfo setters take 1-based numbers, so list
        /// entry 0 configures input or output 1.
        /// </summary>
        private void SaveRelaysAlarmsSettings (VigilRelaysAlarmsRoot settings) {
            List<DIOInfo> xLstDeviceList = new List<DIOInfo> ();

            // write dio device settings to registry
            foreach (VigilDIODevice xvddDevice in settings.DIODevices) {
                // The device type and master-device type arrive as integers and are cast straight
                // to the enums, so their numbering must match those enums.
                DIOInfo xdioNewDevice = new DIOInfo {
                    StartInputNum = xvddDevice.StartInputNum,
                    StartOutputNum = xvddDevice.StartOutputNum,
                    DeviceType = (EnumDIODeviceType) xvddDevice.DeviceType,
                    NumInputs = xvddDevice.NumInputs,
                    NumOutputs = xvddDevice.NumOutputs,
                    IP = xvddDevice.IP,
                    Username = xvddDevice.Username,
                    Password = xvddDevice.Password,
                    IPPort = xvddDevice.IPPort,
                    Timeout = xvddDevice.Timeout,
                    COMPort = xvddDevice.COMPort,
                    COMAddress = xvddDevice.COMAddress,
                    COMDuplex = xvddDevice.COMDuplex,
                    COMBaud = xvddDevice.COMBaud,
                    COMDataBits = xvddDevice.COMDataBits,
                    COMStopBits = xvddDevice.COMStopBits,
                    COMParity = xvddDevice.COMParity,
                    MasterDevice = (EnumCproDIOBoardType) xvddDevice.MasterDevice,
                    BeepOnEvent = xvddDevice.BeepOnEvent,
                    DeviceNumber = xvddDevice.DeviceNumber,
                    CameraType = xvddDevice.CameraType
                };


                // InputNames drives the loop. For the device type checked below, AlarmMessages and
                // AlarmIDs are read at the same position, so they need at least as many entries as
                // InputNames.
                for (int xi = 0; xi < xvddDevice.InputNames.Count; xi++) {
                    xdioNewDevice.SetInputName (xi + 1, xvddDevice.InputNames [xi]);

                    // set alarm message and id
                    if (xdioNewDevice.DeviceType == EnumDIODeviceType.DIODEVICETYPE_CPRODIOBOX) {
                        xdioNewDevice.SetAlarmMessage (xi + 1, xvddDevice.AlarmMessages [xi]);

                        xdioNewDevice.SetAlarmID (xi + 1, xvddDevice.AlarmIDs [xi]);
                    }
                }

                // OutputNames drives the loop, and OutputPulsed, OutputDwell, OutputNormalOpen and
                // OutputCameras are read at the same index, so each must be at least as long. A
                // pulsed output is stored as momentary and any other output as latched.
                for (int xi = 0; xi < xvddDevice.OutputNames.Count; xi++) {
                    xdioNewDevice.SetOutputName (xi + 1, xvddDevice.OutputNames [xi]);

                    // save output settings
                    xdioNewDevice.SetOutputMode (xi + 1, xvddDevice.OutputPulsed [xi] ? DIOInfo.EnumDOMode.eDOMomentary : DIOInfo.EnumDOMode.eDOLatched);

                    xdioNewDevice.SetOutputDwell (xi + 1, xvddDevice.OutputDwell [xi]);

                    xdioNewDevice.SetOutputNormalOpen (xi + 1, xvddDevice.OutputNormalOpen [xi]);

                    // save output camera settings as bool string
                    string xstrCamBits = "";
                    // Builds one character per camera, from 1 through CameraCount, in camera
                    // order. With CameraCount 4 and OutputCameras[xi] = {1, 3}, the string is
                    // "TFTF". Camera numbers above CameraCount are left out.
                    for (int xj = 1; xj <= ServerContext.CameraCount; xj++) {
                        xstrCamBits += (xvddDevice.OutputCameras [xi].Contains (xj) ? 'T' : 'F');
                    }
                    xdioNewDevice.SetOutputCameras (xi + 1, xstrCamBits);
                }

                // add to DIO settings list
                xLstDeviceList.Add (xdioNewDevice);
            }


            // create DIO settings object
            DIOSettings xdioSettings = new DIOSettings ();

            // tell DIO settings object to remember these devices
            xdioSettings.SetDeviceList (xLstDeviceList.ToArray ());

            // copy device settings to registry
            xdioSettings.SaveSettings ("Software\\ZENLELIX Tech\\Vigil DVR\\DIO");

            // The alarm clear and insert steps log and swallow their own errors, but an error in the
            // final batch is logged and rethrown, so the server settings at the end are then not saved.
            using (SqlConnection xsqlConn = DatabaseUtil.GetVigilDvrDB ()) {
                // Clearing the old records sits in its own try, so a failure here is only logged
                // and the inserts below still run.
                try {
                    // delete all alarm_ins records
                    using (SqlCommand xsqlClearAlarms = new SqlCommand ("exec sp_clear_dio", xsqlConn)) {
                        xsqlClearAlarms.ExecuteNonQuery ();
                    }
                } catch (Exception e) {
                    Log.Error (e.ToString ());
                }

                //----- Make changes to database

                // construct collection of database commands to send to server
                List<string> xLstDBCommands = new List<string> {
                    // delete all alarm schedule records
                    "delete from schedule where schedule_type = 2"
                };
                // This list holds parameters only for the final batch. Each alarm insert below
                // uses its own list, so parameter names there restart at @p0 without clashing.
                List<SqlParameter> xLstDBParams = new List<SqlParameter> ();

                // send alarm settings
                for (int xi = 1; xi <= settings.NumDigitalInputs; xi++) {
                    // Inputs are numbered from 1 while DIOSettings is 0-based, so input 1 reads
                    // entry 0. The list needs at least NumDigitalInputs entries.
                    VigilDIOSettings xvdsDIOSettings = settings.DIOSettings [xi - 1];

                    // construct sql statement to insert main alarm_ins record
                    List<SqlParameter> xLstInsertParams = new List<SqlParameter> ();
                    // Numbers and flags are formatted straight into the call text, with booleans
                    // written as 1 or 0 and the audio type as its integer value. The audio file
                    // path and the push-still path, user name and password are bound as parameters
                    // instead. The argument order must match the procedure's parameter order.
                    string xstrDBCommand =
                        $"exec sp_insert_dio_alarm {xi},{xvdsDIOSettings.DwellSeconds},{(xvdsDIOSettings.NormalOpen ? 1 : 0)},{(xvdsDIOSettings.DioEnabled ? 1 : 0)},0" +
                        $",{xvdsDIOSettings.MonitorOut},{(int) xvdsDIOSettings.AudioNotifyType},{AddSqlParam (xLstInsertParams, xvdsDIOSettings.AlarmAudioFile)}" +

                        $",{xvdsDIOSettings.AutoAckTimeout},{(xvdsDIOSettings.ScheduledEnabled ? 1 : 0)},{AddSqlParam (xLstInsertParams, xvdsDIOSettings.PushStillSettings.Path)}" +
                        $",{(xvdsDIOSettings.PushStillSettings.OverlayText ? 1 : 0)},{AddSqlParam (xLstInsertParams, xvdsDIOSettings.PushStillSettings.Username)}" +
                        $",{AddSqlParam (xLstInsertParams, xvdsDIOSettings.PushStillSettings.Password)}" +
                        $",{xvdsDIOSettings.PushStillSettings.FTPTimeout},{(xvdsDIOSettings.ServerPushEnabled ? 1 : 0)},0" + // fill download_path field with literal 0

                        $",{xvdsDIOSettings.DONumber},{(xvdsDIOSettings.DOPulsed ? 1 : 0)},{xvdsDIOSettings.PredicateInput},{(xvdsDIOSettings.LocalAlarm ? 1 : 0)},{(xvdsDIOSettings.EmailSleepEnabled ? 1 : 0)}" +
                        $",{xvdsDIOSettings.EmailSleepTimeout},{xvdsDIOSettings.AlarmPriority}";

                    // insert alarm_ins record
                    int xiNewAlarmIndex = 0;
                    // Each insert runs on its own, ahead of the batch, because the new record
                    // index it returns is needed by the camera and audio rows built next.
                    try {
                        using (SqlCommand xsqlInsert = new SqlCommand (xstrDBCommand, xsqlConn)) {
                            xsqlInsert.Parameters.AddRange (xLstInsertParams.ToArray ());

                            // Only the first row is read. new_idx must come back as a decimal for
                            // the double cast to work; any other type throws, is logged below and
                            // leaves the index at 0.
                            using (SqlDataReader xsqlReader = xsqlInsert.ExecuteReader ()) {
                                if (xsqlReader.Read ())
                                    xiNewAlarmIndex = (int) (decimal) xsqlReader ["new_idx"];
                            }
                        }
                    } catch (Exception e) {
                        Log.Error (e.ToString ());
                    }

                    // When the insert threw or returned no row, the index stays 0 and no camera or
                    // audio rows are queued for that input.
                    if (xiNewAlarmIndex > 0) {
                        // construct sql statements to fill alarmcam_ins table
                        foreach (int xiCam in xvdsDIOSettings.AlarmCameras) {
                            // Camera numbers are 1-based in the settings but stored 0-based, so
                            // camera 3 is written as 2.
                            xLstDBCommands.Add ($"exec sp_insert_dio_camera {xiNewAlarmIndex}, {xiCam - 1}");
                        }

                        // construct sql statements to fill alarmaudio_ins table
                        foreach (int xiCam in xvdsDIOSettings.AlarmAudioChannels) {
                            // Audio channels are shifted the same way, so channel 1 is written as
                            // 0.
                            xLstDBCommands.Add ($"exec sp_insert_dio_audiochannel {xiNewAlarmIndex}, {xiCam - 1}");
                        }
                    }

                    // construct sql statements to fill schedule table
                    foreach (VigilScheduleSpan xcssSpan in xvdsDIOSettings.Schedule) {
                        // Schedule rows are keyed by the input number, not by the new record
                        // index. The trailing 2 is the same schedule type removed by the delete at
                        // the start of the list.
                        xLstDBCommands.Add ($"exec sp_schedule_insert {xi}, {xcssSpan.Day}, {xcssSpan.StartMinute}, {xcssSpan.EndMinute}, {xcssSpan.Mode}, 2");
                    }

                    // construct sql statement(s) to fill mailsettings_ins table
                    if (settings.DIOMailSettings.TryGetValue (xi, out VigilEmailSettings xvesMailSettings)) {
                        // Mail settings are looked up by 1-based input number, and inputs without
                        // an entry get no mail row. The call passes the index returned by the
                        // insert above, which is 0 if that insert threw or returned no row. Its
                        // text fields are bound through the batch parameter list.
                        xLstDBCommands.Add (
                            $"exec sp_insert_dio_mailsettings {xiNewAlarmIndex}, {AddSqlParam (xLstDBParams, xvesMailSettings.FromAddress)}" +
                            $", {AddSqlParam (xLstDBParams, xvesMailSettings.FromName)}" +
                            $",''" + // literal empty string in place of ReplyTo address
                            $",''" + // literal empty string in place of Recipients address
                            $",{AddSqlParam (xLstDBParams, xvesMailSettings.Subject)}" +
                            $",{AddSqlParam (xLstDBParams, xvesMailSettings.Body)}" +
                            $",''" + // literal empty string in place of AttachedFiles
                            $",{(xvesMailSettings.AttachStillShot ? 1 : 0)},{(xvesMailSettings.AttachPreAlarmVideo ? 1 : 0)},{xvesMailSettings.PreAlarmTime}"
                        );
                    }
                }

                // execute all commands at once
                try {
                    // Everything queued above, from the schedule delete through the mail rows,
                    // runs as one command in list order with all batch parameters attached.
                    using (SqlCommand xsqlInsert = new SqlCommand (String.Join (';', xLstDBCommands), xsqlConn)) {
                        xsqlInsert.Parameters.AddRange (xLstDBParams.ToArray ());
                        xsqlInsert.ExecuteNonQuery ();
                    }
                } catch (Exception e) {
                    Log.Error (e.ToString ());
                    throw;
                }

                // save server settings
                ServerContext.Settings.AlarmConnectionRetry = settings.AlarmConnectionRetry;
                ServerContext.Settings.AlarmConnectionDelay = settings.AlarmConnectionDelay;

                ServerContext.Settings.LatchRelayOutputEnabled = settings.LatchRelayOutputEnabled;
                ServerContext.Settings.LatchRelayOutputNum = settings.LatchRelayOutputNum;
            }
        }

        /// <summary>
        /// Copies enabled POS register settings into the per-register arrays and settings of the
        /// shared server settings and stores the global POS values. It then writes the POS email
        /// settings to the registry, updates the priority camera mappings and finally replaces the
        /// ignore-text records in the POS database. Register numbers index the arrays directly, and
        /// slot 0 is never touched.
        /// </summary>
        private void SaveDataSettings (VigilDataRoot settings) {

            // gather pos settings
            bool[] xbPOSEnabled = ServerContext.Settings.POSEnabled;
            // All per-register arrays are read up front, changed in the loop and written back
            // through their setters afterwards. The loop length comes from POSEnabled, so the
            // other arrays need at least as many entries.
            int[] xiPOSTypes = ServerContext.Settings.POSTypes;
            int[] xiPOSConnectionTypes = ServerContext.Settings.POSConnectionTypes;
            int[] xiPOSCOMPorts = ServerContext.Settings.POSCOMPorts;
            int[] xiPOSIPPorts = ServerContext.Settings.POSIPPorts;
            int[] xiPOSUDPPorts = ServerContext.Settings.POSUDPPorts;
            string[] xstrPOSInterfaceAddresses = ServerContext.Settings.POSInterfaceAddresses;
            string[] xstrPOSMulticastAddresses = ServerContext.Settings.POSMulticastAddresses;

            // save pos settings
            for (int xiReg = 1; xiReg < xbPOSEnabled.Length; xiReg++) {
                // if pos configuration exists
                if (settings.POSConnectionSettings.TryGetValue (xiReg, out VigilPOSConnectionSettings xcvpsSettings) && xcvpsSettings.Enabled) {
                    // Only registers present in the dictionary and marked enabled are updated. Any
                    // other register is just disabled, and its previous type, port and address
                    // values stay in the arrays.
                    xbPOSEnabled [xiReg] = true;

                    // copy connection based settings to arrays
                    xiPOSTypes [xiReg] = xcvpsSettings.POSType;
                    xiPOSConnectionTypes [xiReg] = (int) xcvpsSettings.ConnectionType;
                    xiPOSCOMPorts [xiReg] = xcvpsSettings.COMPort;
                    xiPOSIPPorts [xiReg] = xcvpsSettings.IPPort;
                    xiPOSUDPPorts [xiReg] = xcvpsSettings.UDPPort;
                    xstrPOSInterfaceAddresses [xiReg] = xcvpsSettings.InterfaceAddress;
                    xstrPOSMulticastAddresses [xiReg] = xcvpsSettings.MulticastAddress;

                    // copy logging settings
                    PosLoggingSettings xplsCurLoggingSettings = ServerContext.Settings.PosLoggingSettings [xiReg];

                    // Booleans in these logging and alarm settings are stored as short -1 for true
                    // and 0 for false.
                    xplsCurLoggingSettings.bEnabled = (short) (xcvpsSettings.LoggingEnabled ? -1 : 0);
                    xplsCurLoggingSettings.sPath = xcvpsSettings.LoggingPath;

                    ServerContext.Settings.PosLoggingSettings [xiReg] = xplsCurLoggingSettings;


                    // copy alarm settings
                    PosAlarmSettings xplsCurAlarmSettings = ServerContext.Settings.PosAlarmSettings [xiReg];

                    xplsCurAlarmSettings.bEnabled = (short) (xcvpsSettings.AlarmEnabled ? -1 : 0);

                    // alarm dwell time
                    xplsCurAlarmSettings.nPostBuffer = xcvpsSettings.AlarmDwellTime;

                    // alarm output
                    xplsCurAlarmSettings.nRelay = xcvpsSettings.AlarmOutputRelay;
                    xplsCurAlarmSettings.bRelayPulsed = (short) (xcvpsSettings.AlarmPulsed ? -1 : 0);

                    // alarm trigger filtering settings
                    xplsCurAlarmSettings.bPosNoSale = (short) (xcvpsSettings.AlarmFilter.NoSale ? -1 : 0);
                    xplsCurAlarmSettings.bPosVoid = (short) (xcvpsSettings.AlarmFilter.Void ? -1 : 0);
                    xplsCurAlarmSettings.nPosCompare = (int) xcvpsSettings.AlarmFilter.CompareType;
                    // Values are formatted with at most two decimals using the current culture, so
                    // 12.5 becomes "12.5", 3 becomes "3" and 1.234 becomes "1.23".
                    xplsCurAlarmSettings.sPosValue = xcvpsSettings.AlarmFilter.Value.ToString ("0.##");
                    xplsCurAlarmSettings.sPosValueMax = xcvpsSettings.AlarmFilter.MaxValue.ToString ("0.##");
                    // Item and code lists are joined with semicolons, so ["A1", "B2"] gives
                    // "A1;B2". An empty list gives an empty string.
                    xplsCurAlarmSettings.sPosItems = String.Join (';', xcvpsSettings.AlarmFilter.Items);
                    xplsCurAlarmSettings.sPosCodes = String.Join (';', xcvpsSettings.AlarmFilter.Codes);
                    // AND filtering is stored as 0 and any other choice as 1; the email filter
                    // written below uses the same encoding.
                    xplsCurAlarmSettings.eFilterMethod = xcvpsSettings.AlarmFilter.And ? 0 : 1;

                    ServerContext.Settings.PosAlarmSettings [xiReg] = xplsCurAlarmSettings;

                } else {
                    xbPOSEnabled [xiReg] = false;
                }
            }

            ServerContext.Settings.POSEnabled = xbPOSEnabled;
            ServerContext.Settings.POSTypes = xiPOSTypes;
            ServerContext.Settings.POSConnectionTypes = xiPOSConnectionTypes;
            ServerContext.Settings.POSCOMPorts = xiPOSCOMPorts;
            ServerContext.Settings.POSIPPorts = xiPOSIPPorts;
            ServerContext.Settings.POSUDPPorts = xiPOSUDPPorts;
            ServerContext.Settings.POSInterfaceAddresses = xstrPOSInterfaceAddresses;
            ServerContext.Settings.POSMulticastAddresses = xstrPOSMulticastAddresses;

            // save global pos settings
            ServerContext.Settings.POSMaxLiveScroll = settings.POSMaxLiveScroll;
            ServerContext.Settings.POSPurgeMethod = (int) settings.POSPurgeMethod;
            ServerContext.Settings.POSRecordsOfDataStorage = settings.POSRecordsOfStorage;
            ServerContext.Settings.POSDaysOfDataStorage = settings.POSDaysOfStorage;
            ServerContext.Settings.POSSearchItemNumber = settings.POSSearchHistoryItems;

            // save pos email settings
            RegistryUtil.WriteBoolValue (RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR\\POSEmail", "Enabled", settings.POSEmailSettings.Enabled);
            // Email sender, subject and body are written as plain strings, unlike the fail-safe
            // account values, which are written encrypted.
            RegistryUtil.WriteStringValue (RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR\\POSEmail", "FromAddress", settings.POSEmailSettings.FromAddress);
            RegistryUtil.WriteStringValue (RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR\\POSEmail", "FromName", settings.POSEmailSettings.FromName);
            RegistryUtil.WriteStringValue (RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR\\POSEmail", "Subject", settings.POSEmailSettings.Subject);
            RegistryUtil.WriteStringValue (RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR\\POSEmail", "Body", settings.POSEmailSettings.Body);

            RegistryUtil.WriteBoolValue (RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR\\POSEmail", "POSNoSale", settings.POSEmailFilter.NoSale);
            RegistryUtil.WriteBoolValue (RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR\\POSEmail", "POSVoid", settings.POSEmailFilter.Void);
            RegistryUtil.WriteIntValue (RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR\\POSEmail", "POSCompare", (int) settings.POSEmailFilter.CompareType);
            RegistryUtil.WriteStringValue (RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR\\POSEmail", "POSValue", settings.POSEmailFilter.Value.ToString ("0.##"));
            RegistryUtil.WriteStringValue (RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR\\POSEmail", "POSValueMax", settings.POSEmailFilter.MaxValue.ToString ("0.##"));
            RegistryUtil.WriteStringValue (RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR\\POSEmail", "POSItems", String.Join (';', settings.POSEmailFilter.Items));
            RegistryUtil.WriteStringValue (RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR\\POSEmail", "POSActions", String.Join (';', settings.POSEmailFilter.Codes));
            // Registers are joined the same way as items and codes, so registers 2 and 5 give
            // "2;5".
            RegistryUtil.WriteStringValue (RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR\\POSEmail", "POSRegister", String.Join (';', settings.POSEmailFilter.Registers));
            RegistryUtil.WriteIntValue (RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR\\POSEmail", "POSFilterMethod", settings.POSEmailFilter.And ? 0 : 1);

            RegistryUtil.WriteIntValue (RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR\\POSEmail", "Frequency", settings.POSEmailFrequency);

            // save pos external transaction source settings

            ServerContext.Settings.POSExternalSource = settings.POSExternalSourceEnabled;

            // save pos priority cameras settings
            string [] xstrCamMappings = ServerContext.Settings.POSPriorityCamerasToRegistersMap;
            // Each register's cameras are written as semicolon-separated Register:Camera:Preset
            // entries, with the register padded to four digits. For example, register 7, camera 3,
            // preset 2 becomes "0007:3:2". Keys outside 1 to Length - 1 are skipped, and registers
            // not in the dictionary keep their current mapping.
            foreach (int xiReg in settings.PriorityCameras.Keys) {
                List<string> xLstStrings = new List<string> ();

                if (xiReg >= 1 && xiReg < xstrCamMappings.Length) {
                    foreach (var xvpc in settings.PriorityCameras [xiReg]) {
                        xLstStrings.Add ($"{xvpc.Register:0000}:{xvpc.Camera}:{xvpc.Preset}");
                    }

                    // An empty camera list for a valid register sets that register's mapping to an
                    // empty string.
                    xstrCamMappings [xiReg] = String.Join (';', xLstStrings);
                }
            }
            ServerContext.Settings.POSPriorityCamerasToRegistersMap = xstrCamMappings;

            // save ignore field settings
            List<string> xLstDBCommands = new List<string> () {
                // clear out all ignore field records
                "exec sp_clear_ignoretext"
            };
            // The batch first clears all ignore-text rows and then inserts one row per field, with
            // the field kind as an integer and the text as a parameter. With no fields, the
            // records are simply cleared.
            List<SqlParameter> xLstDBParams = new List<SqlParameter> ();

            // insert new ignore field records
            foreach (VigilPOSIgnoreText xvpitField in settings.POSIgnoreFields)
                xLstDBCommands.Add ($"exec sp_insert_ignoretext {(int) xvpitField.Field}, {AddSqlParam (xLstDBParams, xvpitField.Text)}");

            // execute all commands at once
            using (SqlConnection xsqlConn = DatabaseUtil.GetVigilPosDB ())
            using (SqlCommand xsqlInsert = new SqlCommand (String.Join (';', xLstDBCommands), xsqlConn)) {
                // This batch goes to the POS database rather than the DVR one. Any error here
                // reaches the caller after the server settings and registry values above have
                // already been written.
                xsqlInsert.Parameters.AddRange (xLstDBParams.ToArray ());
                xsqlInsert.ExecuteNonQuery ();
            }
        }
    }
}
