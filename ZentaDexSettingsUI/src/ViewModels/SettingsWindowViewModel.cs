/*
 * Backs a settings window for one remote server: it holds the server connection, the configuration
 * root and the capability record, and rebuilds every tab's state through the Initialize methods
 * whenever settings are loaded. The OK and Apply handlers both go through SaveSettings, which
 * validates, pushes the settings, waits for the server to confirm a change time, restarts the
 * service and polls its up-since time until it changes. Apply then optionally waits for a relay
 * link to settle and reloads everything, which clears all dirty flags. Edits flag the window dirty
 * only once Loaded is set and no UI refresh is running. A reboot request survives saves until
 * RebootOnExit consumes it.
 */
using Avalonia.Threading;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Vigil.Avalonia;
using Vigil.Avalonia.ViewModels;
using Vigil.Localization;
using ZentaDex.Net;
using ZentaDex.Settings;
using ZentaDex.Settings.Capabilities;
using ZentaDex.Settings.Configuration;
using ZentaDex.Settings.Configuration.CameraSetup;
using ZentaDex.Settings.Configuration.COMPorts;
using ZentaDex.Settings.Configuration.OS;
using ZentaDex.Settings.Support;

namespace ZentaDex.Settings.UI.ViewModels;

public partial class SettingsWindowViewModel : ViewModelBase
{
    /// <summary>
    /// Host and Port on this connection are rewritten during a save when the server's address or
    /// data port changes, so later calls follow the server.
    /// </summary>
    private readonly ZentaDexService server;
    /// <summary>
    /// Replaced wholesale by ReloadSettings when the server returns both settings and caps.
    /// </summary>
    private VigilConfigurationRoot settings;
    private ZentaDexCaps caps;
    private readonly SettingsUser settingsUser;
    private bool isDirty;
    /// <summary>
    /// Pending reboot request; it is moved into ServerRebootOnExit only after a save succeeds, then
    /// cleared.
    /// </summary>
    private bool serverRebootOnExitDirtyValue;
    /// <summary>
    /// Guard flags for the async void handlers, which the UI can invoke again while an earlier call
    /// is still awaiting.
    /// </summary>
    private bool inOnApply;
    private bool inOnOK;

    public SettingsWindowViewModel(ZentaDexService server, VigilConfigurationRoot settings, ZentaDexCaps caps, SettingsUser settingsUser)
    {
        this.server = server;
        // Null settings or caps become empty defaults, so the rest of the class reads them without
        // null checks.
        this.settings = settings ?? new VigilConfigurationRoot();
        this.caps = caps ?? new ZentaDexCaps();
        this.settingsUser = settingsUser;
        testMode = AppSettings.Load().TestMode;

        VigilConnectSettingsDirty = false;

        // Records which interface carries the address used to connect, so SaveSettings can follow
        // that interface if its IP is edited; null when no interface matches.
        connectionNetworkInterfaceID = this.settings.OSSettings.NetworkInterfaceSettings
            .FirstOrDefault(i => i.IPAddress == server.Host)?.ID;

        Version version = Assembly.GetExecutingAssembly().GetName().Version ?? new Version();
        Title = $"ZentaDex Management Utility v{version.Major}.{version.Minor:00}.{version.Revision:0000}";

        string host = !string.IsNullOrEmpty(server.VigilConnectAlias) ? server.VigilConnectAlias : $"{server.Host}:{server.Port}";
        HostInfo = $"{host} <{Hardware.GetBoardName(this.caps.BoardTypeID, this.caps.HardwareID)} v{this.caps.ServerVersion}>";

        UpdateWindowViewModel();
    }

