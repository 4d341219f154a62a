/*
 * Watches server health on a background thread and publishes the current list of localized
 * critical-error messages. About once a second, while the server context is initialized, Run
 * builds a fresh list by calling checks for reboots, CPU load, video and audio drives, databases,
 * recorded footage, backup drive, required services, duplicate alias and DIO devices. It then
 * swaps that list into CriticalErrors under a lock. Several thresholds and switches are read from
 * the registry on each pass. Others are read once in the constructor. Some checks keep state
 * across passes, such as CPU read failures, the DIO result cache and the one-time forced alias
 * check. Performance and network counts are logged on their own timers.
 */
using ATLAUDITLib;
using Serilog;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using ZentaDex.Core.DIO;
using ZentaDex.Core.Licensing;
using ZentaDex.Core.Logging;
using ZentaDex.Core.Utils;
using ZentaDex.Core.VigilServices;
using Vigil.Localization;
using static ZentaDex.Core.Utils.DatabaseUtil;
using Vigil.PInvoke;
using static ZentaDex.Core.Utils.RegistryUtil;

namespace ZentaDex.Core.SystemHealth
{
    class ServerCriticalErrorChecker
    {
        readonly ZentaDexContext serverContext;
        readonly ManualResetEvent stopEvent = new ManualResetEvent(false);
        Thread thread;
        /// <summary>
        /// One health record per database location. Each is refreshed and saved on every database
        /// check, and Run reads the current DVR entry's online flag afterwards.
        /// </summary>
        readonly Dictionary<Vigil.Dvr.Server.Database.DatabaseLocationType, DatabaseHealthInfo> databaseInfo = new Dictionary<Vigil.Dvr.Server.Database.DatabaseLocationType, DatabaseHealthInfo>();
        /// <summary>
        /// True only until the first duplicate-alias check, which is therefore forced. Later checks
        /// pass false.
        /// </summary>
        bool forceCheckAlias = true;
        List<string> criticalErrors = new List<string>();
        readonly object lockObject = new object();
        bool isCpro;
        /// <summary>
        /// Consecutive passes with an unreadable or zero CPU value. When it reaches
        /// cpuReadErrorsForRebuild, performance counters are rebuilt and the count restarts.
        /// </summary>
        int cpuReadErrors;
        readonly int cpuReadErrorsForRebuild;
        readonly bool logProcessPerformanceEnabled = true;
        readonly int logProcessPerformanceIntervalSeconds = 60;
        DateTime nextLogProcessPerformance = DateTime.UtcNow;
        readonly bool logNetworkConnectionsEnabled = true;
        readonly int logNetworkConnectionsIntervalSeconds = 60;
        DateTime nextLogNetworkConnections = DateTime.UtcNow;
        /// <summary>
        /// Starts at construction time, so the first DIO query happens about a minute after the
        /// checker is created.
        /// </summary>
        DateTime lastDIOHealthCheck = DateTime.UtcNow;
        /// <summary>
        /// The last DIO error text, replayed on passes that skip the query and compared to detect
        /// changes worth auditing.
        /// </summary>
        string lastDIOError = "";

        public List<string> CriticalErrors
        {
            // Returns a copy under the lock, so callers can keep or change it without affecting
            // the checker.
            get 
            {
                lock (lockObject)
                {
                    return new List<string>(criticalErrors);
                }
            }
            // Swaps in a whole new list rather than editing the shared one, so a reader never sees
            // a half-built list.
            private set 
            {
                lock (lockObject)
                {
                    criticalErrors = value;
                }
            }
        }

