/*
 * Shows the configured audio recording channels, polls the server every 200 ms for their live
 * state, and sends volume, sensitivity and start/stop changes for the selected channel. Initialize
 * builds one row per entry in settings.RecordingDevices, and the timer tick later replaces rows in
 * place by list position. The server numbers channels from 1 in row order, so rows and server
 * status lists must stay in the same order as the settings. Closing the window sets a flag that
 * keeps the timer from being restarted after a tick that is still running.
 */
using Avalonia.Threading;
using ReactiveUI;
using System;
using System.Collections.ObjectModel;
using ZentaDex.Settings.Capabilities;
using ZentaDex.Settings.Configuration.Audio;
using ZentaDex.Settings.Support;

using Vigil.Avalonia.ViewModels;
using Vigil.Localization;

namespace ZentaDex.Settings.UI.ViewModels;

public class AudioRecorderWindowViewModel : ViewModelBase
{
    private readonly VigilAudioRoot settings;
    private readonly ZentaDexService serverService;
    private readonly ZentaDexCaps serverCaps;
    /// <summary>
    /// Rows are kept in the same order as settings.RecordingDevices, because status arrays and
    /// channel numbers are matched to rows by index.
    /// </summary>
    private readonly ObservableCollection<RecordingDeviceItem> recordingDeviceItems = new();
    private RecordingDeviceItem? selectedRecordingDeviceItem;
    private readonly DispatcherTimer updateTimer;
    private int monitorVolume;
    /// <summary>
    /// Set by the Closing handler and read at the end of each tick, so an awaited server call that
    /// finishes after closing does not restart the timer.
    /// </summary>
    private bool closed;

    /// <summary>
    /// Plain data holder that raises no change events, which is why the tick swaps in a new object
    /// instead of changing fields on the existing one.
    /// </summary>
    public class RecordingDeviceItem
    {
        public bool Active { get; set; }
        public bool Recording { get; set; }
        public EnumAudioRecordMode RecordMode { get; set; }

        public VigilAudioRecordingDevice Device { get; set; } = new();
        public string Description { get; set; } = "";
        public string Status { get; set; } = "";
    }

    public AudioRecorderWindowViewModel(VigilAudioRoot settings, ZentaDexService serverService, ZentaDexCaps serverCaps, bool canModifyRecording)
    {
        this.settings = settings;
        this.serverService = serverService;
        this.serverCaps = serverCaps;

        CanModifyRecording = canModifyRecording;

        // Rows are built before the timer starts, so the first tick already has rows to match
        // against the status.
        Initialize();

        updateTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(200), DispatcherPriority.Normal, UpdateTimer_Tick);
        updateTimer.Start();

