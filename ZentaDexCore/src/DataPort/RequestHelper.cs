/*
 * Static helpers that append name/value parameters to an outgoing Request for the data-port
 * handlers. They cover clock and time zone, culture, footage date ranges per partition,
 * scheduled-archive and hard-drive issues, trial licensing, POS channel names, DataTable rows,
 * digital presets and critical errors. Data comes from the shared ZentaDexContext, from registry
 * values under OTHERHKEY (read only, never written here) and from one VPOS database query.
 * Repeated items are numbered by a suffix such as ServerIssue0 or POSConn1, and dates that cannot
 * be parsed are usually sent as N/A.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ATLREQUESTLib;
using ZentaDex.Core.DigitalPresets;
using ZentaDex.Core.Licensing;
using ZentaDex.Core.SystemHealth;
using ZentaDex.Core.Utils;
using static ZentaDex.Core.Constants;

namespace ZentaDex.Core.DataPort
{
    /// <summary>
    /// <c>RequestHelper</c> provides help for all the DataPortServer request handlers.
    /// </summary>
    internal static class RequestHelper
    {
        /// <summary>
        /// Connection type codes, both passed to GetPOSTerminalTypesByConnection and compared with
        /// each channel's POSConnectionTypes entry. POS channels are numbered 1 through
        /// MaxPOSChannels.
        /// </summary>
        private const int POSConnectionTypeOT = 1;
        private const int POSConnectionTypeTCPIP = 2;
        private const int POSConnectionTypeUSB = 3;
        private const int MaxPOSChannels = 256;

        public static void AddTimeInfo(Request response)
        {
            // Clearing the cache makes the local time zone values below reflect any change made on
            // the machine since the process started.
            TimeZoneInfo.ClearCachedData();

            // ToFileTimeUtc counts 100-nanosecond ticks, so dividing by 10000 gives milliseconds:
            // 25000 ticks become 2.5000. Numbers here use the thread's current culture, the one
            // AddLocaleInfo reports.
            response.AddParam("ServerTime", (DateTime.UtcNow.ToFileTimeUtc()/10000D).ToString("F4"));
            response.AddParam("TimestampUTC", DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss"));
            response.AddParam("TimestampLocal", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            response.AddParam("TimeZoneName", (TimeZoneInfo.Local.IsDaylightSavingTime(DateTime.Now) ? TimeZoneInfo.Local.DaylightName : TimeZoneInfo.Local.StandardName));
            // Despite its name, this is the current offset including daylight saving: a zone at
            // UTC-5 that is in daylight time sends -4.0.
            response.AddParam("StandardTimeZone", TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalHours.ToString("F1"));
            response.AddParam("DayLightSavings", TimeZoneInfo.Local.IsDaylightSavingTime(DateTime.Now).ToString());
        }

        public static void AddLocaleInfo(Request response)
        {
            // All values come from the current thread's culture, so they match how the numbers in
            // other parameters were formatted on this thread.
            response.AddParam("LocaleLCID", System.Threading.Thread.CurrentThread.CurrentCulture.LCID.ToString());
            response.AddParam("LocaleName", System.Threading.Thread.CurrentThread.CurrentCulture.Name);
            response.AddParam("LocaleDecimalSymbol", System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            response.AddParam("LocaleDigitGroupingSymbol", System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberGroupSeparator);
            response.AddParam("LocaleNegativeNumberMode", System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberNegativePattern.ToString());
        }

        public static void AddFootageStats(Request response, ZentaDexContext serverContext)
        {
            response.AddParam("FootageCheckInterval", serverContext.Settings.FootageCheckInterval.ToString());
            response.AddParam("FirstFootageDate", serverContext.Settings.get_FirstFootageDate(serverContext.Recorder.get_OldestFootage(ATLVIGILLib.EnumPartitionType.PART_VID_FOOTAGE)));
            response.AddParam("NewestFootageRefreshing", (!serverContext.Recorder.HasPolled).ToString());

            // Determine newest footage.
            var footageDate = serverContext.Recorder.get_NewestFootage(ATLVIGILLib.EnumPartitionType.PART_VID_FOOTAGE);
            var possibleNewestFootageDate = new List<string>
            {
                serverContext.Recorder.get_NewestFootage(ATLVIGILLib.EnumPartitionType.PART_ALARM_FOOTAGE),
                serverContext.Recorder.get_NewestFootage(ATLVIGILLib.EnumPartitionType.PART_SALE_FOOTAGE)
            };

            foreach (var date in possibleNewestFootageDate)
            {
                if (DateTime.TryParse(footageDate, out DateTime d1))
                {
                    if (DateTime.TryParse(date, out DateTime d2))
                    {
                        if (d2 > d1)
                        {
                            footageDate = d2.ToString("yyyy-MM-dd HH:mm:ss");
                        }
                    }
                }
                else
                {
                    // If the running value does not parse, the candidate replaces it as-is, so an
                    // unparsable video date with a valid alarm date yields the alarm date.
                    footageDate = date;
                }
            }

            // If nothing parsed after both candidates, the client gets N/A.
            if (!DateTime.TryParse(footageDate, out _))
            {
                footageDate = "N/A";
            }
            response.AddParam("NewestFootage", footageDate);

            // Determine oldest footage.
            footageDate = serverContext.Recorder.get_OldestFootage(ATLVIGILLib.EnumPartitionType.PART_VID_FOOTAGE);
            if (!DateTime.TryParse(footageDate, out _))
            {
                footageDate = "N/A";
            }
            response.AddParam("OldestFootage", footageDate);

            // Steps through every enum value from video footage to locked footage by increment.
            // Any value without a case in PartitionFieldName is sent as
            // OldestUnknown/NewestUnknown.
            for (var partType = ATLVIGILLib.EnumPartitionType.PART_VID_FOOTAGE; partType <= ATLVIGILLib.EnumPartitionType.PART_FOOTAGE_LOCKED; ++partType)
            {
                footageDate = serverContext.Recorder.get_OldestFootage(partType);
                response.AddParam(PartitionFieldName(partType, "Oldest"), (DateTime.TryParse(footageDate, out _) ? footageDate : "N/A"));

                footageDate = serverContext.Recorder.get_NewestFootage(partType);
                response.AddParam(PartitionFieldName(partType, "Newest"), (DateTime.TryParse(footageDate, out _) ? footageDate : "N/A"));
            }

            string startDate;
            string endDate;

            startDate = "";
            endDate = "";
            // The VPOS range is queried only when VPOS is enabled; otherwise, or when the query
            // fails, both parameters are sent empty.
            if (serverContext.IsVPOSEnabled())
            {
                GetVPOSDataDateRange(out startDate, out endDate);
            }

            response.AddParam("VPOSDataStartTime", startDate);
            response.AddParam("VPOSDataEndTime", endDate);
        }

        public static void AddServerIssues(Request response)
        {
            var serverIssues = new List<String>();

            // Issues are reported only while the archive schedule is enabled, and they are
            // numbered from ServerIssue0 with no count parameter.
            if (RegistryUtil.ReadBoolValue(OTHERHKEY, ARCHIVE_SCHEDULER_PATH, "Enabled", false) == true)
            {
                String lastExportFailure = RegistryUtil.ReadStringValue(OTHERHKEY, ARCHIVE_SCHEDULER_PATH, "LastExportFailure");

                if (!String.IsNullOrEmpty(lastExportFailure))
                    serverIssues.Add("VigilArchiveScheduledExportFailed");

                // MeetingRetention defaults to true, so only an explicit false reports a retention
                // issue.
                if (RegistryUtil.ReadBoolValue(OTHERHKEY, ARCHIVE_SCHEDULER_PATH, "MeetingRetention", true) == false)
                    serverIssues.Add("VigilArchiveScheduledExportRetentionFailed");
            }

            for (int i = 0; i < serverIssues.Count; i++)
                response.AddParam("ServerIssue" + i, serverIssues[i]);
        }

        public static void AddLicensingInfo(Request response)
        {
            response.AddParam("ServerInTrialMode", Registration.ServerInTrialMode().ToString());
            response.AddParam("ServerTrialModeDaysLeft", Registration.GetServerTrialModeDaysLeft().ToString());
            response.AddParam("ServerTrialModeExpired", Registration.ServerTrialModeExpired().ToString());
        }

        public static void AddHardDriveErrorInfo(Request response, ZentaDexContext serverContext)
        {
            // A missing setting counts as disabled, and then no threshold or drive parameters are
            // sent.
            if (RegistryUtil.ReadBoolValue(OTHERHKEY, ZentaDexRegistryPath, "HardDriveTemperatureCheckEnabled", false) == false)
                return;

            // Falls back to the Global default threshold when the registry value is absent.
            int temperatureThreshold = RegistryUtil.ReadIntValue(OTHERHKEY, ZentaDexRegistryPath, "HardDriveTemperatureThreshold", Global.DEFAULT_HARD_DRIVE_TEMP_THRESHOLD);
                                                                                                 
            response.AddParam("HardDriveTemperatureThreshold", temperatureThreshold.ToString());

            int hddIndex = 0;
            // Drives are numbered from 0 with no count parameter, so the client stops at the first
            // missing index.
            foreach (HardDrive hardDrive in serverContext.TemperatureErrorDrives)
            {
                response.AddParam("HardDriveErrorDriveIndex" + hddIndex, hardDrive.Index.ToString());
                response.AddParam("HardDriveErrorTemperature" + hddIndex, hardDrive.Temperature.ToString());
                response.AddParam("HardDriveErrorModel" + hddIndex, hardDrive.Model);
                response.AddParam("HardDriveErrorSerial" + hddIndex, hardDrive.Serial);
                response.AddParam("HardDriveErrorFirmware" + hddIndex, hardDrive.Firmware);

                hddIndex++;
            }
        }

        /// <summary>
        /// Sends rows in row-major order, with each value named after its column, so names repeat
        /// once per row. A null table adds nothing.
        /// </summary>
        public static void AddDataTable(DataTable table, Request request)
        {
            if (table == null)
            {
                return;
            }

            var cols = new List<string>();

            foreach (DataColumn col in table.Columns)
            {
                // Columns whose names start with an underscore (ordinal comparison) are never
                // sent.
                if (col.ColumnName.StartsWith("_", StringComparison.Ordinal))
                {
                    continue;
                }
                cols.Add(col.ColumnName);
            }

            foreach (DataRow row in table.Rows)
            {
                foreach (string col in cols)
                {
                    object o = row[col];
                    string s = "";

                    // Null cells become empty strings and booleans become 1 or 0. Dates use a
                    // fixed format and binary cells send a placeholder, while other numbers follow
                    // the current culture.
                    if (o is DBNull)
                    {
                        s = "";
                    }
                    else if (o is string)
                    {
                        s = (string)o;
                    }
                    else if (o is Int64)
                    {
                        s = ((Int64)o).ToString();
                    }
                    else if (o is Int32)
                    {
                        s = ((Int32)o).ToString();
                    }
                    else if (o is Int16)
                    {
                        s = ((Int16)o).ToString();
                    }
                    else if (o is Byte)
                    {
                        s = ((Byte)o).ToString();
                    }
                    else if (o is Boolean)
                    {
                        s = (bool)o ? "1" : "0";
                    }
                    else if (o is Decimal)
                    {
                        s = ((Decimal)o).ToString();
                    }
                    else if (o is Double)
                    {
                        s = ((Double)o).ToString();
                    }
                    else if (o is DateTime)
                    {
                        s = ((DateTime)o).ToString("yyyy-MM-dd HH:mm:ss");
                    }
                    else if (o is byte[])
                    {
                        s = "<binary data>";
                    }
                    else if (o is Guid)
                    {
                        s = ((Guid)o).ToString();
                    }
                    else {
                        s = o.ToString();
                    }

                    request.AddParam(col, s);
                }
            }
        }

        public static void AddPOSInfo(Request req, ZentaDexContext serverContext)
        {
            // When the server is not initialized, even POSCount is omitted.
            if (!serverContext.Initialized)
            {
                return;
            }

            Array otItem = serverContext.POS.GetPOSTerminalTypesByConnection(POSConnectionTypeOT);
            Array tcpItem = serverContext.POS.GetPOSTerminalTypesByConnection(POSConnectionTypeTCPIP);
            Array usbItem = serverContext.POS.GetPOSTerminalTypesByConnection(POSConnectionTypeUSB);

            var types = serverContext.Settings.POSTypes;
            var connTypes = serverContext.Settings.POSConnectionTypes;
            var enableds = serverContext.Settings.POSEnabled;

            int pos = 0;
            // Enabled channels are renumbered consecutively from 1: if only channels 3 and 7 are
            // enabled, the output is POSConn1=3, POSConn2=7 and POSCount=2. The settings arrays
            // are indexed by channel number, so they need at least MaxPOSChannels+1 elements.
            for (int i = 1; i <= MaxPOSChannels; i++)
            {
                if (enableds[i])
                {
                    pos++;
                    req.AddParam("POSConn" + pos.ToString(), i.ToString());
                    req.AddParam("POSConnType" + pos.ToString(), connTypes[i].ToString());

                    // The channel's type index selects a name from the list for its connection
                    // type. Out-of-range indexes and unknown connection types send Unknown.
                    int typeIndex = types[i];
                    if (connTypes[i] == POSConnectionTypeOT)
                    {
                        if (typeIndex >= otItem.GetLowerBound(0) && typeIndex <= otItem.GetUpperBound(0))
                        {
                            req.AddParam("POSName" + pos.ToString(), (string)otItem.GetValue(typeIndex));
                        }
                        else
                        {
                            req.AddParam("POSName" + pos.ToString(), "Unknown");
                        }
                    }
                    else if (connTypes[i] == POSConnectionTypeTCPIP)
                    {
                        if (typeIndex >= tcpItem.GetLowerBound(0) && typeIndex <= tcpItem.GetUpperBound(0))
                        {
                            req.AddParam("POSName" + pos.ToString(), (string)tcpItem.GetValue(typeIndex));
                        }
                        else
                        {
                            req.AddParam("POSName" + pos.ToString(), "Unknown");
                        }
                    }
                    else if (connTypes[i] == POSConnectionTypeUSB)
                    {
                        if (typeIndex >= usbItem.GetLowerBound(0) && typeIndex <= usbItem.GetUpperBound(0))
                        {
                            req.AddParam("POSName" + pos.ToString(), (string)usbItem.GetValue(typeIndex));
                        }
                        else
                        {
                            req.AddParam("POSName" + pos.ToString(), "Unknown");
                        }
                    }
                    else
                    {
                        req.AddParam("POSName" + pos.ToString(), "Unknown");
                    }
                }
            }
            req.AddParam("POSCount", pos.ToString());
        }

        public static void AddLastScavengedInfo(Request req)
        {
            var parameterNames = new List<string>() { "LastScavengedFolder", "LastScavengedFootageStartDate" };

            // Reads registry slots 0 through 8 for both names. Empty or missing values are
            // skipped, so the numbering the client receives can have gaps.
            for (int i = 0; i < 9; i++)
            {
                foreach (string parameterName in parameterNames)
                {
                    var registryParameter = parameterName + i;
                    var status = RegistryUtil.ReadStringValue(OTHERHKEY, ZentaDexRegistryPath, registryParameter);
                    if (!String.IsNullOrEmpty(status))
                    {
                        req.AddParam(registryParameter, status);
                    }
                }
            }
        }

        public static void AddVigilArchiveInfo(Request req)
        {
            const String archiveScheduleRegistryPath = "Software\\ZenleBex\\Vigil DVR\\ArchiveSchedule";
            // When the schedule is disabled, only ArchiveScheduleEnabled=0 is sent. When it is
            // enabled, MeetingRetention defaults to "1" if absent.
            var enabled = RegistryUtil.ReadBoolValue(OTHERHKEY, archiveScheduleRegistryPath, "Enabled", false);

            if (enabled)
            {
                req.AddParam("ArchiveScheduleEnabled", "1");
                req.AddParam("ArchiveScheduleLastExportSuccess", RegistryUtil.ReadStringValue(OTHERHKEY, archiveScheduleRegistryPath, "LastExportSuccess"));
                req.AddParam("ArchiveScheduleLastExportFailure", RegistryUtil.ReadStringValue(OTHERHKEY, archiveScheduleRegistryPath, "LastExportFailure"));
                req.AddParam("ArchiveScheduleNextExport", RegistryUtil.ReadStringValue(OTHERHKEY, archiveScheduleRegistryPath, "NextExport"));
                req.AddParam("ArchiveScheduleMeetingRetention", RegistryUtil.ReadStringValue(OTHERHKEY, archiveScheduleRegistryPath, "MeetingRetention", "1"));
            }
            else
            {
                req.AddParam("ArchiveScheduleEnabled", "0");
            }
        }

        /// <summary>
        /// This function is to add digital presets information to request
        /// </summary>
        /// <param name="oDigitalPresetsMgr">A Digital Presets Manager that the function will get digital preset information from</param>
        /// <param name="nChannelNoByZero">The specific channel digital preset information will be added to</param>
        /// <param name="req">The request to add information</param>
        public static void AddDigitalPresetsToParam(DigitalPresetsManager oDigitalPresetsMgr, int nChannelNoByZero, Request req)
        {
            if (req == null || oDigitalPresetsMgr == null)
            {
                return;
            }

            // Preset dictionaries are keyed by one-based channel strings, but parameters use the
            // zero-based number: channel 0 reads key "1" and emits Channel0 parameters.
            if (oDigitalPresetsMgr.DigitalPresets.ContainsKey((nChannelNoByZero 
                + 1).ToString()))
            {
                int i;
                Dictionary<string, DigitalPreset> presets = oDigitalPresetsMgr.DigitalPresets[(nChannelNoByZero + 1).ToString()];

                if(presets.Count > 0)
                {
                    req.AddParam("Channel" + nChannelNoByZero.ToString() + 
                        "DigitalPresetsCount", presets.Count.ToString());

                    // Presets are looked up by keys "1" through Count and emitted zero-based, so
                    // key "1" becomes DigitalPreset0. The keys must run contiguously from 1, or
                    // the indexer throws.
                    for(i = 0; i < presets.Count; i++)
                    {
                        DigitalPreset dPreset = presets[(i + 1).ToString()];
                        req.AddParam("Channel" + nChannelNoByZero.ToString() + 
                            "DigitalPreset" + i.ToString() + "Name", dPreset.Name);
                        req.AddParam("Channel" + nChannelNoByZero.ToString() +
                            "DigitalPreset" + i.ToString() + "PTZSourceInfo", dPreset.DigitalPresetSourceInfo);
                    }
                }
            }
        }

        public static void AddServerCriticalErrors(Request request, ZentaDexContext serverContext)
        {
            int i = 0;

            // Errors are numbered from ServerCriticalError0 in enumeration order, with no count
            // parameter.
            foreach (var criticalError in serverContext.ServerCriticalErrors)
            {
                request.AddParam("ServerCriticalError" + i, criticalError);
                i++;
            }
        }

        /// <summary>
        /// <c>PartitionFieldName</c> gets the partition name for the corresponding request handlers
        /// </summary>
        /// <param name="partType">Type of partition</param>
        /// <param name="partAge">Partition age description</param>
        /// <returns>The partition field name</returns>
        private static string PartitionFieldName(ATLVIGILLib.EnumPartitionType partType, string partAge)
        {
            // Builds the prefix plus a partition label, for example "Oldest" with sale footage
            // gives OldestPOSFootage. Any value not listed gets the Unknown suffix.
            switch (partType)
            {
            case ATLVIGILLib.EnumPartitionType.PART_VID_FOOTAGE:
                return partAge + "VideoFootage";
            case ATLVIGILLib.EnumPartitionType.PART_ALARM_FOOTAGE:
                return partAge + "AlarmFootage";
            case ATLVIGILLib.EnumPartitionType.PART_SALE_FOOTAGE:
                return partAge + "POSFootage";
            case ATLVIGILLib.EnumPartitionType.PART_AUDIO_FOOTAGE:
                return partAge + "AudioFootage";
            case ATLVIGILLib.EnumPartitionType.PART_SALES:
                return partAge + "POSRecord";
            case ATLVIGILLib.EnumPartitionType.PART_VAPOS_FOOTAGE:
                return partAge + "VAPOS";
            case ATLVIGILLib.EnumPartitionType.PART_VAALARM_FOOTAGE:
                return partAge + "VAAlarm";
            case ATLVIGILLib.EnumPartitionType.PART_VACNT_FOOTAGE:
                return partAge + "VACounter";
            case ATLVIGILLib.EnumPartitionType.PART_FOOTAGE_LOCKED:
                return partAge + "LockedVideo";
            }
            return partAge + "Unknown";
        }

        /// <summary>
        /// Reads only the first row of the stored procedure's result. Null start or end times
        /// become empty strings, and the method returns true only when a row was read.
        /// </summary>
        private static bool GetVPOSDataDateRange(out string startDate, out string endDate)
        {
            startDate = "";
            endDate = "";

            try
            {
                using (var conn = DatabaseUtil.GetVigilPosDB())
                {
                    using (var command = new System.Data.SqlClient.SqlCommand("exec sp_get_data_date_range", conn))
                    {
                        using (var results = command.ExecuteReader())
                        {
                            if (results.Read())
                            {
                                startDate = DatabaseUtil.GetDateTime(results, "start_time")?.ToString("yyyy-MM-dd HH:mm:ss") ?? "";
                                endDate = DatabaseUtil.GetDateTime(results, "end_time")?.ToString("yyyy-MM-dd HH:mm:ss") ?? "";

                                return true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Connection or query failures are logged and swallowed, leaving both outputs
                // empty and returning false.
                Serilog.Log.Error(ex.ToString());
            }

            return false;
        }
    }
}
