/*
 * Binds the settings window's recording, camera control, video loss, audio priority and analytics
 * controls to the selected camera's settings object, `CurrentCameraSettings`. Most setters write
 * either to that camera or, when `applyToAll` is set, to every entry in
 * `settings.CameraSetup.CameraSettings`. They then call `SetDirty` and, where other properties
 * derive from the changed value, `RefreshUI` with those property names. Several properties map
 * between combo box indexes and stored values, and some setters skip their write while
 * `RefreshingUI` is true so a refresh does not write back into the model. The command methods at
 * the end reset one or all cameras and reorder channels through the display-order list.
 */
using ReactiveUI;
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Vigil.Localization;
using Vigil.Avalonia.ViewModels;
using Vigil.Avalonia;

using ZentaDex.Settings.Support;
using ZentaDex.Settings.Capabilities;
using static ZentaDex.Settings.Support.Hardware;
using ZentaDex.Settings.Configuration;
using ZentaDex.Settings.Configuration.COMPorts;
using ZentaDex.Settings.Configuration.RelaysAlarms;
using ZentaDex.Settings.Configuration.CameraSetup;
using ZentaDex.Settings.Configuration.ExternalAnalytics;


namespace ZentaDex.Settings.UI.ViewModels
{
    public partial class SettingsWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// The getter matches `resolutionItems` against the current camera's stored resolution. If
        /// none matches, it falls back to the first item and writes that resolution into the
        /// settings, so a read can change the model without calling `SetDirty`. With an empty list
        /// it returns null. The setter ignores null, and in apply-to-all mode it gives every camera
        /// the same resolution without checking that camera's own list.
        /// </summary>
        public AnalogResolution SelectedResolutionItem
        {
            get
            {
                AnalogResolution item = resolutionItems.FirstOrDefault(i => i.Resolution == CurrentCameraSettings.Resolution);
                if (item == null)
                {
                    item = resolutionItems.Count > 0 ? resolutionItems[0] : null;
                    if (item != null)
                    {
                        CurrentCameraSettings.Resolution = item.Resolution;
                    }
                }
                return item;
            }
            set
            {
                if (value != null)
                {
                    if (applyToAll)
                    {
                        settings.CameraSetup.CameraSettings.ForEach(c => {
                            c.Resolution = value.Resolution;
                        });
                    }
                    else
                    {
                        CurrentCameraSettings.Resolution = value.Resolution;
                    }
                    SetDirty();
                }
            }
        }

        public ObservableCollection<string> RecordSpeedItems => recordSpeedItems;
        /// <summary>
        /// The speed list counts as loaded only when it holds exactly two entries, matching the two
        /// indexes the property below uses.
        /// </summary>
        private bool RecordSpeedsLoaded => recordSpeedItems.Count == 2;

        /// <summary>
        /// The getter returns -1 until the list is loaded, so no entry is selected. After that it
        /// reports 1 or 0 from `RecordSpeedsEnabled`, not from the stored speed strings, so storing
        /// "-1" does not by itself change what the getter returns.
        /// </summary>
        public int RecordSpeedIndex
        {
            get
            {
                if (!RecordSpeedsLoaded) return -1;
                if (RecordSpeedsEnabled == true)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                if (RecordSpeedsLoaded && value >= 0)
                {
                    // Index 1 maps to "30" and index 0 maps to "-1". The chosen string is written
                    // into all four speed fields (Max, Constant, Motion, Alarm) so they stay
                    // equal.
                    string speedString = value == 1 ? "30" : "-1";
                    if (applyToAll)
                    {
                        settings.CameraSetup.CameraSettings.ForEach(c =>
                        {
                            // In apply-to-all mode, only channels for which `NetworkCameraEnabled`
                            // or `IsAnalogChannel` is true are changed; other channels keep their
                            // speeds. Because many entries may change, `InitializeCameraItems`
                            // then rebuilds the camera items instead of updating one.
                            if (NetworkCameraEnabled(c.Channel) || IsAnalogChannel(c.Channel))
                            {
                                c.RecordSpeeds.Max = c.RecordSpeeds.Constant = c.RecordSpeeds.Motion = c.RecordSpeeds.Alarm = speedString;
                            }
                        });
                        InitializeCameraItems();
                    }
                    else
                    {
                        CurrentCameraSettings.RecordSpeeds.Max = CurrentCameraSettings.RecordSpeeds.Constant = CurrentCameraSettings.RecordSpeeds.Motion = CurrentCameraSettings.RecordSpeeds.Alarm = speedString;
                        UpdateCameraItem(currentCamera);
                    }
                    SetDirty();
                    RefreshCameraSettings();

                    // The recording speed dialog opens only when a single camera is switched to
                    // index 1, not during a bulk change.
                    if (value == 1 && !applyToAll) 
                    {
                        ShowRecordingSpeedSettings();
                    }
                }
            }
        }

