/*
 * Backs the Server tab of the settings window view model: general options, reboot, security,
 * per-monitor sequences, the connect alias and forced port, COM port options and offsite backup,
 * plus the checks run before a save. InitializeServerSettings sets RefreshingUI, builds the
 * sequence monitor list, the forced port list and the COM port selection, then clears the flag and
 * refreshes. Most properties write straight to ServerSettingsRoot and call SetDirty; those that
 * other controls depend on also raise their own name. Each field validator trims or checks values,
 * prompts on the first problem, switches to the tab that holds it and returns false;
 * ValidateLastSettingsChangeTime instead asks whether to overwrite.
 */
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Vigil.Avalonia;
using Vigil.Localization;
using ZentaDex.Settings.Configuration.COMPorts;
using ZentaDex.Settings.Configuration.ServerSettings;
using ZentaDex.Settings.Support;

namespace ZentaDex.Settings.UI.ViewModels
{
    /// <summary>
    /// The Server tab (with its COM ports, sequences and VIGIL Connect pages) and the checks
    /// SaveSettings runs before sending the settings.
    /// </summary>
    public partial class SettingsWindowViewModel
    {
        /// <summary>
        /// Read on each use through settings, so it always follows the current settings object.
        /// </summary>
        private ZentaDexSettingsRoot ServerSettingsRoot => settings.ServerSettings;

        /// <summary>True while the UI is being filled from settings, so setters don't count it as an edit.</summary>
        private bool RefreshingUI { get; set; }

        /// <summary>Set when audio channels were added, removed, moved or renamed since the last save.</summary>
        private bool AudioRecordingDevicesDirty { get; set; }

        /// <summary>
        /// True when the VIGIL Connect settings differ from those last loaded or saved; setting it
        /// false takes the current settings as that baseline.
        /// </summary>
        private bool VigilConnectSettingsDirty
        {
            // Compares JSON snapshots, so an edit that is later undone counts as unchanged.
            get => ServerSettingsRoot.VigilConnectSettings.ToJson() != originalVigilConnectSettings;
            set => originalVigilConnectSettings = value ? "" : ServerSettingsRoot.VigilConnectSettings.ToJson();
        }

        public string ServerSerialNumber => caps.SerialNumber;

        private void InitializeServerSettings()
        {
            // Set so setters fired by the bound controls while their lists are cleared and
            // refilled store nothing.
            RefreshingUI = true;

            // Hik boards don't sequence monitor 0 and number their monitors from it.
            bool hik = Hardware.IsHikCard(caps.BoardTypeID);
            sequenceMonitorItems.Clear();
            // Monitors are listed in monitor order and named from 1. On a board for which
            // IsHikCard is true, monitor 0 is skipped and the number is shown unchanged: monitors
            // 0, 1 and 2 show as Monitor 1, 2 and 3 normally, but only 1 and 2 appear on such a
            // board.
            foreach (VigilSequenceSettings seq in ServerSettingsRoot.SequenceSettings.OrderBy(s => s.Monitor))
            {
                if (hik && seq.Monitor == 0)
                    continue;
                sequenceMonitorItems.Add(new SequenceMonitorItem { Settings = seq, Name = $"{VigilLocalization.GetString("IDS_MONITOR", "Monitor")} {(hik ? seq.Monitor : seq.Monitor + 1)}" });
            }
            // The field is set directly rather than through the property, so no change is raised
            // before the RefreshUI at the end. LoadSequenceCameraItems is called by hand because
            // the setter that would call it is bypassed.
            selectedSequenceMonitorItem = sequenceMonitorItems.FirstOrDefault();
            LoadSequenceCameraItems();

            // The ports the server's VIGIL Connect client can be held to; 0 is automatic.
            forcePortItems.Clear();
            // The port list is fixed, and 0 comes first so it serves as the fallback below.
            foreach (int port in new[] { 0, 22703, 80, 443 })
                forcePortItems.Add(new ForcePortItem { Port = port });
            // A stored port that is not in the list shows the first item (0, automatic). The field
            // is set directly, so the stored port stays until the user picks one.
            selectedForcePortItem = forcePortItems.FirstOrDefault(i => i.Port == ServerSettingsRoot.VigilConnectSettings.ForcePort) ?? forcePortItems[0];

            // Picks the first COM port, or null when there are none, which leaves
            // COMOptionsAvailable false.
            selectedCOMPort = COMPorts.FirstOrDefault();

            RefreshingUI = false;
            // Runs after RefreshingUI is cleared, so controls pick up the fields set directly
            // above.
            RefreshUI();
        }

        #region General, startup, search, cameras, clients, hardware, security