    /// <summary>
    /// Rebuilds every tab from the current settings, then opens the first tab the user may see in
    /// this fixed priority order; if none is permitted the selection keeps its prior value. The
    /// backing field is assigned directly, so the setter's side effects (pausing video,
    /// re-initializing tabs, change notification) do not run here.
    /// </summary>
    private void UpdateWindowViewModel()
    {
        InitializeCameraSetup();
        InitializeServerSettings();
        InitializeMediaDrives();
        InitializeUsers();
        InitializeRelaysAlarms();
        InitializeData();
        InitializeAudio();
        InitializeEmailOverview();
        InitializeOSSettings();
        InitializeVCACore();
        InitializeConfigNewDevices();

        if (settingsUser.CanCameraSetupTab)
        {
            selectedSettingsTab = SettingsTab.CameraSetup;
        }
        else if (settingsUser.CanServerSettingsTab)
        {
            selectedSettingsTab = SettingsTab.ServerSettings;
        }
        else if (settingsUser.CanMediaDrivesTab)
        {
            selectedSettingsTab = SettingsTab.MediaDrives;
        }
        else if (settingsUser.CanUsersTab)
        {
            selectedSettingsTab = SettingsTab.Users;
        }
        else if (settingsUser.CanRelaysAlarmsTab)
        {
            selectedSettingsTab = SettingsTab.RelaysAlarms;
        }
        else if (settingsUser.CanPosDataTab)
        {
            selectedSettingsTab = SettingsTab.Data;
        }
        else if (settingsUser.CanAudioTab)
        {
            selectedSettingsTab = SettingsTab.Audio;
        }
        else if (settingsUser.CanEmailOverviewTab)
        {
            selectedSettingsTab = SettingsTab.EmailOverview;
        }
        else if (settingsUser.CanOSSettingsTab)
        {
            selectedSettingsTab = SettingsTab.OSSettings;
        }
        else if (settingsUser.CanVCACoreTab)
        {
            selectedSettingsTab = SettingsTab.VCACore;
        }
    }

    private SettingsTab selectedSettingsTab;
    public SettingsTab SelectedSettingsTab
    {
        get { return selectedSettingsTab; }
        set
        {
            // The steps below run even when the value is unchanged, so reselecting a tab still
            // refreshes it.
            this.RaiseAndSetIfChanged(ref selectedSettingsTab, value);
            // Live video plays only while Camera Setup is showing.
            VideoPaused = selectedSettingsTab != SettingsTab.CameraSetup;

            // These tabs are rebuilt on every selection, so they reflect edits made on other tabs
            // since the last rebuild.
            switch (selectedSettingsTab)
            {
                case SettingsTab.RelaysAlarms:
                    InitializeRelaysAlarms();
                    break;
                case SettingsTab.Users:
                    UpdateCurrentGroupPermissionItems();
                    break;
                case SettingsTab.EmailOverview:
                    InitializeEmailOverview();
                    break;
                case SettingsTab.VCACore:
                    InitializeVCACore();
                    break;
            }
        }
    }

    /// <summary>
    /// Once true it stays true across later saves until RebootOnExit clears it.
    /// </summary>
    public bool ServerRebootOnExit { get; private set; }

    /// <summary>
    /// Until this is set, SetDirty ignores changes, so populating the controls does not count as an
    /// edit.
    /// </summary>
    public bool Loaded { get; set; }

    public async void CheckStartupErrors()
    {
        // ToLower makes the match case-insensitive; the message only appears when analog capture
        // channels exist.
        if (caps.MaxAnalogSupportUtilityChannels > 0 &&
            caps.AnalogCaptureBoardName.ToLower().Contains("load library fail"))
        {
            string message = VigilLocalization.GetString("IDS_CAP_HARDWARE_INIT_FAIL_CONTACT_SUPPORT",
                "The capture hardware has failed to initialize. It is recommended to resolve any issues at the server then try again. " +
                "Please contact technical support for further assistance.");
            await Prompt(message, null, VigilMessageBox.Icon.Error, VigilMessageBox.Buttons.OK);
        }
    }

    private void SetDirty()
    {
        // Changes made while RefreshingUI is set come from code, not the user.
        if (Loaded && !RefreshingUI)
        {
            IsDirty = true;
        }
    }