        /// <summary>
        /// This is read-only and derived from the camera's recording state and type. It is the
        /// source `RecordSpeedIndex` reads from.
        /// </summary>
        public bool RecordSpeedsEnabled { get => (IsNetworkCamera || IsAnalogChannel(-1)) && CurrentCameraSettings.IsRecording; }

        /// <summary>
        /// The getter reads only the current camera. In apply-to-all mode the setter copies one
        /// value to every camera, overwriting any per-camera differences. The value is not
        /// range-checked here.
        /// </summary>
        public int PreFrameBuffer
        {
            get => CurrentCameraSettings.PreBufferSeconds;
            set
            {
                if (applyToAll)
                {
                    settings.CameraSetup.CameraSettings.ForEach(c => {
                        c.PreBufferSeconds = value;
                    });
                }
                else
                {
                    CurrentCameraSettings.PreBufferSeconds = value;
                }
                SetDirty();
            }
        }

        /// <summary>
        /// Calls `RefreshUI` with its own name after the write, unlike the days setter below. The
        /// getter still reads only the current camera.
        /// </summary>
        public bool CameraLimitMaximumStorage
        {
            get => CurrentCameraSettings.LimitMaximumStorage;
            set
            {
                if (applyToAll)
                {
                    settings.CameraSetup.CameraSettings.ForEach(c => {
                        c.LimitMaximumStorage = value;
                    });
                }
                else
                {
                    CurrentCameraSettings.LimitMaximumStorage = value;
                }
                SetDirty();
                RefreshUI(nameof(CameraLimitMaximumStorage));
            }
        }

        /// <summary>
        /// Same apply-to-all pattern as the flag above. The day count is stored as given, with no
        /// check against the flag or any range.
        /// </summary>
        public int CameraLimitMaximumStorageDays
        {
            get => CurrentCameraSettings.LimitMaximumStorageDays;
            set
            {
                if (applyToAll)
                {
                    settings.CameraSetup.CameraSettings.ForEach(c => {
                        c.LimitMaximumStorageDays = value;
                    });
                }
                else
                {
                    CurrentCameraSettings.LimitMaximumStorageDays = value;
                }
                SetDirty();
            }
        }

        /// <summary>
        /// Mirrors `CameraLimitMaximumStorage`: it writes one camera or all cameras, marks the
        /// settings dirty and refreshes its own name.
        /// </summary>
        public bool CameraMinimumStorageEnabled
        {
            get => CurrentCameraSettings.MinimumStorageEnabled;
            set
            {
                if (applyToAll)
                {
                    settings.CameraSetup.CameraSettings.ForEach(c => {
                        c.MinimumStorageEnabled = value;
                    });
                }
                else
                {
                    CurrentCameraSettings.MinimumStorageEnabled = value;
                }
                SetDirty();
                RefreshUI(nameof(CameraMinimumStorageEnabled));
            }
        }

        public int CameraMinimumStorageDays
        {
            get => CurrentCameraSettings.MinimumStorageDays;
            set
            {
                if (applyToAll)
                {
                    settings.CameraSetup.CameraSettings.ForEach(c => {
                        c.MinimumStorageDays = value;
                    });
                }
                else
                {
                    CurrentCameraSettings.MinimumStorageDays = value;
                }
                SetDirty();
            }
        }

        /// <summary>
        /// Built once, when the type is initialized, from localized names. The list order fixes
        /// indexes 0 to 2 used by `RecordModeIndex`, and each `ID` is the stored enum value.
        /// </summary>
        public static List<ComboItem> RecordModeItems { get; } = new() {
            new ComboItem { Name = VigilLocalization.GetString("IDS_UNALARM_RECORD_MODE", "Constant"), ID = (int)VigilCameraRecordingModeSettings.RecordMode.NonAlarm },
            new ComboItem { Name = VigilLocalization.GetString("IDS_UNALARM_RECORD_MODE_MOTION_RECORDING", "Motion"), ID = (int)VigilCameraRecordingModeSettings.RecordMode.NonAlarmMotionRecording },
            new ComboItem { Name = VigilLocalization.GetString("IDS_UNALARM_RECORD_MODE_TIMED", "Timed"), ID = (int)VigilCameraRecordingModeSettings.RecordMode.UnalarmInactive }
        };