        public string SiteName { get => ServerSettingsRoot.SiteName; set { ServerSettingsRoot.SiteName = value; SetDirty(); } }
        public bool UseClientAsMainInterface { get => ServerSettingsRoot.UseClientAsMainInterface; set { ServerSettingsRoot.UseClientAsMainInterface = value; SetDirty(); } }
        public bool AllowAutoDetect { get => ServerSettingsRoot.AllowAutoDetect; set { ServerSettingsRoot.AllowAutoDetect = value; SetDirty(); } }
        public bool NetworkLogging { get => ServerSettingsRoot.NetworkLogging; set { ServerSettingsRoot.NetworkLogging = value; SetDirty(); } }
        public bool RedundantServer { get => ServerSettingsRoot.RedundantServer; set { ServerSettingsRoot.RedundantServer = value; SetDirty(); } }
        /// <summary>
        /// Setters that raise their own name, like this one, let bindings that read the value
        /// update, such as the controls it enables; the plain setters only call SetDirty.
        /// </summary>
        public bool UserAuditEnabled { get => ServerSettingsRoot.UserAuditSettings.Enabled; set { ServerSettingsRoot.UserAuditSettings.Enabled = value; SetDirty(); RefreshUI(nameof(UserAuditEnabled)); } }
        public bool Watchdog { get => ServerSettingsRoot.Watchdog; set { ServerSettingsRoot.Watchdog = value; SetDirty(); RefreshUI(nameof(Watchdog)); } }
        public bool ShowAcknowledgeableErrors { get => ServerSettingsRoot.ShowAcknowledgeableErrors; set { ServerSettingsRoot.ShowAcknowledgeableErrors = value; SetDirty(); } }

        /// <summary>A timeout of 0 means the screen saver is off.</summary>
        public bool ScreenSaverEnabled
        {
            get => ServerSettingsRoot.ScreenSaverTimeout > 0;
            set
            {
                // Turning the screen saver on keeps a timeout already above 0 and otherwise starts
                // at 1, so 0 keeps meaning off: enabling with a timeout of 0 stores 1, and
                // enabling with 15 keeps 15.
                ServerSettingsRoot.ScreenSaverTimeout = value ? Math.Max(1, ServerSettingsRoot.ScreenSaverTimeout) : 0;
                SetDirty();
                RefreshUI(nameof(ScreenSaverTimeout));
                RefreshUI(nameof(ScreenSaverEnabled));
            }
        }
        /// <summary>
        /// Typing 0 here turns the screen saver off, so ScreenSaverEnabled is raised too.
        /// </summary>
        public int ScreenSaverTimeout { get => ServerSettingsRoot.ScreenSaverTimeout; set { ServerSettingsRoot.ScreenSaverTimeout = value; SetDirty(); RefreshUI(nameof(ScreenSaverEnabled)); } }

        public bool RunSentinel { get => ServerSettingsRoot.RunSentinel; set { ServerSettingsRoot.RunSentinel = value; SetDirty(); } }
        public bool SentinelFootageCheckEnabled { get => ServerSettingsRoot.SentinelFootageCheckEnabled; set { ServerSettingsRoot.SentinelFootageCheckEnabled = value; SetDirty(); RefreshUI(nameof(SentinelFootageCheckEnabled)); } }
        public int SentinelFootageCheckThreshold { get => ServerSettingsRoot.SentinelFootageCheckThreshold; set { ServerSettingsRoot.SentinelFootageCheckThreshold = value; SetDirty(); } }
        public bool KioskModeEnabled { get => ServerSettingsRoot.KioskModeEnabled; set { ServerSettingsRoot.KioskModeEnabled = value; SetDirty(); } }
        public bool DisableClientControlBox { get => ServerSettingsRoot.DisableClientControlBox; set { ServerSettingsRoot.DisableClientControlBox = value; SetDirty(); } }
        public bool DisableClientMinMaxButtons { get => ServerSettingsRoot.DisableClientMinMaxButtons; set { ServerSettingsRoot.DisableClientMinMaxButtons = value; SetDirty(); } }
        public bool LogonLimitEnabled { get => ServerSettingsRoot.LogonLimitEnabled; set { ServerSettingsRoot.LogonLimitEnabled = value; SetDirty(); } }
        public bool RebootEnabled { get => ServerSettingsRoot.RebootEnabled; set { ServerSettingsRoot.RebootEnabled = value; SetDirty(); RefreshUI(nameof(RebootEnabled)); } }
        public int RebootPeriod { get => ServerSettingsRoot.RebootPeriod; set { ServerSettingsRoot.RebootPeriod = value; SetDirty(); } }
        /// <summary>The stored interval (0 days, 1 weeks) and day (a DayOfWeek, 0 Sunday) are the combo box indexes.</summary>
        public int RebootPeriodIntervalIndex { get => ServerSettingsRoot.RebootPeriodInterval; set { if (value >= 0) { ServerSettingsRoot.RebootPeriodInterval = value; SetDirty(); } } }
        public bool RebootDayEnabled { get => ServerSettingsRoot.RebootDayEnabled; set { ServerSettingsRoot.RebootDayEnabled = value; SetDirty(); RefreshUI(nameof(RebootDayEnabled)); } }
        public int RebootDayIndex { get => ServerSettingsRoot.RebootDay; set { if (value >= 0) { ServerSettingsRoot.RebootDay = value; SetDirty(); } } }
        public bool RebootHourEnabled { get => ServerSettingsRoot.RebootHourEnabled; set { ServerSettingsRoot.RebootHourEnabled = value; SetDirty(); RefreshUI(nameof(RebootHourEnabled)); } }
        public int RebootHour { get => ServerSettingsRoot.RebootHour; set { ServerSettingsRoot.RebootHour = value; SetDirty(); } }