        Closing += (s, e) =>
        {
            closed = true;
            updateTimer.Stop();
        };
    }

    private void Initialize()
    {
        recordingDeviceItems.Clear();

        foreach (var device in settings.RecordingDevices)
        {
            // The description combines the channel name, the channel label from Global, and a
            // compression quality word, for example "Name [label - Compression: High]".
            string desc = device.ChannelName +
                " [" + Global.GetAudioRecordingChannelName(device, serverCaps) + " - " +
                VigilLocalization.GetString("IDS_COMPRESSION", "Compression", false, false, false, false) + ": " +
                GetAudioCompressionName(device.Compression) + "]";

            if (device.RecordingScheduleEnabled)
            {
                desc += " - " + VigilLocalization.GetString("IDS_SCHEDULE_ENABLED", "Schedule Enabled", false, false, false, false);
            }

            recordingDeviceItems.Add(new RecordingDeviceItem
            {
                Device = device,
                Description = desc,
                Status = "audio_unknown"
            });
        }
    }

    /// <summary>
    /// Gives the server's 1-based channel number: the row at index 2 is channel 3. It returns 0
    /// when nothing is selected, and also when the selected object is no longer in the list,
    /// because IndexOf then returns -1.
    /// </summary>
    private int SelectedAudioChannel
    {
        get
        {
            if (selectedRecordingDeviceItem == null)
                return 0;
            return recordingDeviceItems.IndexOf(selectedRecordingDeviceItem) + 1;
        }
    }

    /// <summary>
    /// Turns the codec into a quality word: PCM is shown by name, GSM6_10 and G726 as Medium, ADPCM
    /// and both G711 variants as High, and any other value as Unknown.
    /// </summary>
    private static string GetAudioCompressionName(EnumAudioCompression comp)
    {
        return comp switch
        {
            EnumAudioCompression.PCM => "PCM",
            EnumAudioCompression.GSM6_10 or EnumAudioCompression.G726 => VigilLocalization.GetString("IDS_MEDIUM", "Medium", false, false, false, false),
            EnumAudioCompression.ADPCM or EnumAudioCompression.G711U or EnumAudioCompression.G711A => VigilLocalization.GetString("IDS_HIGH", "High", false, false, false, false),
            _ => VigilLocalization.GetString("IDS_UNKNOWN", "Unknown", false, false, false, false),
        };
    }

    /// <summary>
    /// The checks run in order. An inactive channel counts as offline even if its recording flag is
    /// set, and only an active channel that is recording gets a status chosen by its record mode.
    /// </summary>
    private static string GetAudioStatus(bool active, bool recording, EnumAudioRecordMode mode)
    {
        if (!active)
            return "audio_offline";

        if (!recording)
            return "audio_off";

        return mode switch
        {
            EnumAudioRecordMode.RECORD_MODE_CONTINUOUS => "audio_idle",
            EnumAudioRecordMode.RECORD_MODE_MOTION => "audio_active",
            EnumAudioRecordMode.RECORD_MODE_ALARM => "audio_alarmed",
            _ => "audio_unknown"
        };
    }

    private async void UpdateTimer_Tick(object? sender, EventArgs e)
    {
        // Stops the timer while the server call is awaited, so a slow reply cannot overlap the
        // next tick; it is restarted at the end.
        updateTimer.Stop();

        var status = await serverService.GetAudioChannelStatus(-1);
        if (status != null)
        {
            int selIndex = selectedRecordingDeviceItem != null ? recordingDeviceItems.IndexOf(selectedRecordingDeviceItem) : -1;
            // The monitor meter follows only the selected row, and only if the server returned a
            // volume for that index.
            if (selIndex >= 0 && selIndex < status.AverageVolume.Count)
                MonitorVolume = status.AverageVolume[selIndex];

            // Stops at the shorter of the status list and the row list, so extra entries on either
            // side are ignored.
            for (int i = 0; i < Math.Min(status.Active.Count, recordingDeviceItems.Count); i++)
            {
                if (recordingDeviceItems[i].Active != status.Active[i] ||
                    recordingDeviceItems[i].Recording != status.Recording[i] ||
                    recordingDeviceItems[i].RecordMode != status.RecordMode[i])
                {
                    var item = new RecordingDeviceItem
                    {
                        Device = recordingDeviceItems[i].Device,
                        Description = recordingDeviceItems[i].Description,
                        Active = status.Active[i],
                        Recording = status.Recording[i],
                        RecordMode = status.RecordMode[i],
                        Status = GetAudioStatus(status.Active[i], status.Recording[i], status.RecordMode[i])
                    };
                    // Removing and inserting the row raises collection change events, so the view
                    // redraws the row with its new status.
                    recordingDeviceItems.RemoveAt(i);
                    recordingDeviceItems.Insert(i, item);

                    // The old selected object was just removed. Selecting the new object at the
                    // same index keeps SelectedAudioChannel from falling back to 0 on the next
                    // call.
                    if (selIndex >= 0)
                        SelectedRecordingDeviceItem = recordingDeviceItems[selIndex];
                }
            }
        }

        if (!closed)
            updateTimer.Start();
    }

    private async void SetChannelRecording(bool enable)
    {
        // Same rule as RecordingControlAvailable: a channel that runs on a schedule cannot be
        // started or stopped by hand, so the call is skipped silently.
        if (selectedRecordingDeviceItem != null && !selectedRecordingDeviceItem.Device.RecordingScheduleEnabled)
        {
            int channel = SelectedAudioChannel;
            // The enable value is passed for both flag arguments, so start and stop each set the
            // two flags together.
            await serverService.SetAudioChannelRecording(channel, enable, enable);
        }
    }

    private async void SetAudioVolume(int channel, EnumAudioVolumeType volumeType, int volume)
    {
        await serverService.SetAudioVolume(channel, volumeType, volume);
    }

    public ObservableCollection<RecordingDeviceItem> RecordingDeviceItems => recordingDeviceItems;

    public RecordingDeviceItem? SelectedRecordingDeviceItem
    {
        get => selectedRecordingDeviceItem;
        set
        {
            // Every dependent property is refreshed, so the sliders and labels show the newly
            // selected device's values.
            this.RaiseAndSetIfChanged(ref selectedRecordingDeviceItem, value);
            RefreshUI(nameof(RecordingControlAvailable));
            RefreshUI(nameof(DeviceSelected));
            RefreshUI(nameof(LiveVolume));
            RefreshUI(nameof(Sensitivity));
            RefreshUI(nameof(SensitivityLabel));
        }
    }

    public bool RecordingControlAvailable => selectedRecordingDeviceItem != null && !selectedRecordingDeviceItem.Device.RecordingScheduleEnabled;

    public bool DeviceSelected => selectedRecordingDeviceItem != null;

    /// <summary>
    /// Writes go into the device object taken from the settings, and the same value is sent to the
    /// server right away for the selected channel.
    /// </summary>
    public int LiveVolume
    {
        get => selectedRecordingDeviceItem?.Device.LiveVolume ?? 0;
        set
        {
            if (selectedRecordingDeviceItem != null)
            {
                selectedRecordingDeviceItem.Device.LiveVolume = value;
                RefreshUI(nameof(LiveVolume));
                SetAudioVolume(SelectedAudioChannel, EnumAudioVolumeType.LIVE_VOLUME, value);
            }
        }
    }

    public int MonitorVolume
    {
        get => monitorVolume;
        set => this.RaiseAndSetIfChanged(ref monitorVolume, value);
    }

    public int Sensitivity
    {
        get => selectedRecordingDeviceItem?.Device.DetectionVolume ?? 0;
        set
        {
            if (selectedRecordingDeviceItem != null)
            {
                selectedRecordingDeviceItem.Device.DetectionVolume = value;
                RefreshUI(nameof(Sensitivity));
                RefreshUI(nameof(SensitivityLabel));
                SetAudioVolume(SelectedAudioChannel, EnumAudioVolumeType.DETECTION_VOLUME, value);
            }
        }
    }

    public string SensitivityLabel
    {
        get
        {
            // 32 or more means "Alarm Only" and 0 or less means "Always On". Values in between map
            // to four levels through 4 - v*4/32, truncated: 31 gives Low, 24 gives Medium, 16
            // gives High, and 1 gives Super-High.
            int detectionVolume = selectedRecordingDeviceItem?.Device.DetectionVolume ?? 0;

            if (detectionVolume >= 32)
                return VigilLocalization.GetString("IDS_ALARM_ONLY", "Alarm Only", false, false, false, false);

            if (detectionVolume <= 0)
                return VigilLocalization.GetString("IDS_ALWAYS_ON", "Always On", false, false, false, false);

            int level = (int)(4 - detectionVolume * 4.0f / 32);
            return level switch
            {
                0 => VigilLocalization.GetString("IDS_LOW", "Low", false, false, false, false),
                1 => VigilLocalization.GetString("IDS_MEDIUM", "Medium", false, false, false, false),
                2 => VigilLocalization.GetString("IDS_HIGH", "High", false, false, false, false),
                _ => VigilLocalization.GetString("IDS_SUPERHIGH", "Super-High", false, false, false, false)
            };
        }
    }

    public bool CanModifyRecording { get; private set; }

    /// <summary>
    /// Goes through the property setters, so both values of 16 are sent to the server and the label
    /// becomes High.
    /// </summary>
    public void OnReset()
    {
        LiveVolume = 16;
        Sensitivity = 16;
    }

    public void OnStart()
    {
        SetChannelRecording(true);
    }

    public void OnStop()
    {
        SetChannelRecording(false);
    }

    public void OnOK()
    {
        OK = true;
        Close();
    }
}