    private async Task<bool> SaveSettings()
    {
        // Validators run in order and stop at the first failure, so later checks and their prompts
        // are skipped.
        if (!await ValidateCameraSettings() ||
            !await ValidateServerSettings() ||
            !await ValidateOffsiteBackupSettings() ||
            !await ValidateVigilConnectAlias(true) ||
            !await ValidateTimeSyncSettings() ||
            !await ValidateLastSettingsChangeTime())
        {
            return false;
        }

        ShowBusy(VigilLocalization.GetString("IDS_SAVING_SETTINGS", "Saving Settings..."));
        bool settingsSaved = false;
        bool serviceRestarted = false;

        // Up-since is read before saving so a restart can be detected by the value changing; null
        // means the server did not answer, nothing is sent, and the save is reported as failed.
        DateTime? lastUpSince = await server.GetUpSince();
        if (lastUpSince != null)
        {
            string lastSettingsChangeTime = "";
            if (await server.SetSettings(settings))
            {
                settingsSaved = true;

                // One change-time query normally; if the connection interface's IP was edited, the
                // host switches to the new IP and up to three queries run with 3 s pauses between
                // them (query, wait, query, wait, query) while the address change takes effect.
                int maxAttempts = 1;
                NetworkInterface? currentInterface = settings.OSSettings.NetworkInterfaceSettings
                    .FirstOrDefault(i => i.ID == connectionNetworkInterfaceID);
                if (currentInterface != null && currentInterface.IPAddress != server.Host)
                {
                    server.Host = currentInterface.IPAddress;
                    maxAttempts = 3;
                }

                do
                {
                    maxAttempts--;
                    lastSettingsChangeTime = (await server.GetSettingsChangeTime()).ChangeTime;
                    if (!string.IsNullOrEmpty(lastSettingsChangeTime) || maxAttempts == 0)
                    {
                        break;
                    }

                    await Task.Delay(3000);
                }
                while (true);
            }

            // A save whose change time never came back is treated as saved but not restarted,
            // which ends in the restart warning below.
            if (settingsSaved && !string.IsNullOrEmpty(lastSettingsChangeTime))
            {
                LastSettingsChangeTime = lastSettingsChangeTime;
                // An earlier confirmed reboot request is never cancelled by a later save.
                if (!ServerRebootOnExit)
                {
                    ServerRebootOnExit = serverRebootOnExitDirtyValue;
                }
                serverRebootOnExitDirtyValue = false;

                UpdateBusy(VigilLocalization.GetString("IDS_RESTARTING_ZENTADEX", "Restarting ZentaDex", false, true));
                await server.RestartVigilService();
                // The service may come back on a newly configured data port, so polling uses it.
                server.Port = settings.ServerSettings.IPPortSettings.DataPort;
                DateTime start = DateTime.UtcNow;
                // Polls once per second until up-since differs from the pre-save value, giving up
                // after three minutes; a null reply means the service is still down.
                do
                {
                    DateTime? upSince = await server.GetUpSince();
                    if (upSince != null && upSince != lastUpSince)
                    {
                        serviceRestarted = true;
                        break;
                    }

                    await Task.Delay(1000);
                    TimeSpan elapsedTime = DateTime.UtcNow - start;
                    if (elapsedTime.TotalMinutes >= 3) // wait up to 3 minutes for server to restart
                    {
                        break;
                    }
                }
                while (true);
            }
        }
        // Reached on every path after ShowBusy, including when the server never answered.
        CloseBusy();

        if (!settingsSaved)
        {
            await Prompt(VigilLocalization.GetString("IDS_FAIL_SAVE_SERVER_SETTINGS", "Failed to save server settings."), null, VigilMessageBox.Icon.Error, VigilMessageBox.Buttons.OK);
        }
        else if (!serviceRestarted)
        {
            await Prompt(VigilLocalization.GetString("IDS_FAIL_RESTART_ZENTADEX", "Failed to restart ZentaDex."), null, VigilMessageBox.Icon.Warning, VigilMessageBox.Buttons.OK);
        }

        // True only when the service was seen to restart; callers use this to decide whether to
        // close or reload.
        return serviceRestarted;
    }