        public bool LimitSearchToOneDay { get => ServerSettingsRoot.LimitSearchToOneDay; set { ServerSettingsRoot.LimitSearchToOneDay = value; SetDirty(); } }
        public bool RealTimeVideoAuthentication { get => ServerSettingsRoot.RealTimeVideoAuthentication; set { ServerSettingsRoot.RealTimeVideoAuthentication = value; SetDirty(); } }
        public bool DisplayPOSDataOSD { get => ServerSettingsRoot.DisplayPOSDataOSD; set { ServerSettingsRoot.DisplayPOSDataOSD = value; SetDirty(); } }
        public bool ExportAuditing { get => ServerSettingsRoot.ExportAuditing; set { ServerSettingsRoot.ExportAuditing = value; SetDirty(); RefreshUI(nameof(ExportAuditing)); } }
        public string ExportAuditFileDir { get => ServerSettingsRoot.ExportAuditFileDir; set { ServerSettingsRoot.ExportAuditFileDir = value ?? ""; SetDirty(); RefreshUI(nameof(ExportAuditFileDir)); } }

        /// <summary>The video standard of analog cameras; a change takes effect after a reboot.</summary>
        public bool NTSCCameras
        {
            get => ServerSettingsRoot.NTSCCameras;
            set
            {
                // Returning on an unchanged value keeps a repeated click from flagging a reboot.
                if (ServerSettingsRoot.NTSCCameras == value)
                    return;
                ServerSettingsRoot.NTSCCameras = value;
                // Flags a server reboot on exit, since the camera standard only takes effect after
                // one.
                serverRebootOnExitDirtyValue = true;
                SetDirty();
                // PALCameras is the inverse of this value, so its radio button is refreshed here.
                RefreshUI(nameof(PALCameras));
            }
        }
        /// <summary>
        /// Both radio buttons route through the NTSCCameras setter, so the reboot flag is handled
        /// the same way whichever one is clicked.
        /// </summary>
        public bool PALCameras { get => !NTSCCameras; set => NTSCCameras = !value; }

        public bool RapidStreamOnLive { get => ServerSettingsRoot.RapidStreamOnLive; set { ServerSettingsRoot.RapidStreamOnLive = value; SetDirty(); } }
        public bool RapidStreamOnPlayback { get => ServerSettingsRoot.RapidStreamOnPlayback; set { ServerSettingsRoot.RapidStreamOnPlayback = value; SetDirty(); } }
        public int RapidStreamMaxCPU { get => ServerSettingsRoot.RapidStreamMaxCPU; set { ServerSettingsRoot.RapidStreamMaxCPU = value; SetDirty(); } }
        public int MaxLiveConnections { get => ServerSettingsRoot.MaxLiveConnections; set { ServerSettingsRoot.MaxLiveConnections = value; SetDirty(); } }
        public int MaxPlaybackConnections { get => ServerSettingsRoot.MaxPlaybackConnections; set { ServerSettingsRoot.MaxPlaybackConnections = value; SetDirty(); } }
        public int MaxDefaultConnections { get => ServerSettingsRoot.MaxDefaultConnections; set { ServerSettingsRoot.MaxDefaultConnections = value; SetDirty(); } }

        public bool DetectMotionOnSubStream { get => ServerSettingsRoot.DetectMotionOnSubStream; set { ServerSettingsRoot.DetectMotionOnSubStream = value; SetDirty(); } }
        public int CustomizedGOPInterval { get => ServerSettingsRoot.CustomizedGOPInterval; set { ServerSettingsRoot.CustomizedGOPInterval = value; SetDirty(); } }
        public bool NonRealTimeCapture { get => ServerSettingsRoot.NonRealTimeCapture; set { ServerSettingsRoot.NonRealTimeCapture = value; SetDirty(); } }
        public bool CheckHardDriveTemperature { get => ServerSettingsRoot.CheckHardDriveTemperature; set { ServerSettingsRoot.CheckHardDriveTemperature = value; SetDirty(); RefreshUI(nameof(CheckHardDriveTemperature)); } }
        public int HardDriveTemperatureThreshold { get => ServerSettingsRoot.HardDriveTemperatureThreshold; set { ServerSettingsRoot.HardDriveTemperatureThreshold = value; SetDirty(); } }
        public int ScavengerThresholdPercentage { get => ServerSettingsRoot.ScavengerThresholdPercentage; set { ServerSettingsRoot.ScavengerThresholdPercentage = value; SetDirty(); } }
        public int MaxLockedFootagePercent { get => ServerSettingsRoot.MaxLockedFootagePercent; set { ServerSettingsRoot.MaxLockedFootagePercent = value; SetDirty(); } }