        /// <summary>
        /// The getter maps four states to indexes. The motion-alarm-only flag is checked first, so
        /// it yields 3 whatever the mode is. NonAlarm gives 0, NonAlarmMotionRecording gives 1, and
        /// any other mode, including UnalarmInactive, gives 2. For example, NonAlarmMotionRecording
        /// with the flag set reads as 3.
        /// </summary>
        public int RecordModeIndex
        {
            get
            {
                if (CurrentCameraSettings.RecordingModeSettings.MotionAlarmRecordOnly)
                {
                    return 3;
                }
                else if (CurrentCameraSettings.RecordingModeSettings.RecordingMode == (int)VigilCameraRecordingModeSettings.RecordMode.NonAlarm)
                {
                    return 0;
                }
                else if (CurrentCameraSettings.RecordingModeSettings.RecordingMode == (int)VigilCameraRecordingModeSettings.RecordMode.NonAlarmMotionRecording)
                {
                    return 1;
                }
                else
                {
                    return 2;
                }
            }
            set
            {
                if (applyToAll)
                {
                    settings.CameraSetup.CameraSettings.ForEach(c => {
                        // RecordModeItems holds three entries (indexes 0 to 2), so a value of 3
                        // stores the motion recording mode together with the flag below.
                        c.RecordingModeSettings.RecordingMode = RecordModeItems[value == 3 ? 1 : value].ID;
                        c.RecordingModeSettings.MotionAlarmRecordOnly = value == 3;
                        // Each camera's item is updated inside the loop, because every camera's
                        // mode changes in apply-to-all mode.
                        UpdateCameraItem(c.Channel);
                    });
                }
                else
                {
                    // The value must be 0 to 3; any other value indexes past `RecordModeItems` and
                    // throws. Writing the flag as `value == 3` also clears it for indexes 0 to 2.
                    CurrentCameraSettings.RecordingModeSettings.RecordingMode = RecordModeItems[value == 3 ? 1 : value].ID;
                    CurrentCameraSettings.RecordingModeSettings.MotionAlarmRecordOnly = value == 3;
                    UpdateCameraItem(currentCamera);
                }
                SetDirty();
                // These three properties are derived from `RecordingMode`, so bound controls must
                // re-read them after a mode change.
                RefreshUI(nameof(VariableSpeedVisible));
                RefreshUI(nameof(RecordScheduleVisible));
                RefreshUI(nameof(MotionRecordSettingsEnabled));

                // The schedule editor opens only when a single camera is set to Timed (index 2).
                if (value == 2 && !applyToAll)
                {
                    EditRecordingSchedule();
                }
            }
        }

        /// <summary>
        /// True only in Constant (NonAlarm) mode.
        /// </summary>
        public bool VariableSpeedVisible
        {
            get => CurrentCameraSettings.RecordingModeSettings.RecordingMode == (int)VigilCameraRecordingModeSettings.RecordMode.NonAlarm;
        }

        public bool RecordScheduleVisible
        {
            get => CurrentCameraSettings.RecordingModeSettings.RecordingMode == (int)VigilCameraRecordingModeSettings.RecordMode.UnalarmInactive;
        }


        /// <summary>
        /// `&amp;&amp;` binds tighter than `||`, so this is true in three cases: motion recording
        /// without the alarm-only flag, Timed mode, or Constant mode with variable speed. For
        /// example, Constant with `VariableSpeed` false gives false.
        /// </summary>
        public bool MotionRecordSettingsEnabled
        {
            get => 
                CurrentCameraSettings.RecordingModeSettings.RecordingMode == (int)VigilCameraRecordingModeSettings.RecordMode.NonAlarmMotionRecording && !CurrentCameraSettings.RecordingModeSettings.MotionAlarmRecordOnly ||
                CurrentCameraSettings.RecordingModeSettings.RecordingMode == (int)VigilCameraRecordingModeSettings.RecordMode.UnalarmInactive ||
                CurrentCameraSettings.RecordingModeSettings.RecordingMode == (int)VigilCameraRecordingModeSettings.RecordMode.NonAlarm &&
                    CurrentCameraSettings.RecordingModeSettings.VariableSpeed;
        }

