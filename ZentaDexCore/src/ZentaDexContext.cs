/*
 * Acts as the server's central runtime hub: it builds and tears down the capture, alarm, audio,
 * camera-control and diagnostics objects, and gives other components shared access to them and to
 * helper queries. Initialize must run before almost anything else works. It calls Terminate first,
 * builds the objects in dependency order, fills the list of periodic tasks, and sets Initialized
 * last. A host loop is expected to call Update repeatedly; Update runs every interval task and
 * returns how long to wait before the next call. Callbacks from the POS and remote-viewer layers
 * check Initialized or use the cached limits, so they are ignored until setup has finished.
 * lockObject guards the Initialized flag, sequence start/stop, and a few shared flags.
 * profilerLock and dataPortSessionInfoLock guard their own data separately.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ATLALARMSLib;
using ATLAUDITLib;
using ATLCAMERACONTROLLib;
using ATLVIGILLib;
using static ZentaDex.Core.Global;
using ZentaDex.Settings;
using ZentaDex.Core.ServerTasks;
using Vigil.PInvoke;
using ZentaDex.Core.Analytics.External;
using ZentaDex.Core.Licensing;
using ZentaDex.Core.Logging;
using ZentaDex.Core.MultipleCameras;
using ZentaDex.Core.Alarms;
using ZentaDex.Core.SystemHealth;
using ZentaDex.Core.Utils;
using ZentaDex.Core.VideoOutput;
using ZentaDex.Core.VigilServices;
using Registration = ZentaDex.Core.Licensing.Registration;
using System.Collections.Concurrent;
using ATLIPCAMERALib;
using Vigil.Localization;
using System.Xml;
using System.Net.NetworkInformation;
using ZentaDex.Core.IPCameras;

namespace ZentaDex.Core
{
    internal class ZentaDexContext
    {
        private AlarmManager alarmManager;
        /// <summary>
        /// Holds one running flag per monitor index, 0 through 8. It is written only by
        /// StartStopSequence and read through SequenceRunning.
        /// </summary>
        private readonly bool[] m_gbSequenceRunning = new bool[9];
        /// <summary>
        /// Rebuilt on every Initialize and driven only by Update. Each task keeps its own interval
        /// and time to its next run.
        /// </summary>
        private readonly List<IntervalTask> intervalTasks = new List<IntervalTask>();
        /// <summary>
        /// Shared by Initialized, Terminate, StartStopSequence, AudioScheduleNeedsReload and
        /// TemperatureErrorDrives. Monitor locks are reentrant, so Terminate can read Initialized
        /// while it already holds this lock.
        /// </summary>
        private readonly object lockObject = new object();
        private bool initialized;
        private ServerCriticalErrorChecker serverCriticalErrorChecker;
        private bool audioScheduleNeedsReload;
        private Profiler profiler;
        private readonly object profilerLock = new object();
        private readonly object dataPortSessionInfoLock = new object();
        /// <summary>
        /// Maps a data port number to the latest session list stored for it. A new list replaces
        /// the old one for that port; lists are not merged.
        /// </summary>
        private readonly Dictionary<int, List<SessionInfo>> dataPortSessionInfo = new Dictionary<int, List<SessionInfo>>();
        /// <summary>
        /// These connection limits are copied from Settings in Initialize. The connection-request
        /// callback compares against these copies, so a later change in Settings has no effect
        /// until the next Initialize.
        /// </summary>
        private int maxLive;
        private int maxPlayback;
        private int maxDefaultConnections;

        #region Properties

        public Master Master { get; private set; }
        public Recorder Recorder { get; private set; }
        public RemoteFileViewer RemoteViewer { get; private set; }
        public AudioRecorder AudioRecorder { get; private set; }
        public ATLPOSLib.POS POS { get; private set; }
        public ATLSYSTEMLib.System SystemInfo { get; private set; }
        public VigilConnect VigilConnect { get; private set; }
        public ATLVIGILLib.Settings Settings { get; private set; } = new ATLVIGILLib.Settings();
        public Logger Logger { get; private set; }
        public ExternalAnalytics ExternalAnalytics { get; private set; }
        public AnalogOutMultiplexer AnalogOutMultiplexer { get; private set; }
        public AnalogSequencer AnalogSequence { get; private set; }
        public MultiViewsManager MultiViewsManager { get; private set; }
        public CameraControl CameraControl { get; private set; }
        public AlarmHandler AlarmHandler { get; private set; }
        public IPCameraDiagnostics IPCamDiagnostics { get; private set; }

        public int CameraCount { get; private set; }
        public bool IsReviewStation { get; private set; }
        public eLanlanexBoard BoardType { get; private set; }
        public DateTime UpSince { get; private set; }
        /// <summary>
        /// This is a plain auto-property with no lock, unlike the flags guarded by lockObject.
        /// </summary>
        public bool TimeWasSyncedFromVCMWithinLastThreeMinutes { get; set; }

        public int POSAlarmWindowHwnd
        {
            // This getter returns 0 in every case.
            get { return 0; }
        }

        public bool SequenceRunning(int nMon)
        {
            // Any monitor index outside 0..8 reports false and does not throw.
            if ((nMon >= 0) && (nMon < m_gbSequenceRunning.Length))
                return m_gbSequenceRunning[nMon];
            return false;
        }

        public bool IsHIK
        {
            // Reads Master directly, so it can only be used after Initialize has created Master.
            get { return Master.DVRBoard == eLanlanexBoard.DVR_D_HIKAIRV100; }
        }

        public bool IsCpro
        {
            get { return Master.DVRBoard == eLanlanexBoard.DVR_D_HIKAIRV100_COMBO || Master.DVRBoard == eLanlanexBoard.DVR_D_HIKAIRV100_COMBO_SC; }
        }

        public bool IsCAPBoard
        {
            get
            {
                if (BoardType == eLanlanexBoard.CAP_D)
                    return true;
                else
                    return false;
            }
        }

        public Version ServerVersion
        {
            get
            {
                // Reads the version of the assembly that contains this code, at the moment of the
                // call.
                return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            }
        }

        public string ServerVersionString
        {
            get { return $"{ServerVersion.Major}.{ServerVersion.Minor:00}.{ServerVersion.Revision:0000}"; }
        }

        // Thread-safe property so we can tell when server is initialized and can accept connections from other threads
        public bool Initialized
        {
            get { lock (lockObject) return initialized; }
            private set { lock (lockObject) initialized = value; }
        }

        public bool ShuttingDown { get; set; }

        // port names need to be in sync with data port strings in commLib.cs
        private readonly Dictionary<string, int> localPorts = new Dictionary<string, int>();

        #endregion Properties

        #region Construction

        public ZentaDexContext()
        {
            // The handler is registered once, at construction, so it outlives any
            // Terminate/Initialize cycle. The Initialized check inside the handler drops messages
            // that arrive while the context is not set up.
            ATLPOSLib.POS.RegisterMessageReceived(PosAlarmMsgWindow_MessageReceived);
        }

        private void PosAlarmMsgWindow_MessageReceived(int nRelay, bool pulsed)
        {
            // A relay number of 0 or less is ignored, so only one-based relay numbers reach
            // SetDigitalOutput.
            if (Initialized && nRelay > 0)
            {
                // For example, relay 1 maps to output index 0. SetDigitalOutput then range-checks
                // the index against Recorder.DigitalOutputs.
                int index = nRelay - 1;      // relay numbers sent from POS are one based so translate

                // do not disable alarms - the POS objects originating the relay messages do that so that the relay mask can be adhered to
                SetDigitalOutput(index, true, eDOTriggerMode.E_LOCAL_TRIGGER_POS, pulsed);
            }
        }

        #endregion Construction

        #region Operations

        public void Initialize()
        {
            // Calling Terminate first lets Initialize be called again. Any previous instance graph
            // is shut down before new objects are built. On a first call, Terminate returns at
            // once because Initialized is false.
            Terminate();

            ServiceManager.StartVigilServices();

            // temporary, until settings are all moved to one spot
            localPorts["Data"] = Settings.IPPortData;
            // These port numbers, together with Data above, are the set
            // GetConsolidatedConnectionCount matches established sockets against. The key names
            // must match the lookups in that method.
            localPorts["Live"] = Settings.IPPortLive;
            localPorts["Playback"] = Settings.IPPortPlayback;
            localPorts["CameraControl"] = Settings.IPPortCameraControl;
            localPorts["HTTP"] = Settings.IPPortHTTP;
            localPorts["Diagnostic"] = Settings.IPPortDiagnostic;

            maxLive = Settings.MaxLive;
            maxPlayback = Settings.MaxPlayback;
            maxDefaultConnections = Settings.MaxDefaultConnections;

            // Registration runs before Master is created. It uses the MAC address as the serial
            // that is matched against the serialnumber attributes in the online response.
            CheckAutoRegistration(Registration.GetMacAddress());

            Master = new Master();
            Master.IsV250AnalogUtilityRunning = V250Util.IsV250AnalogUtilityRunning;
            // InitializeMaster throws if the Master layer refuses initialization. In that case
            // Initialize stops here: Initialized stays false and the later objects are never
            // built.
            InitializeMaster();

            Recorder = new Recorder();

            AlarmHandler = new AlarmHandler(this);
            // The alarm handler is started before the subscription below, so alarms raised by the
            // Recorder's manager always find a running queue consumer.
            AlarmHandler.Start();

            // The alarm manager is owned by the Recorder. The reference and event subscription are
            // kept so Terminate can unsubscribe before dropping it.
            alarmManager = Recorder.AlarmManager;
            alarmManager.AlarmGenerated += AlarmManager_AlarmGenerated;

            AudioRecorder = new AudioRecorder();

            POS = new ATLPOSLib.POS();
            // Profiler creation goes through RestartProfiler so that it happens under
            // profilerLock.
            RestartProfiler();
            SystemInfo = new ATLSYSTEMLib.System();
            VigilConnect = new VigilConnect();
            Logger = new Logger();
            ExternalAnalytics = new ExternalAnalytics(this);
            AnalogOutMultiplexer = new AnalogOutMultiplexer(this);
            AnalogSequence = new AnalogSequencer();
            MultiViewsManager = new MultiViewsManager(this);
            CameraControl = new CameraControl();
            CameraControl.GetCameraControlDisplayNames();
            RemoteViewer = new RemoteFileViewer();
            // From this point on, VigilDaemon_ConnectionRequest decides whether new daemon
            // connections are accepted. It relies on localPorts and the limits filled in above.
            RemoteViewer.RegisterConnectionRequestCallback(VigilDaemon_ConnectionRequest);
            
            serverCriticalErrorChecker = new ServerCriticalErrorChecker(this);
            serverCriticalErrorChecker.Start();

            IPCamDiagnostics = new IPCameraDiagnostics(this);
            // The diagnostics collector started here is stopped in Terminate before Recorder and
            // Master are released.
            IPCamDiagnostics.StartDataCollector();

            BoardType = Master.DVRBoard;
            // These values are cached from Master so later reads do not need to go back to it.
            // BoardType feeds IsCAPBoard.
            CameraCount = Master.CameraCount;     // only available after Master has been initialized
            // The registry string is upper-cased before comparison, so the match is
            // case-insensitive. A missing value reads as empty and gives false.
            IsReviewStation = RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, "Software\\ZenleBex\\Vigil DVR", "HardwareDeviceDriver", "", RegistryView.Registry32).ToUpper() == "REVIEWSTATION";

            UpSince = DateTime.Now;

            // The server tasks, run by the update loop through Update.
            intervalTasks.Clear();
            // Each task gets its own period, ranging from 1 second to 1 minute. Update computes
            // the loop delay from the smallest remaining time among them.
            intervalTasks.Add(new AdvancedReportingTask(TimeSpan.FromMinutes(1), this));
            intervalTasks.Add(new AlarmSequencerTask(TimeSpan.FromSeconds(2), this));
            intervalTasks.Add(new AudioScheduleTask(TimeSpan.FromSeconds(10), this));
            intervalTasks.Add(new AudioSequenceTask(TimeSpan.FromSeconds(1), this));
            intervalTasks.Add(new AutoAckAlarmTask(TimeSpan.FromSeconds(1), this));
            intervalTasks.Add(new AutoRestartAlarmPTZTask(TimeSpan.FromSeconds(5), this));
            intervalTasks.Add(new AutoRestartPTZTask(TimeSpan.FromSeconds(10), this));
            intervalTasks.Add(new CheckHardDrivesTask(TimeSpan.FromMinutes(1), this));
            intervalTasks.Add(new ExternalAnalyticsTask(TimeSpan.FromMinutes(1), this));
            intervalTasks.Add(new InvalidLoginCleanupTask(TimeSpan.FromMinutes(1)));
            intervalTasks.Add(new RegistrationCheckTask(TimeSpan.FromMinutes(1), this));
            intervalTasks.Add(new ScheduledArchiveTask(TimeSpan.FromMinutes(1)));
            intervalTasks.Add(new ScheduledRebootTask(TimeSpan.FromMinutes(1), this));
            intervalTasks.Add(new ThreadStallTask(TimeSpan.FromSeconds(10), this));
            intervalTasks.Add(new TimeSyncTask(TimeSpan.FromSeconds(60)));
            intervalTasks.Add(new WatchdogTask(TimeSpan.FromSeconds(5), this));

            // The flag is set only after every object and task exists. Other threads that check
            // Initialized therefore never see a half-built context.
            Initialized = true;
        }

        private void AlarmManager_AlarmGenerated(Alarm oAlarm)
        {
            // Null alarms are dropped; only real alarms are queued to the alarm handler.
            if (oAlarm != null)
            {
                AlarmHandler.QueueAlarm(oAlarm);
            }
        }

        private void VigilDaemon_ConnectionRequest(
            EnumIPDaemon eType,
            string sAddress,
            out bool pbAllowConnection)
        {
            // this determines whether VigilDaemon should accept a new connection
            GetConsolidatedConnectionCount(out int live, out int playback, out int other);

            switch (eType)
            {
                case EnumIPDaemon.E_IPDAEMON_LIVE:
                    // The comparison is <=. With maxLive 4 and 4 live sockets already counted, the
                    // request is still allowed; with 5, it is refused.
                    pbAllowConnection = (live <= maxLive);
                    break;

                case EnumIPDaemon.E_IPDAEMON_PLAYBACK:
                    pbAllowConnection = (playback <= maxPlayback);
                    break;

                default:
                    pbAllowConnection = (other <= maxDefaultConnections);
                    break;
            }
        }

        public void Terminate()
        {
            // The whole teardown runs under lockObject, so it cannot interleave with
            // StartStopSequence. Nothing is released when Initialize never completed.
            lock (lockObject)
            {
                if (!Initialized)
                    return;

                // The error checker is stopped first so it no longer runs against objects that are
                // about to be released.
                serverCriticalErrorChecker.Stop();

                // The callback is reset before the viewer reference is dropped, so connection
                // requests no longer reach this context.
                RemoteViewer.ResetConnectionRequestCallback();
                RemoteViewer = null;

                CameraControl = null;
                MultiViewsManager = null;
                AnalogSequence = null;
                AnalogOutMultiplexer = null;
                ExternalAnalytics = null;
                Logger = null;
                VigilConnect = null;
                SystemInfo = null;

                // The profiler is cleared under its own lock, so the Get* profiler readers return
                // empty strings from now on.
                lock (profilerLock)
                {
                    profiler = null;
                }

                POS = null;
                AudioRecorder = null;

                // Unsubscribing before the alarm handler is stopped prevents new alarms from being
                // queued into a handler that is shutting down.
                alarmManager.AlarmGenerated -= AlarmManager_AlarmGenerated;
                alarmManager = null;

                AlarmHandler.Stop();
                AlarmHandler.Dispose();
                AlarmHandler = null;

                IPCamDiagnostics.StopDataCollector();
                IPCamDiagnostics = null;

                Recorder = null;

                // Master is shut down last, after every object that may use it has been released.
                Master.Shutdown(true);
                Master = null;

                Initialized = false;
            }
        }

        /// <summary>
        /// StopCapture runs first, so a second call restarts capture instead of stacking it.
        /// Channels 0 through Settings.Cameras minus 1 are then activated.
        /// </summary>
        public void StartCapture()
        {
            StopCapture();

            Recorder.StartRecorder();

            for (int i = 0; i < Settings.Cameras; i++)
            {
                Recorder.ChannelActive(i, true);
            }

            AudioRecorder.StartRecorder(IntPtr.Zero);
        }

        public void StopCapture()
        {
            if (!Initialized)
                return;

            // Shutdown order: external analytics devices, the analog out multiplexer, per-monitor
            // sequences, then audio, then the recorder.
            ExternalAnalytics.StopAllDevices();

            AnalogOutMultiplexer.StartStopAnalogOutMultiplexer(false);

            // Every monitor up to Master.MaxMonitors is stopped, whether or not its sequence was
            // running.
            for (int i = 0; i < Master.MaxMonitors; i++)
                StartStopSequence(i, false);

            AudioRecorder.StopRecorder();

            Recorder.StopRecorder();
        }

        public int GetConsolidatedConnectionCount(out int live, out int playback, out int other)
        {
            live = playback = other = 0;
            // Makes up to three attempts. Each attempt resets the counters, and the first attempt
            // that completes without an exception returns its total.
            for (int x = 0; x < 3; x++)
            {
                live = playback = other = 0;
                int count = 0;
                try
                {
                    TcpConnectionInformation[] rgTcpInfo = System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections();
                    for (int i = 0; i < rgTcpInfo.Length; i++)
                    {
                        TcpConnectionInformation info = rgTcpInfo[i];
                        if (info.State == TcpState.Established)
                        {
                            // check if any sockets are connected to our listen port
                            if (localPorts.ContainsValue(info.LocalEndPoint.Port))
                            {
                                if (info.LocalEndPoint.Port == localPorts["Live"])
                                    ++live;
                                else if (info.LocalEndPoint.Port == localPorts["Playback"])
                                    ++playback;
                                else
                                    ++other;

                                // The returned total is the sum of live, playback and other.
                                ++count;
                            }
                        }
                    }
                    return count;
                }
                catch (Exception ex)
                {
                    // Log the error and try again
                    Serilog.Log.Error(ex.ToString());
                }
            }

            // This is reached only when all three attempts threw. It writes an event log error and
            // returns 0 as the total.
            AppEventLog.LogError("Failed to determine consolidated network connection count.", true);
            return 0;
        }

        private void InitializeMaster()
        {
            // Determine whether the Master dll has already been initialized by another instance of the ZentaDex.
            //  Master.GetVersion(param) rejects the call if already initialized - that's the only way to check at this point.
            string version = Master.GetVersion(0).ToString();
            using System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
            // The version text is hashed with MD5, and the first four bytes of the hash are read
            // as an int cookie. As the comment above says, a nonzero result from GetVersion with
            // this cookie means this is the first initialization; zero leads to the exception.
            int cookie = BitConverter.ToInt32(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(version)), 0);

            if (Master.GetVersion(cookie) != 0)
            {
                // first startup of this instance
                Master.Initialize();
            }
            else
            {
                // the master dll has already been initialized by another process on this host or another host
                throw new Exception("Unable to initialize Master");
            }
        }

        public bool IsDisableComplexPassword
        {
            get
            {
                // A missing registry value gives false, so complex passwords stay enforced by
                // default.
                return RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, "Software\\ZenleBex\\Vigil DVR", "DisableComplexPassword", false, RegistryView.Registry32);
            }
        }

        public bool IsCameraActive(eCameraStatus status)
        {
            // Only the active and motion statuses count as active.
            return (status == eCameraStatus.E_CAMERA_STATUS_ACTIVE || status == eCameraStatus.E_CAMERA_STATUS_MOTION);
        }

        public string GetAudioDeviceName(tagAudioSource eType)
        {
            switch (eType)
            {
                case tagAudioSource.E_AUDIOSOURCE_V500PRO:
                    return "Pro Series";    // leave these untranslated to match VA

                case tagAudioSource.E_AUDIOSOURCE_SOUNDCARD:
                    return "Soundcard";

                case tagAudioSource.E_AUDIOSOURCE_IP:
                    return "IP Audio";      // leave these untranslated to match VA

                case tagAudioSource.E_AUDIOSOURCE_V250V500:
                    return "V250/V500 Hybrid";

                case tagAudioSource.E_AUDIOSOURCE_1000HD:
                    return "4000 Series";
            }

            // Any source not listed returns an empty string.
            return "";
        }

        public string GetIPAudioName(EnumIPAudioType eType)
        {
            // Only the description array is used; the second out value is discarded.
            new IPCam().GetIPAudioTypes(out var oDescription, out var _);

            Array array = (Array)oDescription;
            // The enum value is used directly as an array index and checked against the array's
            // real bounds. Out-of-range values return an empty string instead of throwing.
            if ((int)eType >= array.GetLowerBound(0) && (int)eType <= array.GetUpperBound(0))
                return (string)array.GetValue((int)eType);

            return "";
        }

        // Get description of an audio settings block.  stSettings.eSource determines which
        // subordinate properties are used.
        public string AudioDescription(tagAudioSettings stSettings)
        {
            // This name is kept only in the channel-based branches. For example, a Pro Series
            // source with nSubChannel 0 becomes the localized Channel text, then "1@Pro Series".
            // The channel shown is one-based.
            string sourceName = GetAudioDeviceName(stSettings.eSource);
            switch (stSettings.eSource)
            {
                case tagAudioSource.E_AUDIOSOURCE_V500PRO:
                case tagAudioSource.E_AUDIOSOURCE_V250V500:
                case tagAudioSource.E_AUDIOSOURCE_1000HD:
                    sourceName = Languages.GetLanString(11972) + (stSettings.nSubChannel + 1) + "@" + sourceName; // Channel
                    break;
                case tagAudioSource.E_AUDIOSOURCE_SOUNDCARD:
                    // nSubChannel 0 selects the Mic Input text; any other value selects Line
                    // Input. It is then joined with "@" and the device description.
                    sourceName = (stSettings.nSubChannel == 0 ? Languages.GetLanString(11465) : Languages.GetLanString(11464)) + "@" +   // Mic Input or Line Input
                                 stSettings.bstrDeviceDesc;
                    break;
                case tagAudioSource.E_AUDIOSOURCE_IP:
                    // The IP audio type name comes from the table lookup in GetIPAudioName and is
                    // joined with "@" and the source IP.
                    sourceName = GetIPAudioName((EnumIPAudioType)stSettings.eIPAudioType) + "@" + stSettings.bstrIP;
                    break;
                default:
                    sourceName = Languages.GetLanString(10095);     // Default audio device
                    break;
            }

            return sourceName;
        }

        public bool IsVPOSEnabled()
        {
            // A review station counts as enabled without checking whether the module is
            // registered.
            return IsReviewStation || Registration.CheckModuleRegistration("VPOS");
        }

        public bool SetDigitalOutput(int nRelay, bool bSet, eDOTriggerMode eMode, bool bPulse, string sRemoteHost = "", string sUsername = "")
        {
            // Initialized is tested first. Because of short-circuit evaluation, Recorder is only
            // read when it exists. Indexes outside 0 to DigitalOutputs minus 1 return false
            // without touching hardware.
            if (Initialized && (nRelay >= 0 && nRelay < Recorder.DigitalOutputs))
            {
                Recorder.SetDO(nRelay, bSet, eMode, bPulse, sRemoteHost, sUsername);
                return true;
            }
            return false;
        }

        public void LogServerItem(string sItem, string sIP)
        {
            if (Initialized && Settings.EnableLogging)
            {
                if (!string.IsNullOrEmpty(sItem))
                {
                    // Each entry is prefixed with a local time stamp in yyyy-MM-dd HH:mm:ss form.
                    // Empty items are skipped.
                    Logger.LogItem(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " - " + sItem, sIP);
                }
            }
        }

        public bool IsMuxChannel(int nMon)
        {
            // Monitor 0 is never a mux channel. Initialized is checked before IsCpro and IsHIK
            // read Master.
            return (Initialized && ((IsCpro || IsHIK) && nMon > 0));
        }

        public void StartStopSequence(int nMonitor, bool bStart)
        {
            lock (lockObject)
            {
                // Runs under lockObject, so a start or stop cannot overlap Terminate.
                if (!Initialized || nMonitor < 0) return;

                // A start request for a monitor with no sequence cameras takes the else branch. It
                // stops that monitor's sequence and clears its running flag.
                if (bStart && Settings.SequenceCameraCount[nMonitor] > 0)
                {
                    if (nMonitor > 0 || IsCAPBoard)
                        AnalogSequence.StartSequence(nMonitor, 0); // Sequence on relay mon should be always Mux: Review Bulk #B-03699
                    else
                        AnalogSequence.StartSequence(nMonitor, 0);
                    m_gbSequenceRunning[nMonitor] = true;
                }
                else
                {
                    AnalogSequence.StopSequence(nMonitor);
                    m_gbSequenceRunning[nMonitor] = false;
                }
            }
        }

        public bool IsDigitalPTZ(int camByZero)
        {
            // The types array is read one-based: camera camByZero uses entry camByZero+1, and
            // entry 0 is never checked. Testing camByZero against the upper bound keeps
            // camByZero+1 in range. For example, with upper bound 16, camera 15 reads entry 16,
            // and camera 16 returns false.
            int[] types = Settings.CameraControlTypes;
            return ((camByZero >= 0) &&
                (camByZero < types.GetUpperBound(0)) &&
                ((types[camByZero + 1] == 37) || (types[camByZero + 1] == 0)));
        }

        // Source can be set from anywhere (ideally a string defined in Language.xml for multi-lingual support).
        public void RebootSystem(string source, string username, string loginSessionId, bool isFromRelayServer)
        {
            // Each non-empty input adds one labelled part. The parts are joined with ", " into the
            // audit entry detail.
            List<string> reasons = new List<string>();

            if (isFromRelayServer)
                reasons.Add("VIGIL Connect");

            if (!string.IsNullOrEmpty(source))
                reasons.Add("Source: " + source);

            if (!string.IsNullOrEmpty(username))
                reasons.Add("User: " + username);

            if (!string.IsNullOrEmpty(loginSessionId))
                reasons.Add("Session ID: " + loginSessionId);

            // The audit entry is written before the reboot check, so it is logged even when no
            // reboot follows.
            AuditLog.AddEntry(Languages.GetLanString(10507), eErrorLevel.EL_Information, "ZentaDexMain::RebootSystem", string.Join(", ", reasons));     // System Reboot Requested

            // The reboot goes ahead only when the registry value is missing or empty. When it
            // holds a path, the request ends at the audit entry.
            if (string.IsNullOrEmpty(RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, "Software\\ZenleBex\\Vigil DVR", "DevelopmentAppPath", "", RegistryView.Registry32)))
            {
                // Use the ServerRebooter to handle the reboot, because ZentaDex can be
                //  restarting in response to a request from VigilClient.  Assumes ServerRebootService is already registered.
                ServerRebooter.Reboot();
            }
        }

        /// <summary>
        /// Runs every task and returns the smallest TimeToNextRun among them. For example,
        /// remaining times of 2 s and 10 s give 2 s.
        /// </summary>
        public TimeSpan Update()
        {
            TimeSpan? delay = null;
            foreach (IntervalTask task in intervalTasks)
            {
                task.Update();
                // On the first task delay is null, so it always takes that task's time. After
                // that, only a smaller time replaces it.
                if ((delay == null || delay > task.TimeToNextRun))
                {
                    delay = task.TimeToNextRun;
                }
            }

            // A task that is overdue has a negative remaining time. This is clamped to zero so the
            // caller runs the next update at once.
            if (delay.HasValue && delay.Value < TimeSpan.Zero)
            {
                return TimeSpan.Zero;
            }

            // The one-minute fallback applies only when the task list is empty, as it is before
            // Initialize.
            return delay ?? TimeSpan.FromMinutes(1);
        }

        public bool AudioScheduleNeedsReload
        {
            get { lock (lockObject) return audioScheduleNeedsReload; }
            // The reload flag is read and written under lockObject, so tasks and request threads
            // can set and clear it across threads.
            set { lock (lockObject) audioScheduleNeedsReload = value; }
        }

        private List<HardDrive> temperatureErrorDrives = new List<HardDrive>();

        public List<HardDrive> TemperatureErrorDrives
        {
            // The lock covers only swapping the list reference. Callers get the shared list
            // itself, not a copy.
            get { lock (lockObject) return temperatureErrorDrives; }
            set { lock (lockObject) temperatureErrorDrives = value; }
        }

        public List<string> ServerCriticalErrors
        {
            get { return serverCriticalErrorChecker.CriticalErrors; }
        }

        /// <summary>
        /// Checks the online registration service for any modules that should be autoregistered.
        /// </summary>
        private void CheckAutoRegistration(string serial)
        {
            //is UpdateRegKeysInterval disabled?
            if (!RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, "Software\\ZenleBex\\Vigil DVR", "UpdateRegKeysInterval", true, RegistryView.Registry32))
                return;

            // This point is reached only when the UpdateRegKeysInterval registry value is true or
            // missing, since it defaults to true.
            Serilog.Log.Information("Checking Auto Registration...");

            // Holds the last audit message written, so the final log line can include it. It stays
            // empty when every step succeeded quietly.
            string lastAuditLog = "";
            try
            {
                var WebLoader = new Vigil.Registration.WebReg.WebRegistrationImplement();
                var returnResult = WebLoader.FetchHtmlXmlOnline(serial);


                XmlDocument doc = new XmlDocument();
                doc.LoadXml(returnResult);
                // A response whose root contains a dvrinfo node is treated as invalid. One audit
                // entry is written and no module is registered.
                if (doc.DocumentElement.SelectSingleNode("dvrinfo") != null)
                {
                    lastAuditLog = Languages.GetLanString(17146);   // Invalid XML
                    AuditLog.AddEntry(lastAuditLog, eErrorLevel.EL_Alarm, "Auto Update Register Keys");
                    return;
                }

                bool bFoundSerial = false;
                foreach (XmlNode dvrNode in doc.DocumentElement.SelectNodes("dvr"))
                {
                    // The serial match ignores case. The break after this block means only the
                    // first matching dvr node is processed.
                    if (dvrNode.Attributes["serialnumber"].Value.ToLower() == serial.ToLower())
                    {
                        bFoundSerial = true;
                        List<string> RegisterFails = new List<string>();      // only show message on specific failure
                        foreach (XmlNode moduleID in dvrNode.SelectNodes("moduleID"))
                        {
                            // The permission check is repeated for each module. The first refusal
                            // ends the module loop, but failures collected so far are still
                            // reported below.
                            if (!Registration.IsAllowedToRegister())
                            {
                                lastAuditLog = Languages.GetLanString(11134);  // HostID mismatch, license ignored
                                AuditLog.AddEntry(lastAuditLog, eErrorLevel.EL_Alarm, "Auto Update Register Keys");
                                break;
                            }

                            string sResult = moduleID.Attributes["key"].Value;
                            int nVigilId;
                            // A non-numeric id leaves the value at 0, and that value is passed to
                            // Register or Unregister.
                            int.TryParse(moduleID.Attributes["id"].Value, out nVigilId);

                            int.TryParse(moduleID.Attributes["licenselimit"].Value, out var maxMultiviewer);
                            // licenselimit will be the max multiviewers count for 'VIGIL Multi-Viewer' module
                            if (maxMultiviewer > 0)
                            {
                                if (!Registration.Register(nVigilId, sResult))
                                {
                                    RegisterFails.Add(moduleID.Attributes["modulename"].Value);
                                }
                            }
                            else
                            {
                                Registration.Unregister(nVigilId);
                            }
                        }

                        if (RegisterFails.Count > 0)
                        {
                            var lanMsg = Languages.GetLanString(10388);             // [XXX] Registration Failed
                            // The message has the localized failure text, then the Unauthorized
                            // Modules heading, then the names of the failed modules joined with
                            // padding.
                            lastAuditLog = lanMsg.Replace("[XXX]", "belbeTec Inc.") + Environment.NewLine + Environment.NewLine +
                                            Languages.GetLanString(17142) + Environment.NewLine +    // Unauthorized Modules:
                                            "        " + string.Join("        " + Environment.NewLine, RegisterFails);
                            AuditLog.AddEntry(lastAuditLog, eErrorLevel.EL_Alarm, "Auto Update Register Keys");
                        }
                        break;
                    }
                }

                // This is reached when no dvr node carried this serial. The serial is placed into
                // the localized not-registered message.
                if (!bFoundSerial)
                {
                    // S/N [XXX] is not registered.
                    var lanMsg = Languages.GetLanString(18663);
                    lastAuditLog = lanMsg.Replace("[XXX]", serial);
                    AuditLog.AddEntry(lastAuditLog, eErrorLevel.EL_Alarm, "Auto Update Register Keys");
                }

            }
            catch (Exception ex)
            {
                // Any failure lands here, including network errors, malformed XML, or a missing
                // attribute (whose null value throws on .Value). It becomes one warning log plus
                // one audit entry.
                Serilog.Log.Warning(ex.ToString());
                lastAuditLog = Languages.GetLanString(18661);       // Failed to retrieve registration info
                AuditLog.AddEntry(lastAuditLog, eErrorLevel.EL_Alarm, "Auto Update Register Keys");
            }

            if (!string.IsNullOrEmpty(lastAuditLog))
            {
                Serilog.Log.Information("Checking Auto Registration finished with message: " + lastAuditLog);
            }
            else
            {
                Serilog.Log.Information("Checking Auto Registration finished.");
            }
        }

        public void RestartProfiler()
        {
            lock (profilerLock)
            {
                Serilog.Log.Information("Restarting Profiler");
                try
                {
                    if (profiler != null)
                    {
                        // FinalReleaseComObject drops all runtime references to the COM profiler.
                        // Even if the release throws, a new profiler is still created below.
                        System.Runtime.InteropServices.Marshal.FinalReleaseComObject(profiler);
                        profiler = null;
                    }
                }
                catch (Exception e)
                {
                    Serilog.Log.Error($"Failed to release profiler: {e}");
                }

                profiler = new Profiler();
            }
        }

        public string GetCPUUsage()
        {
            lock (profilerLock)
            {
                // Each of these readers returns an empty string while no profiler exists, for
                // example after Terminate.
                return profiler?.CPU ?? "";
            }
        }

        public string GetMemUsage()
        {
            lock (profilerLock)
            {
                return profiler?.MemUsage ?? "";
            }
        }

        public string GetMemTotal()
        {
            lock (profilerLock)
            {
                return profiler?.MemTotal ?? "";
            }
        }

        public string GetVigilPrivateBytes()
        {
            lock (profilerLock)
            {
                return profiler?.VigilPrivateBytes ?? "";
            }
        }

        public string GetVigilVirtualBytes()
        {
            lock (profilerLock)
            {
                return profiler?.VigilVirtualBytes ?? "";
            }
        }

        public string GetVigilHandleCount()
        {
            lock (profilerLock)
            {
                return profiler?.VigilHandleCount ?? "";
            }
        }

        public string GetVigilThreadCount()
        {
            lock (profilerLock)
            {
                return profiler?.VigilThreadCount ?? "";
            }
        }

        public void SetDataPortSessionInfo(int port, List<SessionInfo> sessionInfo)
        {
            lock (dataPortSessionInfoLock)
            {
                // Stores the caller's list reference, replacing any earlier list for the same
                // port.
                dataPortSessionInfo[port] = sessionInfo;
            }
        }

        public List<SessionInfo> GetDataPortSessionInfo(int port)
        {
            lock (dataPortSessionInfoLock)
            {
                if (dataPortSessionInfo.ContainsKey(port))
                {
                    // Returns a shallow copy, so callers can enumerate it outside the lock. Ports
                    // that were never set return null, not an empty list.
                    return new List<SessionInfo>(dataPortSessionInfo[port]);
                }
            }

            return null;
        }

        #endregion Operations
    }
}