        public bool ChangeUserPasswordEnabled { get => ServerSettingsRoot.ChangeUserPasswordEnabled; set { ServerSettingsRoot.ChangeUserPasswordEnabled = value; SetDirty(); RefreshUI(nameof(ChangeUserPasswordEnabled)); } }
        public int ChangeUserPasswordDays { get => ServerSettingsRoot.ChangeUserPasswordDays; set { ServerSettingsRoot.ChangeUserPasswordDays = value; SetDirty(); } }
        public bool UserLoginAttemptsRetentionEnabled { get => ServerSettingsRoot.UserLoginAttemptsRetentionEnabled; set { ServerSettingsRoot.UserLoginAttemptsRetentionEnabled = value; SetDirty(); RefreshUI(nameof(UserLoginAttemptsRetentionEnabled)); } }
        public int UserLoginAttemptsRetentionMonths { get => ServerSettingsRoot.UserLoginAttemptsRetentionMonths; set { ServerSettingsRoot.UserLoginAttemptsRetentionMonths = value; SetDirty(); } }

        public async void OnTCPIPPorts()
        {
            // The dialog gets the current IP port settings; on OK its Settings object replaces
            // them, and on Cancel they stay as they were.
            var context = new TCPIPPortsWindowViewModel(ServerSettingsRoot.IPPortSettings, ChatSupported);
            await ShowDialog(context);
            if (context.OK)
            {
                ServerSettingsRoot.IPPortSettings = context.Settings;
                SetDirty();
            }
        }

        public async void OnUserAuditSettings()
        {
            var context = new UserAuditSettingsWindowViewModel(ServerSettingsRoot.UserAuditSettings, settings.Users);
            await ShowDialog(context);
            if (context.OK)
            {
                ServerSettingsRoot.UserAuditSettings = context.Settings;
                SetDirty();
                // Raised because the dialog may have changed Enabled on the settings that replaced
                // the old ones.
                RefreshUI(nameof(UserAuditEnabled));
            }
        }

        public async void OnAuxDeviceSettings()
        {
            var context = new AuxDeviceSettingsWindowViewModel(settings.RelaysAlarms.DIODevices, settings.COMPorts.COMPorts, caps, server);
            await ShowDialog(context);
            if (context.OK)
            {
                // The devices are replaced as a whole, so the inputs, the outputs and every list
                // built from them are rebuilt next.
                settings.RelaysAlarms.DIODevices = context.Devices;
                Global.UpdateDIOInputAndOutputs(settings.RelaysAlarms.DIODevices, caps);
                SetDirty();
                // Pads the per-input settings and clamps the input and output selections to the
                // new device lists.
                InitializeRelaysAlarms();
                InitializePOSAlarmRelayItems();
                // The Cameras tab's video-loss trigger and the Data tab's POS relay read the outputs;
                // the trigger's relay is read back, not overwritten, when its output list is rebuilt.
                RefreshingUI = true;
                RefreshUI(new List<string> { nameof(VideoLossTriggerAvailable), nameof(VideoLossTriggerOutputDevices), nameof(VideoLossTriggerOutputIndex), nameof(POSOutputRelayAvailable) });
                RefreshingUI = false;
            }
        }

        #endregion

        #region Sequences

        public ObservableCollection<SequenceMonitorItem> SequenceMonitorItems => sequenceMonitorItems;

        public SequenceMonitorItem SelectedSequenceMonitorItem
        {
            get => selectedSequenceMonitorItem;
            set
            {
                // The camera list is reloaded on every set, even of the same monitor. An entry
                // selected on another monitor is not found, so the selection clears.
                this.RaiseAndSetIfChanged(ref selectedSequenceMonitorItem, value);
                LoadSequenceCameraItems();
                RefreshUI(nameof(SequenceEnabled));
            }
        }

        public bool SequenceEnabled
        {
            get => selectedSequenceMonitorItem?.Settings.Enabled ?? false;
            set
            {
                // With no monitor selected the change is dropped, and the getter shows false.
                if (selectedSequenceMonitorItem != null)
                {
                    selectedSequenceMonitorItem.Settings.Enabled = value;
                    SetDirty();
                }
            }
        }

        public ObservableCollection<SequenceCameraItem> SequenceCameraItems => sequenceCameraItems;

        public SequenceCameraItem SelectedSequenceCameraItem
        {
            get => selectedSequenceCameraItem;
            set => this.RaiseAndSetIfChanged(ref selectedSequenceCameraItem, value);
        }