        public int PostMotionRecordSeconds
        {
            get => CurrentCameraSettings.RecordingModeSettings.PostMotionRecordSeconds;
            set
            {
                if (applyToAll)
                {
                    settings.CameraSetup.CameraSettings.ForEach(c => {
                        c.RecordingModeSettings.PostMotionRecordSeconds = value;
                    });
                }
                else
                {
                    CurrentCameraSettings.RecordingModeSettings.PostMotionRecordSeconds = value;
                }
                SetDirty();
            }
        }

        /// <summary>
        /// `VariableSpeed` is one of the inputs to `MotionRecordSettingsEnabled`, so that property
        /// is refreshed after each write.
        /// </summary>
        public bool IsVariableRecordSpeed
        {
            get => CurrentCameraSettings.RecordingModeSettings.VariableSpeed;
            set
            {
                if (applyToAll)
                {
                    settings.CameraSetup.CameraSettings.ForEach(c => {
                        c.RecordingModeSettings.VariableSpeed = value;
                    });
                }
                else
                {
                    CurrentCameraSettings.RecordingModeSettings.VariableSpeed = value;
                }
                SetDirty();
                RefreshUI(nameof(MotionRecordSettingsEnabled));
            }
        }

        /// <summary>
        /// Writes only the current camera, whatever `applyToAll` is. Turning the alarm on opens the
        /// motion settings dialog; turning it off does not.
        /// </summary>
        public bool MotionAlarmEnabled
        {
            get => CurrentCameraSettings.RecordingModeSettings.MotionAlarmSettings.AlarmAlertSettings.Enabled;
            set
            {
                CurrentCameraSettings.RecordingModeSettings.MotionAlarmSettings.AlarmAlertSettings.Enabled = value;
                SetDirty();
                RefreshUI(nameof(MotionAlarmEnabled));

                if (value)
                {
                    ShowMotionAlarmMotionSettings();
                }
            }
        }

        /// <summary>
        /// Like the motion alarm flag, this ignores apply-to-all and changes only the current
        /// camera.
        /// </summary>
        public bool GenerateHeatmap
        {
            get => CurrentCameraSettings.RecordingModeSettings.GenerateHeatmap;
            set
            {
                CurrentCameraSettings.RecordingModeSettings.GenerateHeatmap = value;
                SetDirty();
            }
        }


        public List<VigilCameraControlCaps> CameraControlItems => cameraControlItems;

        /// <summary>
        /// The getter matches the stored `Type` against each item's `TypeID` and falls back to the
        /// item with `TypeID` 0, returning null if neither exists. The setter ignores null and then
        /// refreshes every property derived from the control type or its capabilities.
        /// </summary>
        public VigilCameraControlCaps CameraControlType
        {
            get
            {
                VigilCameraControlCaps type = cameraControlItems.FirstOrDefault(c => c.TypeID == CurrentCameraSettings.CameraControlSettings.Type);
                if (type == null)
                {
                    type = cameraControlItems.FirstOrDefault(c => c.TypeID == 0);
                }
                return type;
            }
            set
            {
                if (value != null)
                {
                    CurrentCameraSettings.CameraControlSettings.Type = value.TypeID;
                    SetDirty();
                    RefreshUI(nameof(IsCameraControlSerial));
                    RefreshUI(nameof(CameraControlAddressLabel));
                    RefreshUI(nameof(MaxCameraControlAddress));
                    RefreshUI(nameof(IsCameraControlDigitalPTZ));
                    RefreshUI(nameof(IsCameraControlDewarp));
                    RefreshUI(nameof(IsCameraControlLegacyDewarp));
                    RefreshUI(nameof(IsCameraControlRequiresLogin));
                    RefreshUI(nameof(CameraLensTypeAvailable));
                    RefreshUI(nameof(CustomCameraFOVAvailable));
                    RefreshUI(nameof(CameraControlSupportsCamera));
                    UpdateCameraItem(currentCamera);
                }
            }
        }

        /// <summary>
        /// Needs dewarp capability and a server version that `VigilVersion.CompareTo` ranks at or
        /// above the literal shown.
        /// </summary>
        public bool CameraLensTypeAvailable => IsCameraControlDewarp && new VigilVersion(caps.ServerVersion).CompareTo("12.50.0001") >= 0;
        public ObservableCollection<VigilCameraLensCaps> CameraLensTypeItems => cameraLensTypeItems;