    /// <summary>
    /// The flag is cleared before prompting so repeated calls cannot reboot twice; the prompt only
    /// informs and offers no way to decline.
    /// </summary>
    public async Task RebootOnExit()
    {
        if (ServerRebootOnExit)
        {
            ServerRebootOnExit = false;
            await Prompt(VigilLocalization.GetString("IDS_ZENTADEX_WILL_BE_REBOOTED", "ZentaDex will now be rebooted."), null, VigilMessageBox.Icon.Information, VigilMessageBox.Buttons.OK);
            await server.Reboot();
            Close();
        }
    }

    public async Task ReloadSettings()
    {
        ShowBusy(VigilLocalization.GetString("IDS_LOADING", "Loading", false, true));
        ZentaDexService.GetSettingsResult result = await server.GetSettings();
        CloseBusy();

        // On failure the previous settings and caps are kept, but the window is still rebuilt and
        // the dirty flags are cleared below.
        if (result.Settings != null && result.Caps != null)
        {
            settings = result.Settings;
            caps = result.Caps;
        }
        else
        {
            await Prompt(VigilLocalization.GetString("IDS_FAIL_LOAD_SETTINGS_FROM_SERVER", "Failed to load settings from server."), null, VigilMessageBox.Icon.Error, VigilMessageBox.Buttons.OK);
        }

        UpdateWindowViewModel();
        // Snapshot of the camera setup as loaded; OnCancel sends its image levels back to the
        // server.
        originalCameraSetupRoot = settings.CameraSetup.Clone();
        IsDirty = false;
        VigilConnectSettingsDirty = false;
        AudioRecordingDevicesDirty = false;

        // Switching video off and back to its prior value pushes the property through a change, so
        // the reloaded configuration takes effect even though the final value is the same.
        bool videoEnabled = VideoEnabled;
        VideoEnabled = false;
        VideoEnabled = videoEnabled;
    }

    public string Title { get; private set; }
    public string HostInfo { get; private set; }

    public bool IsRelayConnection => ZentaDex.Net.VigilConnect.IsTunnelAddress(server.Host);

    public bool CameraSetupAvailable => settingsUser.CanCameraSetupTab;
    public bool ServerSettingsAvailable => settingsUser.CanServerSettingsTab;
    public bool MediaDrivesAvailable => settingsUser.CanMediaDrivesTab;
    public bool UsersAvailable => settingsUser.CanUsersTab;
    public bool RelaysAlarmsAvailable => settingsUser.CanRelaysAlarmsTab;
    public bool PosDataAvailable => settingsUser.CanPosDataTab;
    public bool AudioAvailable => settingsUser.CanAudioTab;
    public bool EmailOverviewAvailable => settingsUser.CanEmailOverviewTab;
    public bool OSSettingsAvailable => settingsUser.CanOSSettingsTab;
    /// <summary>
    /// The VCA Core tab needs server version 13.10.0000 or later; "13.05.0000" compares below zero
    /// and hides it.
    /// </summary>
    public bool VCACoreAvailable => settingsUser.CanVCACoreTab && new VigilVersion(caps.ServerVersion).CompareTo("13.10.0000") >= 0;

    public string OSIcon => caps.IsLinux ? "linux_logo" : "windows_logo";
    /// <summary>
    /// Chat is offered only on non-Linux servers older than 12.90.0000.
    /// </summary>
    public bool ChatSupported => !caps.IsLinux && new VigilVersion(caps.ServerVersion).CompareTo("12.90.0000") < 0;
    public bool IsDirty
    {
        get { return isDirty; }
        set { this.RaiseAndSetIfChanged(ref isDirty, value); }
    }

    public string SettingsUserName => settingsUser.UserName;

    /// <summary>
    /// Without unsaved changes this just closes; if the save fails the window stays open and the
    /// video pause state is put back.
    /// </summary>
    public async void OnOK()
    {
        if (inOnOK)
        {
            return;
        }
        inOnOK = true;

        if (IsDirty)
        {
            bool wasVideoPaused = VideoPaused;
            VideoPaused = true;
            if (!await SaveSettings())
            {
                VideoPaused = wasVideoPaused;
                inOnOK = false;
                return;
            }
        }

        Close();
        inOnOK = false;
    }