        /// <summary>
        /// Lists the selected monitor's sequence, numbered from 1, keeping the selected entry. A
        /// camera number with no camera shows as the number.
        /// </summary>
        private void LoadSequenceCameraItems()
        {
            // Selection is kept by the VigilSequenceCamera object rather than by position, so
            // after a move or an edit the same entry stays selected.
            var selected = selectedSequenceCameraItem?.SequenceCam;
            sequenceCameraItems.Clear();
            if (selectedSequenceMonitorItem != null)
            {
                int num = 1;
                foreach (VigilSequenceCamera cam in selectedSequenceMonitorItem.Settings.Cameras)
                {
                    // CameraNumber counts from 1: number 3 looks up CameraSettings[2]. A number of
                    // 0, or one past the list, shows as the number itself, such as "12" when only
                    // 8 cameras exist.
                    int channel = cam.CameraNumber - 1;
                    sequenceCameraItems.Add(new SequenceCameraItem
                    {
                        SequenceNum = num++,
                        SequenceCam = cam,
                        CameraName = channel >= 0 && channel < settings.CameraSetup.CameraSettings.Count ? settings.CameraSetup.CameraSettings[channel].Name : cam.CameraNumber.ToString(),
                    });
                }
            }
            // Goes through the property so the selection change is raised; the selection is null
            // when the kept entry is gone.
            SelectedSequenceCameraItem = sequenceCameraItems.FirstOrDefault(i => i.SequenceCam == selected);
        }

        /// <summary>Moves the selected entry one place up or down in its monitor's sequence.</summary>
        private void MoveSelectedSequence(bool up)
        {
            // Needs both a monitor and an entry; i is -1 when the entry is no longer in the list.
            if (selectedSequenceMonitorItem == null || selectedSequenceCameraItem == null)
                return;
            var cameras = selectedSequenceMonitorItem.Settings.Cameras;
            var cam = selectedSequenceCameraItem.SequenceCam;
            // Moves by index in the stored list: with entries A, B and C and B selected, up gives
            // B, A, C. The first entry can't move up and the last can't move down.
            int i = cameras.IndexOf(cam);
            int j = i + (up ? -1 : 1);
            if (i < 0 || j < 0 || j >= cameras.Count)
                return;
            cameras.RemoveAt(i);
            cameras.Insert(j, cam);
            SetDirty();
            // B stays selected after the rebuild, because selection follows the entry object.
            LoadSequenceCameraItems();
        }

        public void EditSelectedSequenceCamera()
        {
            if (selectedSequenceCameraItem != null)
                EditSequenceCamera(selectedSequenceCameraItem.SequenceCam);
        }

        /// <summary>Edits an entry of the selected monitor's sequence, or adds one when sequenceCam is null.</summary>
        private async void EditSequenceCamera(VigilSequenceCamera? sequenceCam)
        {
            if (selectedSequenceMonitorItem == null)
                return;
            var context = new SequenceCameraWindowViewModel(sequenceCam, settings.CameraSetup);
            await ShowDialog(context);
            if (context.OK)
            {
                var cameras = selectedSequenceMonitorItem.Settings.Cameras;
                // A new entry, or one no longer in the list, is appended; otherwise the dialog's
                // Settings object takes the old entry's place.
                int i = sequenceCam == null ? -1 : cameras.IndexOf(sequenceCam);
                if (i < 0)
                    cameras.Add(context.Settings);
                else
                    cameras[i] = context.Settings;
                SetDirty();
                LoadSequenceCameraItems();
                // Selects by the object the dialog returned, since LoadSequenceCameraItems could
                // only keep the old object selected.
                SelectedSequenceCameraItem = sequenceCameraItems.FirstOrDefault(c => c.SequenceCam == context.Settings);
            }
        }

        #endregion

        #region VIGIL Connect

        public bool VigilConnectEnabled { get => ServerSettingsRoot.VigilConnectSettings.Enabled; set { ServerSettingsRoot.VigilConnectSettings.Enabled = value; SetDirty(); RefreshUI(nameof(VigilConnectEnabled)); } }
        public string VigilConnectAlias { get => ServerSettingsRoot.VigilConnectSettings.Alias; set { ServerSettingsRoot.VigilConnectSettings.Alias = value ?? ""; SetDirty(); } }
        public bool VigilConnectTryDirect { get => ServerSettingsRoot.VigilConnectSettings.TryDirect; set { ServerSettingsRoot.VigilConnectSettings.TryDirect = value; SetDirty(); } }

        public ObservableCollection<ForcePortItem> ForcePortItems => forcePortItems;

        public ForcePortItem SelectedForcePortItem
        {
            get => selectedForcePortItem;
            set
            {
                this.RaiseAndSetIfChanged(ref selectedForcePortItem, value);
                // Skipped while RefreshingUI is set, so rebuilding ForcePortItems doesn't
                // overwrite the stored port with the fallback item.
                if (value != null && !RefreshingUI)
                {
                    ServerSettingsRoot.VigilConnectSettings.ForcePort = value.Port;
                    SetDirty();
                }
            }
        }