        /// <summary>
        /// The getter returns null when no lens item has the stored `LensType`. The setter copies
        /// the lens FOV through the `CameraFOV` setter, which also refreshes and marks the settings
        /// dirty, so the FOV follows the chosen lens.
        /// </summary>
        public VigilCameraLensCaps SelectedCameraLensTypeItem
        {
            get => cameraLensTypeItems.FirstOrDefault(i => i.TypeID == CurrentCameraSettings.CameraControlSettings.LensType);
            set
            {
                if (value != null)
                {
                    CurrentCameraSettings.CameraControlSettings.LensType = value.TypeID;
                    CameraFOV = value.FOV;
                    RefreshUI(nameof(SelectedCameraLensTypeItem));
                    RefreshUI(nameof(CustomCameraFOVAvailable));
                    SetDirty();
                }
            }
        }

        /// <summary>
        /// A custom FOV is offered only when lens types are available and the stored lens type is
        /// 0.
        /// </summary>
        public bool CustomCameraFOVAvailable => CameraLensTypeAvailable && CurrentCameraSettings.CameraControlSettings.LensType == 0;

        public int CameraFOV
        {
            get => CurrentCameraSettings.CameraControlSettings.FOV;
            set
            {
                CurrentCameraSettings.CameraControlSettings.FOV = value;
                RefreshUI(nameof(CameraFOV));
                SetDirty();
            }
        }

        /// <summary>
        /// The getter falls back to the first configured port when the stored number matches none,
        /// but unlike the resolution getter it does not write that port back. It returns null when
        /// no ports exist.
        /// </summary>
        public VigilCOMPort CameraControlCOMPort
        {
            get
            {
                VigilCOMPort port = settings.COMPorts.COMPorts.FirstOrDefault(c => c.Number == CurrentCameraSettings.CameraControlSettings.COMPort);
                if (port == null && settings.COMPorts.COMPorts.Count > 0)
                {
                    port = settings.COMPorts.COMPorts[0];
                }
                return port;
            }
            set
            {
                if (value != null)
                {
                    CurrentCameraSettings.CameraControlSettings.COMPort = value.Number;
                    SetDirty();
                }
            }
        }

        public int MaxCameraControlAddress { get => CurrentCameraControlCaps.MaxAddress; }

        public int CameraControlAddress
        {
            get => CurrentCameraSettings.CameraControlSettings.Address;
            set
            {
                CurrentCameraSettings.CameraControlSettings.Address = value;
                SetDirty();
            }
        }

        public bool IsCameraControlCenterImage
        {
            get => CurrentCameraSettings.CameraControlSettings.CenterImage;
            set
            {
                CurrentCameraSettings.CameraControlSettings.CenterImage = value;
                SetDirty();
            }
        }

        public int CameraControlCameraNumber
        {
            get => CurrentCameraSettings.CameraControlSettings.CameraNumber;
            set
            {
                CurrentCameraSettings.CameraControlSettings.CameraNumber = value;
                SetDirty();
            }
        }

        public string CameraControlUsername
        {
            get => CurrentCameraSettings.CameraControlSettings.Username;
            set
            {
                CurrentCameraSettings.CameraControlSettings.Username = value;
                SetDirty();
            }
        }

        public string CameraControlPassword
        {
            get => CurrentCameraSettings.CameraControlSettings.Password;
            set
            {
                CurrentCameraSettings.CameraControlSettings.Password = value;
                SetDirty();
            }
        }

        /// <summary>
        /// Matrix control types label the address field as a monitor; other types label it as an
        /// address.
        /// </summary>
        public string CameraControlAddressLabel => CurrentCameraControlCaps.IsMatrix ?
            VigilLocalization.GetString("IDS_MONITOR", "Monitor", true, false, false, false) : VigilLocalization.GetString("IDS_ADDRESS", "Address", true, false, false, false);
        /// <summary>
        /// Type 0 counts as digital PTZ, the same ID `CameraControlType` falls back to. Serial
        /// means neither IP nor digital PTZ.
        /// </summary>
        public bool IsCameraControlSerial => !CurrentCameraControlCaps.IsIP && !IsCameraControlDigitalPTZ;
        public bool IsCameraControlDigitalPTZ => CurrentCameraSettings.CameraControlSettings.Type == 0;
        public bool IsCameraControlDewarp => CurrentCameraControlCaps.IsDewarp;
        public bool IsCameraControlLegacyDewarp => CurrentCameraControlCaps.IsLegacyDewarp;
        public bool CameraControlSupportsCamera => CurrentCameraControlCaps.SupportsCamera;
        public bool IsCameraControlRequiresLogin => CurrentCameraControlCaps.RequiresLogin;

