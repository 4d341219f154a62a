/*
 * Backs a dialog that edits the alarm alert settings of one camera and rule, either as a motion
 * alarm or as a video analytics alert. The constructor works on the result of Clone on the passed
 * settings and on each recipient, and callers read back Settings, EmailRecipients, PostMotionTimer
 * and ApplyScheduleToAll. SetupComboBoxItems builds the input, relay, camera and monitor lists
 * from the configuration root and server caps. Bound properties turn combo indices and check boxes
 * into Settings fields, and some setters call RefreshUI on the properties that depend on them. The
 * command handlers open child dialogs and copy results back only when OK is set, and OnTestEmail
 * sends a message through the server service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Text;
using Vigil.Avalonia;
using Vigil.Avalonia.ViewModels;
using ZentaDex.Settings.Capabilities;
using ZentaDex.Settings.Configuration;
using ZentaDex.Settings.Configuration.CameraSetup;
using Vigil.Localization;
using ZentaDex.Settings.Configuration.EmailOverview;
using ZentaDex.Settings.Configuration.RelaysAlarms;
using ZentaDex.Net;
using ZentaDex.Settings.Support;

namespace ZentaDex.Settings.UI.ViewModels;

public class AlarmAlertSettingsWindowViewModel : ViewModelBase
{
    private readonly VigilConfigurationRoot vigilSettings;

    public VigilAlarmAlertSettings Settings { get; private set; }
    public bool ApplyScheduleToAll { get; private set; }

    private readonly int camera;
    private readonly int ruleId;

    public enum AlarmAlertType
    {
        MotionAlarm,
        VideoAnalytics
    }

    private readonly AlarmAlertType alertType;

    private readonly ZentaDexService serverService;

    private readonly ZentaDexCaps serverCaps;
    public AlarmAlertSettingsWindowViewModel(AlarmAlertType alertType, List<VigilEmailRecipient> recipients, VigilAlarmAlertSettings settings, int postMotionTimer, int camera, int ruleId, VigilConfigurationRoot vigilSettings, ZentaDexCaps serverCaps, ZentaDexService serverService)
    {
        this.alertType = alertType;
        // Every edit goes to this Clone result, so the caller gets the edited values from Settings
        // once the dialog is accepted.
        Settings = settings.Clone();
        PostMotionTimer = postMotionTimer;
        this.vigilSettings = vigilSettings;
        this.camera = camera;
        this.ruleId = ruleId;
        this.serverService = serverService;
        this.serverCaps = serverCaps;

        // This must run after Settings is assigned, because camera items read
        // Settings.RelatedChannels. It must also run before the next check, because
        // requiredInputItems is empty until it has run.
        SetupComboBoxItems();

        // A stored input index past the end of the list falls back to 0, the None entry. For
        // example, with two inputs in total the list has 3 items, so a stored 5 becomes 0. The
        // check reads the passed settings but writes the working Settings.
        if (settings.RequiredInput >= requiredInputItems.Count)
        {
            Settings.RequiredInput = 0;
        }

        foreach (VigilEmailRecipient recipient in recipients)
        {
            EmailRecipients.Add(recipient.Clone());
        }
    }

    private readonly List<ComboBoxItem> requiredInputItems = [];
    private readonly List<ComboBoxItem> outputRelayItems = [];
    private readonly List<CameraItem> relatedCameraItems = [];
    private readonly List<string> monitorItems = [];

    public List<VigilEmailRecipient> EmailRecipients { get; private set; } = [];

    private void SetupComboBoxItems()
    {
        requiredInputItems.Add(
            new ComboBoxItem
            {
                Name = VigilLocalization.GetString("IDS_NONE", "None")
            });

        outputRelayItems.Add(
            new ComboBoxItem
            {
                Name = VigilLocalization.GetString("IDS_NONE", "None")
            });

        // Numbering starts at 1 because index 0 is None, and it runs on across all devices. A
        // device with 2 inputs followed by one with 3 gives IDs 1 to 5, so each item's ID equals
        // its list position.
        int inputUsed = 1;
        int outputUsed = 1;
        foreach (VigilDIODevice diodev in vigilSettings.RelaysAlarms.DIODevices)
        {
            List<string> inputNames = diodev.InputNames;
            // ReSharper disable once LoopCanBeConvertedToQuery
            foreach (string input in inputNames)
            {
                requiredInputItems.Add(new ComboBoxItem
                {
                    Name = $"{inputUsed}: {input}",
                    ID = inputUsed
                });
                inputUsed++;
            }

            List<string> outputNames = diodev.OutputNames;
            // ReSharper disable once LoopCanBeConvertedToQuery
            foreach (string output in outputNames)
            {
                outputRelayItems.Add(new ComboBoxItem
                {
                    Name = $"{outputUsed}: {output}",
                    ID = outputUsed
                });
                outputUsed++;
            }
        }

        // Cameras are listed in DisplayOrder, but their channels are stored 1-based (Channel + 1),
        // the same form RelatedChannels holds.
        foreach (VigilCameraSettings c in vigilSettings.CameraSetup.CameraSettings.OrderBy(c => c.DisplayOrder))
        {
            CameraItem item = new CameraItem
            {
                Name = c.Name,
                Channel = c.Channel + 1,
                Enabled = Settings.RelatedChannels.Contains(c.Channel + 1)
            };
            // Enabled was set in the initializer before this subscription, so building the list
            // raises no update. Later toggles keep Settings.RelatedChannels in step.
            item.Updated += CameraItemUpdated;
            relatedCameraItems.Add(item);
        }

        monitorItems.Add(VigilLocalization.GetString("IDS_NONE", "None"));
       
        // On a board where IsHikCard is true, i = 1 is skipped and the rest shift down by one.
        // With MaxMonitors = 4 that gives "1", "2", "3", otherwise "1" to "4". MonitorIndex stores
        // the combo position, so 0 means None and the last position means All Monitors.
        for (int i = 1; i <= serverCaps.MaxMonitors; i++)
        {
            if(Hardware.IsHikCard(serverCaps.BoardTypeID))
            {
                if(i > 1)
                {
                    monitorItems.Add((i - 1).ToString());
                }
            }
            else
            {
                monitorItems.Add(i.ToString());
            }
        }

        monitorItems.Add(VigilLocalization.GetString("IDS_ALL_MONITORS", "All Monitors"));
    }

    /// <summary>
    /// Adds a channel only if it is absent, which keeps repeated Enabled = true events from adding
    /// duplicates. Disabling removes the channel.
    /// </summary>
    private void CameraItemUpdated(object? sender, EventArgs e)
    {
        if (sender is CameraItem camera)
        {
            if (camera.Enabled)
            {
                if (!Settings.RelatedChannels.Contains(camera.Channel))
                {
                    Settings.RelatedChannels.Add(camera.Channel);
                }
            }
            else
            {
                Settings.RelatedChannels.Remove(camera.Channel);
            }
        }
    }


    /// <summary>
    /// This runs as async void, so callers do not wait for the dialog. The camera field is used as
    /// a position in CameraSettings to build the title. Schedule and ApplyScheduleToAll change only
    /// when the schedule dialog returns OK.
    /// </summary>
    private async void EditSchedule()
    {
        EnumScheduleType sched = alertType == AlarmAlertType.MotionAlarm ? EnumScheduleType.MotionAlarm : EnumScheduleType.AlarmAlert;

        ScheduleWindowViewModel context = new ScheduleWindowViewModel(sched, Settings.Schedule, vigilSettings)
        {
            Title = VigilLocalization.GetString("IDS_SCHEDULE", "Schedule") + " - " + vigilSettings.CameraSetup.CameraSettings[camera].Name
        };

        await ShowDialog(context);

        if (context.OK)
        {
            Settings.Schedule = context.Schedule;
            ApplyScheduleToAll = context.ApplyAll;
        }
    }

    public string Title => alertType == AlarmAlertType.MotionAlarm ? VigilLocalization.GetString("IDS_MOTION_ALARM_SETTINGS", "Motion Alarm Settings") : VigilLocalization.GetString("IDS_VA_ALERT_SETTINGS_CAPTION", "Video Analytics Alert Settings");

    /// <summary>
    /// Priority is 1-based and the combo index is 0-based, so index 0 maps to priority 1.
    /// </summary>
    public int AlarmPriorityIndex
    {
        get { return Settings.Priority - 1; }
        set { Settings.Priority = value + 1; }
    }

    public bool ScheduleEnabled
    {
        get => Settings.UseSchedule;
        set
        {
            Settings.UseSchedule = value;
            RefreshUI(nameof(ScheduleEnabled));

            // Ticking the box opens the schedule editor at once, and the setter returns before
            // that dialog closes. Unticking leaves Settings.Schedule as it was.
            if (value)
            {
                EditSchedule();
            }
        }
    }

    //
    // Video Analytics only
    //

    public bool RequiredInputAvailable => alertType == AlarmAlertType.VideoAnalytics;
    public List<ComboBoxItem> RequiredInputItems => requiredInputItems;

    public int RequiredInputItemIndex
    {
        // The index is stored as RequiredInput directly, which works because each item's ID equals
        // its position. The constructor reset keeps it inside the list.
        get { return Settings.RequiredInput; }
        set { Settings.RequiredInput = value; }
    }
    
    //
    // Both
    //

    public List<ComboBoxItem> OutputRelayItems => outputRelayItems;

    public int OutputRelayIndex
    {
        // Index 0 is the None entry, and then OutputRelayEnabled is false.
        get { return Settings.Relay; }
        set
        {
            Settings.Relay = value;
            RefreshUI(nameof(OutputRelayEnabled));
        }
    }
    
    public bool OutputRelayEnabled => Settings.Relay > 0;

    public int TriggerModeIndex
    {
        // Pulsed maps to index 0 and any other index clears it.
        get { return Settings.Pulsed ? 0 : 1; }
        set { Settings.Pulsed = value == 0; }
    }

    //
    // Motion Alarm Only
    // 

    public bool PostMotionAvailable => alertType == AlarmAlertType.MotionAlarm ? true : false;
    /// <summary>
    /// This value is not written into Settings; the caller reads it from the view model.
    /// </summary>
    public int PostMotionTimer { get; set; }

    public bool LocalAlarm
    {
        get => Settings.LocalAlarm;
        set => Settings.LocalAlarm = value;
    }

    public List<CameraItem> RelatedCameraItems => relatedCameraItems;
    public List<string> MonitorItems => monitorItems;

    public int MonitorIndex
    {
        get => Settings.MonitorOut;
        set => Settings.MonitorOut = value;
    }
    
    //
    // Both
    //

    public bool AudioEnabled
    {
        get => Settings.AudioAlertType != EnumAlarmAudioNotifyType.Off;
        set
        {
            // Turning audio on always picks SystemBeeps, even if WaveFile was chosen before.
            Settings.AudioAlertType = value ? EnumAlarmAudioNotifyType.SystemBeeps : EnumAlarmAudioNotifyType.Off;
            RefreshUI(nameof(AudioEnabled));
            RefreshUI(nameof(SystemBeepEnabled));
            RefreshUI(nameof(WaveFileEnabled));
        }
    }

    public bool SystemBeepEnabled
    {
        get => Settings.AudioAlertType == EnumAlarmAudioNotifyType.SystemBeeps;
        set {
            // The beep and wave-file options act as a pair. Clearing beeps while audio is on
            // switches to WaveFile, and while audio is Off the type stays Off.
            if (value) 
            {
                Settings.AudioAlertType = EnumAlarmAudioNotifyType.SystemBeeps;
            }
            else if (Settings.AudioAlertType != EnumAlarmAudioNotifyType.Off)
            {
                Settings.AudioAlertType = EnumAlarmAudioNotifyType.WaveFile;
            }
            RefreshUI(nameof(SystemBeepEnabled));
            RefreshUI(nameof(WaveFileEnabled));
        }
    }

    public string AudioFile
    {
        get => Settings.AudioAlertFile;
        set 
        { 
            Settings.AudioAlertFile = value;
            RefreshUI(nameof(AudioFile));
        }
    }

    public bool WaveFileEnabled => Settings.AudioAlertType == EnumAlarmAudioNotifyType.WaveFile;

    public bool AutoAckEnabled
    {
        get => Settings.AutoAckTimeout > 0;
        set
        {
            // The sign of AutoAckTimeout stores the enabled state and the magnitude keeps the
            // time. For example, 30000 becomes -30000 when disabled and 30000 again when enabled.
            // A value of 0 stays 0, so AutoAckEnabled stays false.
            Settings.AutoAckTimeout = Math.Abs(Settings.AutoAckTimeout) * (value ? 1 : -1);
            RefreshUI(nameof(AutoAckEnabled));
        }
    }
    public int AutoAckTimeout
    {
        // Settings holds milliseconds and the UI shows seconds, with integer division dropping any
        // remainder.
        get => Math.Abs(Settings.AutoAckTimeout) / 1000;
        // The setter always writes a non-negative value, so setting the timeout also clears a
        // disabled sign. For example, -30000 with 45 entered becomes 45000, and AutoAckEnabled
        // turns true.
        set { Settings.AutoAckTimeout = value * 1000; }
    }

    public bool EmailEnabled
    {
        get => Settings.EmailSettings.Enabled;
        set
        {
            Settings.EmailSettings.Enabled = value;
            RefreshUI(nameof(EmailEnabled));
        }
    }

    public bool EmailSleepEnabled
    {
        get => Settings.EmailSettings.SleepEnabled;
        set
        {
            Settings.EmailSettings.SleepEnabled = value;
            RefreshUI(nameof(EmailSleepEnabled));
        }
    }

    public int EmailSleepTimeout
    {
        get => Settings.EmailSettings.SleepTimeout;
        set
        {
            Settings.EmailSettings.SleepTimeout = value;
        }
    }


    //
    // File System Browser
    //

    public async void OnAudioFile()
    {
        // The path is split at the last server-side separator, and pathName keeps the trailing
        // separator. With "/" as the separator, "/snd/alarm.wav" gives "/snd/" and "alarm.wav". A
        // path with no separator gives empty values for both parts.
        string path = AudioFile.Trim();
        string pathName = path.Contains(serverCaps.DirectorySeparator) ? path.Substring(0, path.LastIndexOf(serverCaps.DirectorySeparator) + 1) : "";
        string fileName = path.Contains(serverCaps.DirectorySeparator) ? path.Substring(path.LastIndexOf(serverCaps.DirectorySeparator) + 1, path.Length - (path.LastIndexOf(serverCaps.DirectorySeparator) + 1)) : "";
        FileSystemBrowserWindowViewModel context = new FileSystemBrowserWindowViewModel(true, pathName, fileName, "wav", serverCaps, serverService, false)
        {
            FileMustExist = true
        };

        await ShowDialog(context);

        if (context.OK)
        {
            AudioFile = context.SelectedPath + context.FileNameWithExtension;
        }
    }

    public void OnEditSchedule()
    {
        EditSchedule();
    }

    /// <summary>
    /// The child dialog gets the current email settings and recipients. On OK both are replaced
    /// with the dialog's versions.
    /// </summary>
    public async void OnEmailSettings()
    {
        EmailSettingsWindowViewModel context = new EmailSettingsWindowViewModel(
            Settings.EmailSettings,
            EmailRecipients,
            (alertType == AlarmAlertType.MotionAlarm ? EnumEmailNotificationType.MotionAlarm : EnumEmailNotificationType.AlarmAlert),
            camera,
            ruleId,
            vigilSettings.EmailOverview.DefaultEmailFriendlyName,
            vigilSettings.EmailOverview.DefaultEmailAddress,
            true);

        await ShowDialog(context);

        if (context.OK)
        {
            Settings.EmailSettings = context.Settings;
            EmailRecipients = context.EmailRecipients;
        }
    }

    
    public async void OnTestEmail()
    {
        // With no recipients the user is told so, and the method returns before the busy indicator
        // is shown.
        if (EmailRecipients.Count == 0)
        {
            await Prompt(VigilLocalization.GetString("IDS_MOM_TEST_EMAIL_NO_RECIPIENTS", "There are no email recipients. Please add at least one email recipient and try again."), 
                         icon: VigilMessageBox.Icon.Info, 
                         buttons: VigilMessageBox.Buttons.Ok);
            return;
        }

        List<string> toAddress = [];
        List<string> ccAddress = [];
        List<string> bccAddress = [];

        // Any recipient type other than To or CC goes to the BCC list.
        foreach (VigilEmailRecipient recipient in EmailRecipients)
        {
            if (recipient.RecipientType == EnumEmailRecipientType.To)
            {
                toAddress.Add(recipient.Address);
            }
            else if (recipient.RecipientType == EnumEmailRecipientType.CC)
            {
                ccAddress.Add(recipient.Address);
            }
            else
            {
                bccAddress.Add(recipient.Address);
            }
        }

        List<string> cameras = new List<string>();
        // Camera names are added only when still shots are attached. Channels are 1-based, so
        // channel - 1 is a position in CameraSettings, and channels outside 1 to Count are
        // skipped.
        if(Settings.EmailSettings.AttachStillShot)
        {
            foreach(int channel in Settings.RelatedChannels)
            {
                if(channel >= 1 && channel <= vigilSettings.CameraSetup.CameraSettings.Count)
                {
                    cameras.Add(vigilSettings.CameraSetup.CameraSettings[channel - 1].Name);
                }
            }
        }

        // The localized test subject has its placeholder replaced and is wrapped in asterisks. It
        // also starts the message body.
        string subject = $"*{VigilLocalization.GetString("IDS_TEST_EMAIL_DEFAULT_SUBJECT", "Test Message from [XXX]").
            Replace("[XXX]", VigilLocalization.GetString("IDS_DVR_SERVER", "ZentaDex"))}*";

        string msg = $"{subject}\r\n\r\n{Settings.EmailSettings.Body}\r\n\r\n{VigilLocalization.GetString("IDS_CAMERA", "Camera")}: {string.Join(", ", cameras)}\r\n{VigilLocalization.GetString("IDS_SITENAME", "Site Name")}: {vigilSettings.ServerSettings.SiteName}\r\n{VigilLocalization.GetString("IDS_TIMESTAMP", "Timestamp")}: {DateTime.Now}\r\n";
        
        ShowBusy(VigilLocalization.GetString("IDS_VESW_INTERNET_CONNECTIVITY_TESTING", "Testing", withEllipses: true));

        // Credentials depend on the auth type, and any type not listed here sends both as empty
        // strings.
        string clientID = "";
        string clientSecret = "";
        switch (vigilSettings.EmailOverview.SMTPAuthType)
        {
            case VigilEmailSMTPAuthType.Google:
                clientID = vigilSettings.EmailOverview.GoogleClientID;
                clientSecret = vigilSettings.EmailOverview.GoogleClientSecret;
                break;
            case VigilEmailSMTPAuthType.Outlook:
                clientID = vigilSettings.EmailOverview.OutlookClientID;
                clientSecret = vigilSettings.EmailOverview.OutlookClientSecret;
                break;
            case VigilEmailSMTPAuthType.LoginPassword:
                clientID = vigilSettings.EmailOverview.SMTPUser;
                clientSecret = vigilSettings.EmailOverview.SMTPPassword;
                break;
        }

        // Each recipient list is joined with ';'. The subject is the test subject followed by the
        // configured subject.
        ZentaDexService.TestEmailResult result = await serverService.TestEmail(
            vigilSettings.EmailOverview.SMTPAuthType,
            vigilSettings.EmailOverview.SMTPServerLocation,
            vigilSettings.EmailOverview.SMTPPort,
            vigilSettings.EmailOverview.SMTPSSLRequired,
            vigilSettings.EmailOverview.SMTPTLSRequired,
            vigilSettings.EmailOverview.SMTPAuthenticationRequired,
            clientID,
            clientSecret,
            vigilSettings.EmailOverview.OutlookTenantID,
            vigilSettings.EmailOverview.GoogleRefreshToken,
            vigilSettings.EmailOverview.DefaultEmailFriendlyName,
            vigilSettings.EmailOverview.DefaultEmailAddress,
            string.Join(';', toAddress),
            string.Join(';', ccAddress),
            string.Join(';', bccAddress),
            $"{subject} {Settings.EmailSettings.Subject}",
            msg);

        // The busy indicator is closed before either result prompt is shown.
        CloseBusy();

        if (result.Success)
        {
            await Prompt(VigilLocalization.GetString("IDS_TEST_EMAIL_SENT", "The test email message has been sent."),
                         icon: VigilMessageBox.Icon.Info,
                         buttons: VigilMessageBox.Buttons.Ok);
        }
        else
        {
            string error = VigilLocalization.GetString("IDS_TEST_EMAIL_SEND_ERROR", "There was an error in sending the test email message. Please check your settings and try again.");
            // Server error details are appended only when they contain non-whitespace text.
            if (!string.IsNullOrWhiteSpace(result.Error))
            {
                error += Environment.NewLine + Environment.NewLine + VigilLocalization.GetString("IDS_DETAILS", "Details") + ": " + result.Error;
            }

            await Prompt(error,
                         icon: VigilMessageBox.Icon.Error,
                         buttons: VigilMessageBox.Buttons.Ok);
        }
    }

    // 
    // OK / Cancel
    //

    public void OnOK()
    {
        // OK is set before Close so that the owner sees the dialog as accepted. OnCancel closes
        // without setting it.
        OK = true;
        Close();
    }

    public void OnCancel()
    {
        Close();
    }

    /// <summary>
    /// One combo entry. ToString returns Name so the list shows the label.
    /// </summary>
    public class ComboBoxItem
    {
        public int ID { get; set; }
        public string Name { get; set; } = "";

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// A row in the related-camera list. Every set of Enabled raises Updated, even when the value
    /// is unchanged.
    /// </summary>
    public class CameraItem
    {
        public event EventHandler? Updated;

        public int Channel { get; set; }

        private bool enabled;
        public bool Enabled
        {
            get => enabled;
            set
            {
                enabled = value;
                Updated?.Invoke(this, new EventArgs());
            }
        }

        public string Name { get; set; } = "";
    }
}