    /// <summary>
    /// Asks before discarding edits; live image levels are sent back from the loaded snapshot
    /// because the server may already show unsaved previews.
    /// </summary>
    public async void OnCancel()
    {
        if (IsDirty)
        {
            string message = VigilLocalization.GetString("IDS_WARN_CONTINUE_NO_SAVE", "There are unsaved changes. Continue without saving?");
            if (await Prompt(message, null, VigilMessageBox.Icon.Question, VigilMessageBox.Buttons.YesNo) != VigilMessageBox.Result.Yes)
            {
                return;
            }
        }

        if (caps.SupportsLiveChannelImageLevels)
        {
            await SetLiveChannelImageLevels(originalCameraSetupRoot);
        }

        Close();
    }

    /// <summary>
    /// Saves even when nothing is dirty. The guard is reset at the end whether or not the save
    /// succeeded.
    /// </summary>
    public async void OnApply()
    {
        if (inOnApply)
        {
            return;
        }
        inOnApply = true;

        bool wasVideoPaused = VideoPaused;
        VideoPaused = true;

        if (await SaveSettings())
        {
            // Over a relay, waits up to 30 s for a run of successful pings, 10 if the connect
            // settings changed, otherwise 5; any failed ping resets the run, so 4 successes then a
            // failure start again from 0.
            if (IsRelayConnection)
            {
                ShowBusy(VigilLocalization.GetString("IDS_PLEASE_WAIT", "Please Wait", false, true));
                int consecutivePings = VigilConnectSettingsDirty ? 10 : 5;
                int pings = 0;
                DateTime start = DateTime.UtcNow;
                while ((DateTime.UtcNow - start).TotalSeconds < 30)
                {
                    await Task.Delay(1000);
                    bool onLocalNetwork = await server.PingServer(5);
                    pings = onLocalNetwork ? pings + 1 : 0;
                    if (pings == consecutivePings)
                    {
                        break;
                    }
                }
                CloseBusy();
            }

            // Reload only after a successful save, so a failed Apply keeps the user's edits on
            // screen.
            await ReloadSettings();
        }

        VideoPaused = wasVideoPaused;
        inOnApply = false;
    }

    /// <summary>
    /// Discards local edits after confirmation by pulling fresh settings from the server.
    /// </summary>
    public async void OnReload()
    {
        if (IsDirty)
        {
            string message = VigilLocalization.GetString("IDS_WARN_CONTINUE_NO_SAVE", "There are unsaved changes. Continue without saving?");
            if (await Prompt(message, null, VigilMessageBox.Icon.Question, VigilMessageBox.Buttons.YesNo) != VigilMessageBox.Result.Yes)
            {
                return;
            }
        }

        await ReloadSettings();
    }

    /// <summary>
    /// Checks only when complex passwords are enforced and the user can manage users. Returns true
    /// only when the user agrees, after selecting their own user entry so the caller can take them
    /// to it.
    /// </summary>
    public async Task<bool> CheckStrongPassword()
    {
        if (!settings.ServerSettings.IsDisableComplexPassword && settingsUser.CanAddRemoveUsers && !ValidatePassword(server.Password))
        {
            string message = VigilLocalization.GetString("IDS_NEED_TO_CHANGE_ADMIN_PASSWORD_QUESTION",
                "It has been detected that the user account \"[YYY]\" on the [XXX] does not meet basic password complexity requirements and is considered to be insecure. " +
                "It is strongly recommended that your password be updated to increase security. Would you like to update your password now?");
            // The placeholders in the localized text are swapped for the product name and the
            // connected username.
            message = message.Replace("[XXX]", "ZentaDex");
            message = message.Replace("[YYY]", server.Username);
            string title = VigilLocalization.GetString("IDS_WARNING_INSECURE_PASSWORD_DETECTED", "Warning: Insecure Password Detected");
            if (await Prompt(message, title, VigilMessageBox.Icon.Warning, VigilMessageBox.Buttons.YesNo) == VigilMessageBox.Result.Yes)
            {
                SelectedUserItem = new UserDataGridItem() { Groupname = settingsUser.GroupName, Username = settingsUser.UserName };
                return true;
            }
        }

        return false;
    }