        public bool SoftwareSignalLossEnabled
        {
            get => CurrentCameraSettings.VideoLossSettings.SoftwareDetectionEnabled;
            set
            {
                if (applyToAll)
                {
                    settings.CameraSetup.CameraSettings.ForEach(c => {
                        c.VideoLossSettings.SoftwareDetectionEnabled = value;
                    });
                }
                else
                {
                    CurrentCameraSettings.VideoLossSettings.SoftwareDetectionEnabled = value;
                }
                SetDirty();
                RefreshUI(nameof(SoftwareSignalLossEnabled));
            }
        }

        public bool RecordBlankCamera
        {
            get => CurrentCameraSettings.VideoLossSettings.RecordingEnabled;
            set
            {
                if (applyToAll)
                {
                    settings.CameraSetup.CameraSettings.ForEach(c => {
                        c.VideoLossSettings.RecordingEnabled = value;
                    });
                }
                else
                {
                    CurrentCameraSettings.VideoLossSettings.RecordingEnabled = value;
                }
                SetDirty();
            }
        }

        public int SignalLossSensitivity
        {
            get => CurrentCameraSettings.VideoLossSettings.Sensitivity;
            set
            {
                if (applyToAll)
                {
                    settings.CameraSetup.CameraSettings.ForEach(c => {
                        c.VideoLossSettings.Sensitivity = value;
                    });
                }
                else
                {
                    CurrentCameraSettings.VideoLossSettings.Sensitivity = value;
                }
                SetDirty();
                RefreshUI(nameof(SignalLossSensitivity));
                RefreshUI(nameof(SignalLossSensitivityLabel));
            }
        }

        /// <summary>
        /// Sensitivity bands: below 16 is Low, 16 to 31 is Medium, 32 to 47 is Super-High, and 48
        /// or more is Maximum. For example, 40 gives Super-High, and a negative value gives Low.
        /// </summary>
        public string SignalLossSensitivityLabel
        {
            get
            {
                int value = CurrentCameraSettings.VideoLossSettings.Sensitivity;
                if (value < 16) return VigilLocalization.GetString("IDS_LOW", "Low", false, false, false, false);
                else if (value < 32) return VigilLocalization.GetString("IDS_MEDIUM", "Medium", false, false, false, false);
                else if (value < 48) return VigilLocalization.GetString("IDS_SUPERHIGH", "Super-High", false, false, false, false);
                else return VigilLocalization.GetString("IDS_SPEEDMAXIMUM", "Maximum", false, false, false, false);
            }
        }

        /// <summary>
        /// Writes only the current camera. Enabling email opens the video-loss email settings.
        /// </summary>
        public bool VideoLossEmailEnabled
        {
            get => CurrentCameraSettings.VideoLossSettings.EmailSettings.Enabled;
            set
            {
                CurrentCameraSettings.VideoLossSettings.EmailSettings.Enabled = value;
                SetDirty();
                RefreshUI(nameof(VideoLossEmailEnabled));

                if (value)
                {
                    ShowVideoLossEmailSettings(true);
                }
            }
        }

        public bool VideoLossTriggerAvailable => VideoLossTriggerOutputDevices.Count > 0;

        /// <summary>
        /// Enabling picks the first output (index 0); disabling, or having no outputs, sets -1.
        /// This goes through the index setter, so unless `RefreshingUI` is true the relay becomes 1
        /// or 0.
        /// </summary>
        public bool VideoLossTriggerEnabled
        {
            get => CurrentCameraSettings.VideoLossSettings.TriggerEnabled;
            set
            {
                CurrentCameraSettings.VideoLossSettings.TriggerEnabled = value;
                SetDirty();
                RefreshUI(nameof(VideoLossTriggerEnabled));

                VideoLossTriggerOutputIndex = value && VideoLossTriggerOutputDevices.Count > 0 ? 0 : -1;
                RefreshUI(nameof(VideoLossTriggerOutputIndex));
            }
        }

        /// <summary>
        /// A new flat list is built on every read, joining each DIO device's output names in device
        /// order. A position in this list is the trigger index, and the stored relay is that index
        /// plus one.
        /// </summary>
        public List<string> VideoLossTriggerOutputDevices
        {
            get
            {
                List<string> devices = new List<string>();
                foreach (VigilDIODevice device in settings.RelaysAlarms.DIODevices)
                {
                    devices.AddRange(device.OutputNames);
                }
                return devices;
            }
        }

        /// <summary>
        /// The relay number is stored one above the index, so relay 0 reads as -1, meaning none
        /// selected. The setter does nothing while `RefreshingUI` is true, so index changes made
        /// during a refresh do not overwrite the relay.
        /// </summary>
        public int VideoLossTriggerOutputIndex
        {
            get => CurrentCameraSettings.VideoLossSettings.TriggerRelay - 1;
            set
            {
                if (!RefreshingUI)
                {
                    CurrentCameraSettings.VideoLossSettings.TriggerRelay = value + 1;
                    SetDirty();
                }
            }
        }