        public void OnVigilConnectReplaceAlias()
        {
            // The alias is passed trimmed, without storing it.
            ZentaDex.Settings.Support.VigilConnect.ShowReplaceAlias(ServerSerialNumber, VigilConnectAlias.Trim());
        }

        public void OnVigilConnectDirectConnectionInfo()
        {
            ZentaDex.Settings.Support.VigilConnect.ShowDirectConnectionHelp();
        }

        /// <summary>Asks VIGIL Connect whether the alias can be taken by this server.</summary>
        public async void OnVigilConnectCheckAvailability()
        {
            // Checks the alias format before asking the service. Passing false makes the check run
            // even when VigilConnectSettings.Enabled is false.
            if (!await ValidateVigilConnectAlias(false))
                return;

            ShowBusy(VigilLocalization.GetString("IDS_PLEASE_WAIT", "Please Wait", false, true));
            // The alias that was validated has already been stored trimmed, so it is sent trimmed.
            // Null means the check itself failed, as distinct from true (free) or false (taken).
            bool? available = await ZentaDex.Settings.Support.VigilConnect.CheckAliasNameToConnectServers(VigilConnectAlias, ServerSerialNumber);
            CloseBusy();

            if (available == null)
                await Prompt(VigilLocalization.GetString("IDS_FAIL_CHECK_ALIAS", "Failed to check the availability of the alias."), icon: VigilMessageBox.Icon.Error, buttons: VigilMessageBox.Buttons.OK);
            else if (available.Value)
                await Prompt(VigilLocalization.GetString("IDS_ALIAS_AVAILABLE", "The alias is available."), icon: VigilMessageBox.Icon.Info, buttons: VigilMessageBox.Buttons.OK);
            else
                await Prompt(VigilLocalization.GetString("IDS_ALIAS_IN_USE", "The alias is already in use."), icon: VigilMessageBox.Icon.Warning, buttons: VigilMessageBox.Buttons.OK);
        }

        /// <summary>
        /// Checks the alias as VIGIL Connect takes it and stores it trimmed. When saving, an alias is
        /// needed only while VIGIL Connect is enabled.
        /// </summary>
        private async Task<bool> ValidateVigilConnectAlias(bool saving)
        {
            // When saving with the service disabled, no check is made, so an alias is only checked
            // when it will be used.
            if (saving && !ServerSettingsRoot.VigilConnectSettings.Enabled)
                return true;

            // Stays null when ValidateAliasName returns without throwing.
            string message = null;
            try
            {
                // Reports problems by throwing: each exception type caught below maps to its own
                // message, and an exception of any other type passes to the caller.
                ZentaDex.Settings.Support.VigilConnect.ValidateAliasName(VigilConnectAlias);
            }
            catch (ZentaDex.Settings.Support.VigilConnect.AliasNameEmptyException)
            {
                message = VigilLocalization.GetString("IDS_ENTER_VIGIL_CONNECT_ALIAS", "Please enter a VIGIL Connect alias.");
            }
            catch (ZentaDex.Settings.Support.VigilConnect.AliasNameInvalidCharsException)
            {
                message = VigilLocalization.GetString("IDS_VIGIL_CONNECT_ALIAS_INVALID_CHARS", "The VIGIL Connect alias may only contain letters, numbers, '-' and '_'.");
            }
            catch (ZentaDex.Settings.Support.VigilConnect.AliasNameAllDashesException)
            {
                message = VigilLocalization.GetString("IDS_VIGIL_CONNECT_ALIAS_ALL_DASHES", "The VIGIL Connect alias cannot be only dashes.");
            }

            if (message != null)
            {
                await Prompt(message, null, VigilMessageBox.Icon.Warning, VigilMessageBox.Buttons.OK);
                // Switches to the Server tab after the prompt, so the alias field is shown.
                SelectedSettingsTab = SettingsTab.ServerSettings;
                return false;
            }

            // Stored trimmed only after the checks pass.
            ServerSettingsRoot.VigilConnectSettings.Alias = VigilConnectAlias.Trim();
            return true;
        }

        #endregion

        #region COM ports

        /// <summary>
        /// Returns the list from settings itself, so edits made through SelectedCOMPort change the
        /// stored ports directly.
        /// </summary>
        public List<VigilCOMPort> COMPorts => settings.COMPorts.COMPorts;

        public VigilCOMPort? SelectedCOMPort
        {
            get => selectedCOMPort;
            set
            {
                this.RaiseAndSetIfChanged(ref selectedCOMPort, value);
                // Raises each option property so the combo boxes show the new port's values.
                RefreshUI(new List<string> { nameof(COMOptionsAvailable), nameof(SelectedCOMBaud), nameof(SelectedCOMDataBits), nameof(SelectedCOMStopBits), nameof(SelectedCOMParity) });
            }
        }