    #region Header
    /// <summary>
    /// Read once from AppSettings at construction.
    /// </summary>
    private readonly bool testMode;
    /// <summary>
    /// Interface ID matched by IP to the host at construction; stays null when none matched.
    /// </summary>
    private readonly string connectionNetworkInterfaceID;
    #endregion

    #region General Camera Stuff
    private SettingsWindowViewModel.AudioRecordingDeviceItem selectedAudioRecordingDeviceItem;
    private SettingsWindowViewModel.AudioTalkDeviceItem selectedAudioTalkDeviceItem;
    private SettingsWindowViewModel.CameraItem selectedCameraItem;
    private SettingsWindowViewModel.VigilAnalyticRuleItem selectedAnalyticRuleItem;
    private SettingsWindowViewModel.VideoMaxFPSItem selectedVideoMaxFPSItem;
    private int currentCamera;
    private bool videoEnabled, videoPaused;
    private bool applyToAll;
    /// <summary>
    /// Taken in ReloadSettings and read by OnCancel.
    /// </summary>
    private VigilCameraSetupRoot originalCameraSetupRoot;
    private bool cameraTabEventHandlersRegistered;

    public string LastSettingsChangeTime { get; set; } = "";

    /// <summary>
    /// These collections are readonly, so their instances never change; bound views track them as
    /// their contents are rebuilt.
    /// </summary>
    private readonly ObservableCollection<AudioRecordingDeviceItem> audioRecordingDeviceItems = new();
    private readonly ObservableCollection<AudioTalkDeviceItem> audioTalkDeviceItems = new();
    private readonly ObservableCollection<string> audioChatDeviceItems = new();
    private readonly ObservableCollection<string> priorityAudioChannelItems = new();
    private readonly ObservableCollection<string> priorityAudioTalkDeviceItems = new();

    private List<string> NewDriverCandidates { get; set; } = new List<string>();

    private readonly ObservableCollection<CameraItem> cameraItemsByDisplayOrder = new();
    private readonly List<CameraItem> cameraItemsByChannelOrder = new();
    private readonly List<VigilCameraControlCaps> cameraControlItems = new();
    private readonly ObservableCollection<VigilAnalyticRuleItem> analyticRuleItems = new();
    private readonly ObservableCollection<Hardware.AnalogResolution> resolutionItems = new();
    private readonly ObservableCollection<string> recordSpeedItems = new();
    private readonly ObservableCollection<VideoMaxFPSItem> videoMaxFPSItems = new();
    private readonly ObservableCollection<VigilCameraLensCaps> cameraLensTypeItems = new();
    /// <summary>
    /// Ticks every 500 ms on the UI dispatcher.
    /// </summary>
    private readonly DispatcherTimer setLiveChannelImageLevelsTimer = new DispatcherTimer(){ Interval = TimeSpan.FromMilliseconds(500) };
    #endregion General Camera Stuff

    #region POS
    private readonly List<POSTypeItem> posSerialParserTypes = new();
    private readonly List<POSTypeItem> posTCPParserTypes = new();
    private readonly List<POSTypeItem> posUDPParserTypes = new();
    private readonly ObservableCollection<POSTypeItem> posParserTypeItems = new();
    private readonly ObservableCollection<POSCOMPortItem> posCOMPortItems = new();
    private SettingsWindowViewModel.POSCOMPortItem selectedCOMPortItem;
    private SettingsWindowViewModel.POSIgnoreFieldItem selectedPOSIgnoreFieldItem;
    private SettingsWindowViewModel.POSAlarmRelayItem selectedPOSAlarmRelayItem;
    private int currentPOSConnection = 1;
    private readonly ObservableCollection<POSLocalInterfaceItem> posLocalInterfaceItems = new();
    private readonly ObservableCollection<POSIgnoreFieldItem> posIgnoreFieldItems = new();
    private readonly ObservableCollection<POSCurrencySymbolItem> posCurrencySymbolItems = new();
    private readonly ObservableCollection<POSAlarmRelayItem> posAlarmRelayItems = new();