        /// <summary>
        /// Index 0 means pulsed. Any other value, not just 1, stores non-pulsed.
        /// </summary>
        public int VideoLossTriggerTypeIndex
        {
            get => CurrentCameraSettings.VideoLossSettings.TriggerPulsed ? 0 : 1;
            set
            {
                CurrentCameraSettings.VideoLossSettings.TriggerPulsed = value == 0;
                SetDirty();
            }
        }

        public ObservableCollection<string> PriorityAudioChannelItems => priorityAudioChannelItems;

        /// <summary>
        /// A stored channel name that is not in the list gives `IndexOf` -1, which is clamped to 0.
        /// On write, index 0 stores an empty string, so entry 0 works as "none", and other indexes
        /// store that entry's text. Writes are skipped while `RefreshingUI` is true.
        /// </summary>
        public int PriorityAudioChannelIndex
        {
            get => Math.Max(0, PriorityAudioChannelItems.IndexOf(CurrentCameraSettings.AudioSettings.PriorityAudioChannel));
            set
            {
                if (!RefreshingUI)
                {
                    CurrentCameraSettings.AudioSettings.PriorityAudioChannel = value > 0 ? PriorityAudioChannelItems[value] : "";
                    SetDirty();
                }
            }
        }

        public ObservableCollection<string> PriorityAudioTalkDeviceItems => priorityAudioTalkDeviceItems;

        /// <summary>
        /// Uses the same index-to-name mapping and `RefreshingUI` guard as the priority audio
        /// channel above.
        /// </summary>
        public int PriorityAudioTalkDeviceIndex
        {
            get => Math.Max(0, PriorityAudioTalkDeviceItems.IndexOf(CurrentCameraSettings.AudioSettings.PriorityAudioTalkDevice));
            set
            {
                if (!RefreshingUI)
                {
                    CurrentCameraSettings.AudioSettings.PriorityAudioTalkDevice = value > 0 ? PriorityAudioTalkDeviceItems[value] : "";
                    SetDirty();
                }
            }
        }

        public ObservableCollection<VigilAnalyticRuleItem> AnalyticRuleItems => analyticRuleItems;

        /// <summary>
        /// Raises the change for the selection, then refreshes `CanEditRule`, which depends on it.
        /// </summary>
        public VigilAnalyticRuleItem SelectedAnalyticRuleItem
        {
            get => selectedAnalyticRuleItem;
            set
            {
                this.RaiseAndSetIfChanged(ref selectedAnalyticRuleItem, value);
                RefreshUI(nameof(CanEditRule));
            }
        }

        public bool CanEditRule => selectedAnalyticRuleItem != null;
        public bool AnalyticsAvailable => analyticRuleItems.Count > 0;

        /// <summary>
        /// Only sets the mode for later writes; switching it on does not copy the current camera's
        /// values to the others.
        /// </summary>
        public bool ApplyToAll
        {
            get => applyToAll;
            set => this.RaiseAndSetIfChanged(ref applyToAll, value);
        }

        public bool CanPTZ => settingsUser.CanPTZ;
        public bool CanAudioTab => settingsUser.CanAudioTab;

        public void OnRecordingSpeedSettings()
        {
            ShowRecordingSpeedSettings();
        }

        public void OnShowCodecSettings()
        {
            ShowCodecSettings();
        }

        /// <summary>
        /// A partial reset with no confirmation. It resets picture settings, sets the resolution to
        /// the first entry of that channel's list (left unchanged if the list is empty), sets the
        /// four speeds to "30" only for recording cameras, and restores pre-buffer and
        /// maximum-storage values. Minimum storage, recording mode, camera control and video-loss
        /// settings are left as they are.
        /// </summary>
        public void OnResetCameraSettings()
        {
            if (CurrentCameraSettings != null)
            {
                List<VigilCameraSettings> cameras = new List<VigilCameraSettings>();
                if (applyToAll)
                {
                    cameras.AddRange(settings.CameraSetup.CameraSettings);
                }
                else
                {
                    cameras.Add(CurrentCameraSettings);
                }
                // One freshly constructed settings object supplies the default values for every
                // camera in the loop.
                VigilCameraSettings defaults = new VigilCameraSettings();
                foreach (VigilCameraSettings camera in cameras)
                {
                    SetDefaultPictureSettings(camera.Channel);
                    List<AnalogResolution> resolutions = GetResolutions(camera.Channel);
                    if (resolutions.Count > 0)
                    {
                        camera.Resolution = resolutions[0].Resolution;
                    }
                    if (camera.IsRecording)
                    {
                        camera.RecordSpeeds.Max = camera.RecordSpeeds.Constant = camera.RecordSpeeds.Motion = camera.RecordSpeeds.Alarm = "30";
                    }
                    camera.PreBufferSeconds = defaults.PreBufferSeconds;
                    camera.LimitMaximumStorage = defaults.LimitMaximumStorage;
                    camera.LimitMaximumStorageDays = defaults.LimitMaximumStorageDays;
                }
                SetDirty();
                RefreshUI();
            }
        }