        public ServerCriticalErrorChecker(ZentaDexContext serverContext)
        {
            this.serverContext = serverContext;
            this.databaseInfo[Vigil.Dvr.Server.Database.DatabaseLocationType.VigilDvrCurrent] = new DatabaseHealthInfo(Vigil.Dvr.Server.Database.DatabaseLocationType.VigilDvrCurrent);
            this.databaseInfo[Vigil.Dvr.Server.Database.DatabaseLocationType.VigilDvrPrevious] = new DatabaseHealthInfo(Vigil.Dvr.Server.Database.DatabaseLocationType.VigilDvrPrevious);
            this.databaseInfo[Vigil.Dvr.Server.Database.DatabaseLocationType.AuditCurrent] = new DatabaseHealthInfo(Vigil.Dvr.Server.Database.DatabaseLocationType.AuditCurrent);
            this.databaseInfo[Vigil.Dvr.Server.Database.DatabaseLocationType.AuditPrevious] = new DatabaseHealthInfo(Vigil.Dvr.Server.Database.DatabaseLocationType.AuditPrevious);

            // Default 3600 failed reads. At roughly one pass per second, that is about an hour of
            // bad CPU readings before a rebuild.
            cpuReadErrorsForRebuild = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR", "CPUReadErrorsForRebuild", 3600);
            logProcessPerformanceEnabled = RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR", "LogProcessPerformanceEnabled", logProcessPerformanceEnabled);
            logProcessPerformanceIntervalSeconds = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR", "LogProcessPerformanceIntervalSeconds", logProcessPerformanceIntervalSeconds);
            logNetworkConnectionsEnabled = RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR", "LogNetworkConnectionsEnabled", logNetworkConnectionsEnabled);
            logNetworkConnectionsIntervalSeconds = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR", "LogNetworkConnectionsIntervalSeconds", logNetworkConnectionsIntervalSeconds);

            this.isCpro = serverContext.IsCpro;

            // Clears any DIO error stored in the registry, so a value left from an earlier run is
            // not shown until CheckDIOHealth writes a new one.
            RegistryUtil.WriteStringValue(RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR\\DIO", "DIOHealthError", "");
        }

        public void Start()
        {
            // Stopping first ensures at most one checker thread runs. The stop event is then reset
            // so the new loop does not exit at once.
            Stop();

            stopEvent.Reset();

            thread = new Thread(Run);
            thread.Name = "System Critical Error Checker Thread";
            thread.Start();
        }

        public void Stop()
        {
            // Signals the loop, then blocks until the thread exits. This can take as long as the
            // current pass, including a CPU wait of up to MaxCpuUsageTimeout seconds.
            if (thread != null)
            {
                stopEvent.Set();
                thread.Join();
                thread = null;
            }
        }

        void Run()
        {
            // WaitOne doubles as the one-second pause and the stop signal. The loop ends as soon
            // as the event is set.
            while (!stopEvent.WaitOne(1000))
            {
                if (serverContext.Initialized)
                {
                    // A new list each pass means an error vanishes from CriticalErrors once its
                    // check stops reporting it.
                    List<string> errors = new List<string>();

                    CheckRebootCounter(errors);

                    CheckCPU(errors);

                    CheckVideoDrive(errors);

                    CheckAudioDrive(errors);

                    //Database
                    if (CheckDatabase(errors) && databaseInfo[Vigil.Dvr.Server.Database.DatabaseLocationType.VigilDvrCurrent].IsOnline)
                    {
                        int thresholdHours = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR", "SentinelFootageCheckThreshold", 24);

                        bool sentinelFootageCheckEnabled = RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR", "SentinelFootageCheckEnabled", true);

                        bool isSpareDvr = RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR", "IsSpareDvr", false);

                        // Spare DVRs are not expected to record, so they are excluded from the
                        // footage check. The message template's %d is replaced by the threshold in
                        // hours.
                        if (sentinelFootageCheckEnabled && !isSpareDvr && !CheckRecordedFootage(thresholdHours))
                        {
                            errors.Add(Languages.GetLanString(10923u).Replace("%d", thresholdHours.ToString()));
                        }
                    }


                    CheckBackupDriveUsage(errors);

                    CheckForRunningService("vigil.scavenger", errors);
                    CheckForRunningService("vigil.scavenger", errors);
                    CheckForRunningService("vigil.smart.search", errors);
                    CheckForRunningService("vigil.stream.server", errors);

                    if (Registration.CheckModuleRegistration("VPOS"))
                    {
                        CheckForRunningService("vigil.scavenger", errors);
                    }

                    CheckDuplicateAliasName(errors);

                    CheckDIOHealth(errors);

                    // Published before the performance and network logging, so slow logging does
                    // not delay the new error list.
                    CriticalErrors = errors;

                    LogProcessPerformance();

                    LogNetworkConnections();
                }
            }
        }

        /// <summary>
        /// Reads the first comma-separated token of the CPU usage string as the overall percentage.
        /// If it is at or above CpuDangerZone, the value is re-sampled once per second. The error
        /// is raised only if the load is still high after MaxCpuUsageTimeout samples. With defaults
        /// 98 and 300, CPU must read 98 or more for about five minutes. A value of 0 or less, or a
        /// failed parse (which leaves 0), counts toward cpuReadErrors.
        /// </summary>
        void CheckCPU(List<string> errors)
        {
            int cpuDangerZone = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR", "CpuDangerZone", 98);
            int cpuDangerZoneDuration = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR", "MaxCpuUsageTimeout", 300); //5 minutes

            //CPU
            if (int.TryParse(serverContext.GetCPUUsage().Split(',')[0], out int cpuValue))
            {
                for (int i = 0; cpuValue >= cpuDangerZone && i < cpuDangerZoneDuration; i++)
                {
                    stopEvent.WaitOne(1000);

                    if (!int.TryParse(serverContext.GetCPUUsage().Split(',')[0], out cpuValue))
                    {
                        // A failed re-read ends the wait and is treated as a read error rather
                        // than as high load.
                        cpuValue = 0;
                        break;
                    }
                }

                if (cpuValue >= cpuDangerZone)
                {
                    errors.Add(Languages.GetLanString(11659u));
                }
            }

            if (cpuValue <= 0)
            {
                cpuReadErrors++;
                if (cpuReadErrors >= cpuReadErrorsForRebuild)
                {
                    cpuReadErrors = 0;
                    RebuildPerformanceCounters();
                }
            }
            else
            {
                cpuReadErrors = 0;
            }
        }

        /// <summary>
        /// Runs only when AutoFixPerformanceCounters is enabled. It reloads counter settings with
        /// both the 64-bit and 32-bit lodctr, resyncs WMI performance data, restarts the pla and
        /// Winmgmt services and then restarts the context's profiler. Each tool is awaited before
        /// the next starts.
        /// </summary>
        void RebuildPerformanceCounters()
        {
            bool autoFix = RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR", "AutoFixPerformanceCounters", true);
            if (!autoFix)
            {
                return;
            }

            Log.Information("Rebuilding performance counters");

            try
            {
                using (Process proc = Process.Start("C:\\Windows\\System32\\lodctr.exe", "/R"))
                {
                    proc.WaitForExit();
                }

                using (Process proc = Process.Start("C:\\Windows\\SysWOW64\\lodctr.exe", "/R"))
                {
                    proc.WaitForExit();
                }

                using (Process proc = Process.Start("WINMGMT.EXE", "/RESYNCPERF"))
                {
                    proc.WaitForExit();
                }

                ServiceManager.RestartService("pla");

                ServiceManager.RestartService("Winmgmt");

                serverContext.RestartProfiler();
            }
            catch (Exception ex)
            {
                Log.Error($"Failed to rebuild performance counters: {ex}");
            }
        }

        void CheckVideoDrive(List<string> errors)
        {
            // The error fires only when every configured video root path is null or empty.
            // Otherwise only the current path is checked.
            if (serverContext.Settings.RootDataPaths.All(s => string.IsNullOrEmpty(s)))
            {
                errors.Add(Languages.GetLanString(16317u));
            }
            else
            {
                string rootPath = serverContext.Settings.CurrentRootDataPath;
                bool isValidDrive = false;
                bool isNearlyOutOfSpace = false;

                //Check for valid drive
                try
                {
                    // A path that does not exist, or any exception while probing it, leaves
                    // isValidDrive false and is reported as an invalid drive with the path in the
                    // message.
                    if (Directory.Exists(rootPath))
                    {
                        isValidDrive = true;

                        DriveInfo sendDrive = new DriveInfo(rootPath);
                        if (sendDrive.AvailableFreeSpace < 12328960L)
                        {
                            isNearlyOutOfSpace = true;
                        }
                    }
                }
                catch
                {
                }

                //Report any errors
                if (!isValidDrive)
                {
                    errors.Add(Languages.GetLanString(18342u).Replace("[XXX]", rootPath));
                }
                else
                {
                    if (isNearlyOutOfSpace)
                    {
                        errors.Add(Languages.GetLanString(10922u));
                    }
                }
            }
        }

        void CheckAudioDrive(List<string> errors)
        {
            // The audio check applies only when the Audio\Device0 registry key exists. Otherwise
            // it adds nothing.
            bool mainAudioEnabled = RegistryUtil.KeyExists(RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR\\Audio\\Device0");

            if (!mainAudioEnabled)
            {
                return;
            }
            else if (serverContext.Settings.AudioDataPaths.All(s => string.IsNullOrEmpty(s)))
            {
                errors.Add(Languages.GetLanString(16318u));
            }
            else
            {
                // Passing true selects the current audio root path. It is then tested the same way
                // as the video path, using the same free-space limit.
                string rootPath = serverContext.Settings.GetCurrentRootDataPath(true);
                bool isValidDrive = false;
                bool isNearlyOutOfSpace = false;

                //Check for valid drive
                try
                {
                    if (Directory.Exists(rootPath))
                    {
                        isValidDrive = true;

                        DriveInfo sendDrive = new DriveInfo(rootPath);
                        if (sendDrive.AvailableFreeSpace < 12328960L)
                        {
                            isNearlyOutOfSpace = true;
                        }
                    }
                }
                catch
                {

                }

                //Report any errors
                if (!isValidDrive)
                {
                    errors.Add(Languages.GetLanString(18343u).Replace("[XXX]", rootPath));
                }
                else
                {
                    if (isNearlyOutOfSpace)
                    {
                        errors.Add(Languages.GetLanString(16295u));
                    }
                }
            }
        }

        /// <summary>
        /// Returns false only when the database monitor is disabled in the registry. Each database
        /// is refreshed and saved, then reported as offline or, if online, as having suspect
        /// tables. The time of the update is stored in UTC.
        /// </summary>
        bool CheckDatabase(List<string> errors)
        {
            bool isEnabled = RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR\\DatabaseMonitor", "Enabled", true);
            if (!isEnabled)
            {
                return false;
            }

            //Query the databases
            foreach (var dbInfo in databaseInfo.Values)
            {
                dbInfo.Update();
                dbInfo.Save();

                if (!dbInfo.IsOnline)
                {
                    errors.Add(Languages.GetLanString(19519u).Replace("[XXX]", dbInfo.Name));
                }
                else if (dbInfo.SuspectTables.Count > 0)
                {
                    errors.Add(Languages.GetLanString(19516u).Replace("[XXX]", dbInfo.Name));
                }
            }


            RegistryUtil.WriteStringValue(RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR\\DatabaseMonitor", "LastUpdateUTC", DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss"));

            return true;
        }

        /// <summary>
        /// True means footage is recent enough: the procedure's ret column is above 0. No row gives
        /// false. A query exception is logged and gives true, so a database failure does not also
        /// raise a footage error.
        /// </summary>
        bool CheckRecordedFootage(int thresholdHours)
        {
            string cmd = "EXEC sp_check_footage @thresholdHours";
            try
            {
                using (SqlConnection con = DatabaseUtil.GetVigilDvrDB())
                using (SqlCommand command = new SqlCommand(cmd, con))
                {
                    command.Parameters.AddWithValue("@thresholdHours", thresholdHours);
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            return (DatabaseUtil.GetInt(reader, "ret") ?? 0) > 0;
                        }
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.ToString());
            }
            return true;
        }