        public bool COMOptionsAvailable => selectedCOMPort != null;

        public List<int> COMBaudOptions => caps.COMBaudRateOptions;

        /// <summary>Indexed as EnumCOMDataBits, EnumCOMStopBits and EnumCOMParity.</summary>
        public List<string> COMDataBitsOptions { get; } = new() { "7", "8" };
        public List<string> COMStopBitsOptions { get; } = new() { "1", "1.5", "2" };
        /// <summary>
        /// Localized once, when the view model is built; SetCOMOption looks a choice up by its
        /// position in this list.
        /// </summary>
        public List<string> COMParityOptions { get; } = new()
        {
            VigilLocalization.GetString("IDS_NONE", "None"), VigilLocalization.GetString("IDS_EVEN", "Even"), VigilLocalization.GetString("IDS_ODD", "Odd"),
            VigilLocalization.GetString("IDS_MARK", "Mark"), VigilLocalization.GetString("IDS_SPACE", "Space"),
        };

        public int SelectedCOMBaud
        {
            get => selectedCOMPort?.Baud ?? 0;
            set
            {
                // A baud of 0 or less, such as one from a cleared selection, is not stored.
                if (selectedCOMPort != null && value > 0)
                {
                    selectedCOMPort.Baud = value;
                    SetDirty();
                }
            }
        }

        public string? SelectedCOMDataBits
        {
            // ElementAtOrDefault gives null for a stored value outside the list, so the combo box
            // is left empty instead of throwing.
            get => selectedCOMPort == null ? null : COMDataBitsOptions.ElementAtOrDefault((int)selectedCOMPort.DataBits);
            // The ! relies on SetCOMOption calling store only when a port is selected.
            set => SetCOMOption(COMDataBitsOptions, value, i => selectedCOMPort!.DataBits = (EnumCOMDataBits)i);
        }

        public string? SelectedCOMStopBits
        {
            get => selectedCOMPort == null ? null : COMStopBitsOptions.ElementAtOrDefault((int)selectedCOMPort.StopBits);
            set => SetCOMOption(COMStopBitsOptions, value, i => selectedCOMPort!.StopBits = (EnumCOMStopBits)i);
        }

        public string? SelectedCOMParity
        {
            get => selectedCOMPort == null ? null : COMParityOptions.ElementAtOrDefault((int)selectedCOMPort.Parity);
            set => SetCOMOption(COMParityOptions, value, i => selectedCOMPort!.Parity = (EnumCOMParity)i);
        }

        private void SetCOMOption(List<string> options, string? value, Action<int> store)
        {
            // Maps the chosen text back to its index: "8" in COMDataBitsOptions is index 1 and is
            // stored as (EnumCOMDataBits)1. Null, or text not in the list, stores nothing.
            int i = value == null ? -1 : options.IndexOf(value);
            if (selectedCOMPort != null && i >= 0)
            {
                store(i);
                SetDirty();
            }
        }

        #endregion

        #region Offsite backup

        public bool OffsiteBackupEnabled { get => ServerSettingsRoot.OffsiteBackupEnabled; set { ServerSettingsRoot.OffsiteBackupEnabled = value; SetDirty(); RefreshUI(nameof(OffsiteBackupEnabled)); } }
        public string OffsiteBackupPath { get => ServerSettingsRoot.OffsiteBackupPath; set { ServerSettingsRoot.OffsiteBackupPath = value ?? ""; SetDirty(); RefreshUI(nameof(OffsiteBackupPath)); } }
        /// <summary>The digital input that starts a backup, as an index of DIOInputItems.</summary>
        public int OffsiteBackupInput { get => ServerSettingsRoot.OffsiteBackupInput; set { if (value >= 0) { ServerSettingsRoot.OffsiteBackupInput = value; SetDirty(); } } }
        public int OffsiteBackupPreTimer { get => ServerSettingsRoot.OffsiteBackupPreTimer; set { ServerSettingsRoot.OffsiteBackupPreTimer = value; SetDirty(); } }
        public int OffsiteBackupPostTimer { get => ServerSettingsRoot.OffsiteBackupPostTimer; set { ServerSettingsRoot.OffsiteBackupPostTimer = value; SetDirty(); } }

        #endregion

        #region Validation