        /// <summary>
        /// After a Yes/No prompt (any answer other than Yes aborts), replaces whole settings
        /// objects instead of editing fields. A new camera gets a 1-based name, so `CurrentCamera`
        /// 2 becomes "Cam3". `InitializeCameraItems` then rebuilds the items from the new objects.
        /// </summary>
        public async void OnResetAllCameraSettings()
        {
            if (CurrentCameraSettings != null)
            {
                string message;
                if (applyToAll)
                {
                    message = VigilLocalization.GetString("IDS_CONFIRM_RESET_ALL_CAM_SETTINGS_ALL_CAMS", "Are you sure you want to reset all settings for all cameras?", false, false, false, false);
                }
                else
                {
                    message = VigilLocalization.GetString("IDS_CONFIRM_RESET_ALL_CAM_SETTINGS", "Are you sure you want to reset all settings for this camera?", false, false, false, false);
                }
                if (await Prompt(message, null, VigilMessageBox.Icon.Confirmation, VigilMessageBox.Buttons.YesNo) != VigilMessageBox.Result.Yes)
                {
                    return;
                }
                if (applyToAll)
                {
                    for (int i = 0; i < settings.CameraSetup.CameraSettings.Count; i++)
                    {
                        // `Channel` is set to the list index, so this relies on each entry's
                        // position matching its channel number.
                        settings.CameraSetup.CameraSettings[i] = new VigilCameraSettings() { Channel = i, Name = $"Cam{i + 1}" };
                        SetDefaultPictureSettings(i);
                    }
                    // A full reset clears every external analytics device. A single-camera reset
                    // removes only devices whose 1-based camera number equals `CurrentCamera` + 1.
                    settings.ExternalAnalytics.Devices.Clear();
                }
                else
                {
                    settings.CameraSetup.CameraSettings[CurrentCamera] = new VigilCameraSettings() { Channel = CurrentCamera, Name = $"Cam{CurrentCamera + 1}" };
                    SetDefaultPictureSettings(CurrentCamera);
                    settings.ExternalAnalytics.Devices.RemoveAll(d => d.VigilCameraNumber == CurrentCamera + 1);
                }
                SetDirty();
                InitializeCameraItems();
                RefreshUI();
            }
        }
        
        /// <summary>
        /// Guarded by `CanMoveChannelUp`; it asks `MoveSelectedChannel` for the display position
        /// one lower.
        /// </summary>
        public void OnMoveChannelUp()
        {
            if (CanMoveChannelUp)
            {
                MoveSelectedChannel(CurrentCameraSettings.DisplayOrder - 1);
            }
        }
        
        /// <summary>
        /// The mirror of the move up, guarded by `CanMoveChannelDown` and aiming one display
        /// position higher.
        /// </summary>
        public void OnMoveChannelDown()
        {
            if (CanMoveChannelDown)
            {
                MoveSelectedChannel(CurrentCameraSettings.DisplayOrder + 1);
            }
        }

        /// <summary>
        /// Rebuilds the display-order list as a copy of the channel-order list, then calls
        /// `UpdateChannelDisplayOrder`. The selected item is saved before `Clear` and set again
        /// afterward through `SelectedCameraItem`.
        /// </summary>
        public void OnResetChannelOrder()
        {
            if (CanResetChannelOrder)
            {
                CameraItem selectedItem = selectedCameraItem;
                cameraItemsByDisplayOrder.Clear();
                foreach (CameraItem cameraItem in cameraItemsByChannelOrder)
                {
                    cameraItemsByDisplayOrder.Add(cameraItem);
                }
                UpdateChannelDisplayOrder();
                SetDirty();
                SelectedCameraItem = selectedItem;
            }
        }
    }
}