        void CheckBackupDriveUsage(List<string> errors)
        {
            // A negative current root index is taken as the server writing to no primary video
            // path and is reported with two combined localized messages.
            if (serverContext.Settings.CurrentRootDataPathIndex < 0)
            {
                errors.Add(Languages.GetLanString(10848u) + "! " + Languages.GetLanString(13021u));
            }
        }

        void CheckForRunningService(string serviceName, List<string> errors)
        {
            // One error per stopped service, with the service name put in place of %s.
            if (!ServiceManager.IsServiceRunning(serviceName))
            {
                errors.Add(Languages.GetLanString(12457u).Replace("%s", serviceName));
            }
        }

        void CheckDuplicateAliasName(List<string> errors)
        {
            // A result above 0 means a duplicate was found. The message is filled with the local
            // alias name and MAC address.
            int result = VigilConnectUtil.CheckDuplicateAliasName(forceCheckAlias);
            if (result > 0)
            {
                errors.Add(Languages.GetLanString(18834u)
                    .Replace("[XXX]", VigilConnectUtil.GetAliasName())
                    .Replace("[YYY]", Registration.GetMacAddress())
                );
            }
            forceCheckAlias = false;
        }

        void CheckRebootCounter(List<string> errors)
        {
            // The reboot counter is checked only on systems flagged as Cpro, where five or more
            // recorded reboots raise an error.
            if (isCpro)
            {
                int rebootCounter = ReadIntValue(RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR", "RebootCounter", 0);
                if (rebootCounter >= 5)
                {
                    errors.Add(Languages.GetLanString(19754u));
                }
            }
        }

        /// <summary>
        /// Queries the recorder at most once a minute and repeats the cached error in between. In
        /// each state array, index 0 is skipped and a 0 byte marks an offline point, which is
        /// mapped to its device name. Names are merged without duplicates into one message. The
        /// result is stored in the registry on each query, and an audit entry and log line are
        /// written only when the message changes, whether it gains or clears.
        /// </summary>
        void CheckDIOHealth(List<string> errors)
        {
            if ((DateTime.UtcNow - lastDIOHealthCheck).TotalMinutes < 1)
            {
                //We don't have to do this very often
                if (!string.IsNullOrEmpty(lastDIOError))
                {
                    errors.Add(lastDIOError);
                }
                return;
            }

            lastDIOHealthCheck = DateTime.UtcNow;

            serverContext.Recorder.QueryDIOHealth(out object readState, out object writeState);

            byte[] inputs = readState as byte[];
            byte[] outputs = writeState as byte[];

            string offlineDevices = "";

            // Arrays of length 0 or 1 hold no device points, so no device can be reported offline.
            if (inputs.Length > 1 || outputs.Length > 1)
            {
                DIOSettings dioSettings = new DIOSettings();
                dioSettings.LoadSettings("Software\\ZENLELIX Tech\\Vigil DVR\\DIO");
                DIOInfo[] devices = dioSettings.GetDeviceList();
                Dictionary<string, bool> offline = new();

                // Example: devices with 4 and 8 inputs own input indexes 1–4 and 5–12. A 0 at
                // index 6 names the second device.
                for (int i = 1; i < inputs.Length; ++i)
                {
                    if (inputs[i] == 0)
                    {
                        string deviceName = GetDeviceNameFromInput(i, devices);
                        if (!string.IsNullOrEmpty(deviceName))
                        {
                            offline[deviceName] = true;
                        }
                    }
                }

                Dictionary<string, bool> offlineOutputs = new();
                for (int i = 1; i < outputs.Length; ++i)
                {
                    if (outputs[i] == 0)
                    {
                        string deviceName = GetDeviceNameFromOutput(i, devices);
                        if (!string.IsNullOrEmpty(deviceName))
                        {
                            offlineOutputs[deviceName] = true;
                        }
                    }
                }

                // Devices with both an input and an output offline appear only once, because the
                // names are dictionary keys.
                foreach (string deviceName in offlineOutputs.Keys)
                {
                    offline[deviceName] = true;
                }

                offlineDevices = string.Join(", ", offline.Keys);
            }

            string error = "";
            if (!string.IsNullOrEmpty(offlineDevices))
            {
                error = Languages.GetLanString(12898u).Replace("[XXX]", offlineDevices);
                errors.Add(error);
            }
            // Written every time the recorder is queried, including an empty string, so the
            // registry value clears when devices recover.
            RegistryUtil.WriteStringValue(RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR\\DIO", "DIOHealthError", error);
            if (lastDIOError != error)
            {
                lastDIOError = error;

                if (!string.IsNullOrEmpty(lastDIOError))
                {
                    AuditLog.AddEntry(
                        "DIO devices are in error",
                        ATLAUDITLib.eErrorLevel.atlALERTCRITICAL,
                        "ServerCriticalErrorChecker.CheckDIOHealth",
                        "",
                        0,
                        offlineDevices,
                        "",
                        false
                    );

                    Log.Warning("CheckDIOHealth: DIO devices are in error: " + offlineDevices);
                }
                else
                {
                    AuditLog.AddEntry(
                        "DIO devices are no longer in error",
                        ATLAUDITLib.eErrorLevel.atlNONE,
                        "ServerCriticalErrorChecker.CheckDIOHealth",
                        "",
                        0,
                        "",
                        "",
                        false
                    );

                    Log.Information("CheckDIOHealth: DIO devices are no longer in error");
                }
            }
        }

        private string GetDeviceNameFromInput(int input, DIOInfo[] devices)
        {
            // Inputs are numbered from 1 and handed out to devices in list order. An index beyond
            // every device's range returns an empty name, which the caller ignores.
            int inputIndex = 1;
            foreach (DIOInfo device in devices)
            {
                int lastInputIndex = inputIndex + device.NumInputs - 1;
                if (input >= inputIndex && input <= lastInputIndex)
                {
                    return device.DeviceName(device.DeviceType);
                }
                inputIndex = lastInputIndex + 1;
            }
            return "";
        }

        private string GetDeviceNameFromOutput(int input, DIOInfo[] devices)
        {
            // Outputs are numbered from 0 here. Devices with 2 and 4 outputs own indexes 0–1 and
            // 2–5.
            int inputIndex = 0;
            foreach (DIOInfo device in devices)
            {
                int lastInputIndex = inputIndex + device.NumOutputs - 1;
                if (input >= inputIndex && input <= lastInputIndex)
                {
                    return device.DeviceName(device.DeviceType);
                }
                inputIndex = lastInputIndex + 1;
            }
            return "";
        }

        void LogProcessPerformance()
        {
            // Tokens 1 and 2 of the CPU string are logged as Vigil and SQL CPU. The line is
            // written only if every value parses and is not negative. The next log time advances
            // even when nothing was logged, so bad readings are not retried every second.
            if (logProcessPerformanceEnabled && DateTime.UtcNow >= nextLogProcessPerformance)
            {
                int cpuVigil = 0;
                int cpuSql = 0;

                string[] cpuTokens = serverContext.GetCPUUsage().Split(',');
                if (cpuTokens.Length >= 3 &&
                    int.TryParse(cpuTokens[1], out cpuVigil) && cpuVigil >= 0 &&
                    int.TryParse(cpuTokens[2], out cpuSql) && cpuSql >= 0 &&
                    long.TryParse(serverContext.GetVigilPrivateBytes(), out long privateBytes) && privateBytes >= 0 &&
                    long.TryParse(serverContext.GetVigilVirtualBytes(), out long virtualBytes) && virtualBytes >= 0 &&
                    long.TryParse(serverContext.GetVigilHandleCount(), out long handles) && handles >= 0 &&
                    long.TryParse(serverContext.GetVigilThreadCount(), out long threads) && threads >= 0)
                {
                    // Private and virtual bytes are divided by 1024 to log whole kilobytes,
                    // rounding down.
                    Log.Information($"PERFORMANCE: CPU_VIGIL = {cpuVigil}, CPU_SQL = {cpuSql}, PRIVATE_KB = {privateBytes / 1024}, VIRTUAL_KB = {virtualBytes / 1024}, HANDLES = {handles}, THREADS = {threads}");
                }

                nextLogProcessPerformance = DateTime.UtcNow.AddSeconds(logProcessPerformanceIntervalSeconds);
            }
        }

        void LogNetworkConnections()
        {
            // Logs live, playback and other connection counts at most once per configured
            // interval, 60 seconds by default.
            if (logNetworkConnectionsEnabled && DateTime.UtcNow >= nextLogNetworkConnections)
            {
                serverContext.GetConsolidatedConnectionCount(out int live, out int playback, out int other);

                Log.Information($"NETWORK CONNECTIONS: LIVE = {live}, PLAYBACK = {playback}, OTHER = {other}");

                nextLogNetworkConnections = DateTime.UtcNow.AddSeconds(logNetworkConnectionsIntervalSeconds);
            }
        }
    }
}