        /// <summary>The Server tab's values: a site name, a folder for export auditing, a reboot period.</summary>
        private async Task<bool> ValidateServerSettings()
        {
            // Trimmed before the check so a name of only spaces counts as empty, and the trimmed
            // name is the one saved.
            ServerSettingsRoot.SiteName = ServerSettingsRoot.SiteName.Trim();
            string message = null;
            // Only the first failing check is reported, so the order of the checks decides which
            // message shows.
            if (ServerSettingsRoot.SiteName.Length == 0)
                message = VigilLocalization.GetString("IDS_ENTER_SITE_NAME", "Please enter a site name.");
            else if (ServerSettingsRoot.ExportAuditing && string.IsNullOrWhiteSpace(ServerSettingsRoot.ExportAuditFileDir))
                message = VigilLocalization.GetString("IDS_SELECT_EXPORT_AUDIT_FOLDER", "Please select a folder for export auditing.");
            else if (ServerSettingsRoot.RebootEnabled && ServerSettingsRoot.RebootPeriod < 1)
                message = VigilLocalization.GetString("IDS_INVALID_REBOOT_PERIOD", "Please enter a reboot period of at least 1.");

            if (message != null)
            {
                await Prompt(message, null, VigilMessageBox.Icon.Warning, VigilMessageBox.Buttons.OK);
                SelectedSettingsTab = SettingsTab.ServerSettings;
                return false;
            }
            return true;
        }

        /// <summary>An enabled offsite backup needs a folder and an existing trigger input.</summary>
        private async Task<bool> ValidateOffsiteBackupSettings()
        {
            // A disabled backup skips every check, so its path and input can't block a save.
            if (!ServerSettingsRoot.OffsiteBackupEnabled)
                return true;

            ServerSettingsRoot.OffsiteBackupPath = ServerSettingsRoot.OffsiteBackupPath.Trim();
            string message = null;
            // The input index counts from 0 across all devices, so with 4 digital inputs only 0 to
            // 3 pass, while the DIOInputItems labels count from 1.
            if (ServerSettingsRoot.OffsiteBackupPath.Length == 0)
                message = VigilLocalization.GetString("IDS_SELECT_OFFSITE_BACKUP_FOLDER", "Please select a folder for the offsite backup.");
            else if (ServerSettingsRoot.OffsiteBackupInput < 0 || ServerSettingsRoot.OffsiteBackupInput >= settings.RelaysAlarms.NumDigitalInputs)
                message = VigilLocalization.GetString("IDS_SELECT_OFFSITE_BACKUP_INPUT", "Please select the digital input that starts the offsite backup.");

            if (message != null)
            {
                await Prompt(message, null, VigilMessageBox.Icon.Warning, VigilMessageBox.Buttons.OK);
                SelectedSettingsTab = SettingsTab.ServerSettings;
                return false;
            }
            return true;
        }

        /// <summary>The OS tab's time sync: the chosen service needs a server, NTP a frequency of 1 to 24 hours.</summary>
        private async Task<bool> ValidateTimeSyncSettings()
        {
            // The time sync values sit on the server settings root; os is only a shorter name for
            // it.
            var os = settings.ServerSettings;
            string message = null;
            // NTP is checked before NET TIME, so with both enabled and both servers empty only the
            // NTP message shows. An interval of 0 or 25 fails; 1 and 24 pass.
            if (os.NTPTimeSyncEnabled && string.IsNullOrWhiteSpace(os.NTPServer))
                message = VigilLocalization.GetString("IDS_ENTER_NTP_SERVER", "Please enter an NTP server.");
            else if (os.NTPTimeSyncEnabled && (os.NTPSyncInterval < 1 || os.NTPSyncInterval > 24))
                message = VigilLocalization.GetString("IDS_INVALID_NTP_SYNC_INTERVAL", "The NTP sync frequency must be between 1 and 24 hours.");
            else if (os.NetTimeSyncEnabled && string.IsNullOrWhiteSpace(os.NetTimeServer))
                message = VigilLocalization.GetString("IDS_ENTER_NET_TIME_SERVER", "Please enter a NET TIME server.");

            if (message != null)
            {
                await Prompt(message, null, VigilMessageBox.Icon.Warning, VigilMessageBox.Buttons.OK);
                SelectedSettingsTab = SettingsTab.OSSettings;
                return false;
            }
            return true;
        }

        /// <summary>
        /// When the server's settings changed since they were loaded here (another user saved), asks
        /// before overwriting them. An unreadable change time lets the save go on and report itself.
        /// </summary>
        private async Task<bool> ValidateLastSettingsChangeTime()
        {
            // Asks the server for its current change time, which is compared as a string with the
            // one recorded when the settings were loaded.
            string changeTime = (await server.GetSettingsChangeTime()).ChangeTime;
            // An empty time can't be compared, so the save goes on; an equal time means no one
            // else has saved since.
            if (string.IsNullOrEmpty(changeTime) || changeTime == LastSettingsChangeTime)
                return true;

            string message = VigilLocalization.GetString("IDS_SETTINGS_CHANGED_SINCE_LOAD", "The server's settings have been changed by another user since they were loaded. Do you want to overwrite them?");
            // Only Yes lets the save go on; any other answer returns false, and the tab is left as
            // it is.
            return await Prompt(message, null, VigilMessageBox.Icon.Warning, VigilMessageBox.Buttons.YesNo) == VigilMessageBox.Result.Yes;
        }

        #endregion
    }
}