    public List<string> POSConnections { get; } = new();
    public List<string> POSConnectionTypes { get; } = new();

    #endregion POS

    #region Email
    private readonly ObservableCollection<EmailMasterListGridItem> emailMasterListGridItems = new();
    private readonly ObservableCollection<EmailRecipientGridItem> emailRecipientGridItems = new();
    private SettingsWindowViewModel.EmailMasterListGridItem selectedEmailMasterListItem;
    private SettingsWindowViewModel.EmailRecipientGridItem selectedEmailRecipientItem;
    #endregion Email

    #region Media Drives
    private readonly ObservableCollection<DestinationGridItem> videoDestItems = new();
    private readonly ObservableCollection<DestinationGridItem> backupDestItems = new();
    private readonly ObservableCollection<DestinationGridItem> exportDestItems = new();
    private readonly ObservableCollection<DestinationGridItem> audioDestItems = new();
    private SettingsWindowViewModel.DestinationGridItem selectedVideoDestItem;
    private SettingsWindowViewModel.DestinationGridItem selectedBackupDestItem;
    private SettingsWindowViewModel.DestinationGridItem selectedExportDestItem;
    private SettingsWindowViewModel.DestinationGridItem selectedAudioDestItem;
    #endregion Media Drives

    #region OS Settings
    private ObservableCollection<NetworkInterfaceItem> networkInterfaceItems = new();
    private NetworkInterfaceItem? selectedNetworkInterfaceItem;

    private ObservableCollection<VigilTimeZoneItem> timeZoneItems = new();
    private VigilTimeZoneItem? selectedTimeZoneItem;

    private bool _DHCPFactoryConfig;
    private bool _DHCPClearLeases;

    private bool displayedEditNetworkInterfaceWarning;
    #endregion OS Settings

    #region Relays/Alarms
    /// <summary>
    /// Start at -1, outside any valid list position.
    /// </summary>
    private int currentDIOInputIndex = -1;
    private int currentDIOPredicateInputIndex = -1;
    private int currentDIOOutputIndex = -1;
    private readonly ObservableCollection<string> dioInputItems = new();
    private readonly ObservableCollection<string> dioPredicateInputItems = new();
    private readonly ObservableCollection<string> dioOutputItems = new();
    private readonly ObservableCollection<SequenceMonitorItem> sequenceMonitorItems = new();
    private readonly ObservableCollection<SequenceCameraItem> sequenceCameraItems = new();
    private readonly ObservableCollection<ForcePortItem> forcePortItems = new();
    private SettingsWindowViewModel.SequenceMonitorItem selectedSequenceMonitorItem;
    private SettingsWindowViewModel.SequenceCameraItem selectedSequenceCameraItem;
    private SettingsWindowViewModel.ForcePortItem selectedForcePortItem;
    private VigilCOMPort? selectedCOMPort;
    #endregion Relays/Alarms

    #region VigilConnect
    private string originalVigilConnectSettings = "";
    #endregion VigilConnect

    #region Users
    private readonly ObservableCollection<GroupItem> groupItems = new();
    private readonly ObservableCollection<PermissionDataGridItem> currentPermissionItems = new();
    private PermissionDataGridItem? selectedGroupPermissionItem;
    private GroupItem? selectedGroupItem;
    private UserDataGridItem? selectedUserItem;
    private bool groupPermissionsUpdating;
    private string permissionSearchTerm = "";

    private bool canToggleManagedByVCM;
    #endregion Users

    #region VCA Core
    /// <summary>
    /// State for the VCA Core tab, which appears only when VCACoreAvailable passes its version
    /// check.
    /// </summary>
    private readonly ObservableCollection<VCAServerItem> vcaServerItems = new();
    private readonly ObservableCollection<VCAServerChannelItem> vcaServerChannelItems = new();
    private VCAServerItem? selectedVCAServerItem;
    private VCAServerChannelItem? selectedVCAServerChannelItem;
    #endregion VCA Core
}
