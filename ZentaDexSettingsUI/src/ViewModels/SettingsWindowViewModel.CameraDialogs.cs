/*
 * Holds the per-camera part of the settings window view model: it builds tooltip and
 * recording-mode text for camera items, and it opens modal dialogs for per-camera settings. Each
 * dialog follows one pattern: build a dialog view model from the current camera's settings, await
 * ShowDialog, and write results back into the shared settings object only when the dialog reports
 * OK, then call SetDirty. Several dialogs set VideoPaused while open. The network camera dialog
 * goes furthest: it reconciles audio recording devices, audio talk devices, DIO devices, camera
 * control type and external analytics devices and rules across the whole configuration. It then
 * reinitializes the affected sections and reloads the camera's lists. CurrentCamera and Channel
 * are zero-based, while camera numbers shown to users and stored on analytics devices are
 * one-based.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Controls;
using ZentaDex.Settings.Configuration;
using ZentaDex.Settings.Configuration.Audio;
using ZentaDex.Settings.Configuration.CameraSetup;
using ZentaDex.Settings.Configuration.EmailOverview;
using ZentaDex.Settings.Configuration.ExternalAnalytics;
using ZentaDex.Settings.Configuration.RelaysAlarms;
using ZentaDex.Settings.Support;
using ZentaDex.Settings.UI.Views;

namespace ZentaDex.Settings.UI.ViewModels
{
    public partial class SettingsWindowViewModel : Vigil.Avalonia.ViewModels.ViewModelBase
    {
        #region Private Methods

        /// <summary>
        /// Builds a tooltip of newline-joined lines: the camera number (Channel + 1, so channel 0
        /// shows as camera 1) and the recording mode text. Only for a recording channel whose
        /// network camera is enabled does it add the address, or "N/A" when the address is empty,
        /// and an analytics line.
        /// </summary>
        private string GetCameraToolTip(VigilCameraSettings cam)
        {
            var ttLines = new List<string>();

            ttLines.Add($"{Vigil.Localization.VigilLocalization.GetString("IDS_CAMERA", "Camera", true, false, false, false)} {cam.Channel + 1}");
            ttLines.Add(Vigil.Localization.VigilLocalization.GetString("IDS_RECORDINGMODE", "Recording Mode", true, false, false, false) + " " + GetRecordModeName(cam));
            if (cam.IsRecording && NetworkCameraEnabled(cam.Channel))
            {
                string sAddr = !String.IsNullOrEmpty(cam.NetworkCameraSettings.Address) ? cam.NetworkCameraSettings.Address : "N/A";
                ttLines.Add(Vigil.Localization.VigilLocalization.GetString("IDS_IPADDRESS", "IP Address", true, false, false, false) + " " + sAddr);
                // A missing device makes the lookup null and ?? false treats it as disabled, so
                // the analytics line appears only when a device mapped to this one-based camera
                // number exists and is enabled.
                if (settings.ExternalAnalytics.Devices.FirstOrDefault(d => d.VigilCameraNumber == (cam.Channel + 1))?.Enabled ?? false)
                {
                    ttLines.Add(Vigil.Localization.VigilLocalization.GetString("IDS_MOTION_ANALYTICS", "Video Analytics", true, false, false, false) + " " + Vigil.Localization.VigilLocalization.GetString("IDS_ENABLED", "Enabled", false, false, false, false));
                }
            }

            return String.Join(Environment.NewLine, ttLines);
        }

        /// <summary>
        /// The checks are ordered and the first match wins. A channel that is neither
        /// network-enabled nor analog reports Inactive even if IsRecording is true. A recording
        /// channel with MotionAlarmRecordOnly reports Alarm Only whatever its RecordingMode is. Any
        /// mode other than constant or motion falls through to Schedule.
        /// </summary>
        private string GetRecordModeName(VigilCameraSettings cam)
        {
            if (!NetworkCameraEnabled(cam.Channel) && !IsAnalogChannel(cam.Channel))
            {
                return Vigil.Localization.VigilLocalization.GetString("IDS_INACTIVE", "Inactive", false, false, false, false);
            }
            if (!cam.IsRecording)
            {
                return Vigil.Localization.VigilLocalization.GetString("IDS_DISABLED", "Disabled", false, false, false, false);
            }
            if (cam.RecordingModeSettings.MotionAlarmRecordOnly)
            {
                return Vigil.Localization.VigilLocalization.GetString("IDS_ALARM_ONLY", "Alarm Only", false, false, false, false);
            }
            if (cam.RecordingModeSettings.RecordingMode == VigilRecordingModes.VRM_CONSTANT)
            {
                return Vigil.Localization.VigilLocalization.GetString("IDS_CONSTANT", "Constant", false, false, false, false);
            }
            if (cam.RecordingModeSettings.RecordingMode == VigilRecordingModes.VRM_MOTION)
            {
                return Vigil.Localization.VigilLocalization.GetString("IDS_MOTION", "Motion", false, false, false, false);
            }
            return Vigil.Localization.VigilLocalization.GetString("IDS_SCHEDULE", "Schedule", false, false, false, false);
        }

        /// <summary>
        /// Reloads the record speed, resolution and analytic rule lists for the current camera,
        /// then updates its list item and the UI; dialogs call this after changing camera settings.
        /// </summary>
        private void RefreshCameraSettings()
        {
            LoadRecordSpeedItems();
            LoadResolutionItems();
            LoadAnalyticRules();
            UpdateCameraItem(CurrentCamera);
            RefreshUI();
        }

        /// <summary>
        /// Rebuilds analyticRuleItems from the current camera's rules, skipping rules whose name is
        /// null or empty, and wires each new item's Updated event so that later edits reach the
        /// settings.
        /// </summary>
        private void LoadAnalyticRules()
        {
            analyticRuleItems.Clear();
            foreach (VigilAnalyticRule rule in CurrentCameraSettings.AnalyticRules.Where(r => !String.IsNullOrEmpty(r.Name)))
            {
                VigilAnalyticRuleItem ruleItem = new VigilAnalyticRuleItem { Rule = rule };
                ruleItem.Updated += AnalyticRuleItem_Updated;
                analyticRuleItems.Add(ruleItem);
            }

            RefreshUI("AnalyticsAvailable");
        }

        /// <summary>
        /// Any edit to a rule item first syncs the external analytics rules and then marks the
        /// settings as changed.
        /// </summary>
        private void AnalyticRuleItem_Updated(object? sender, EventArgs e)
        {
            SyncExternalAnalyticRules();
            SetDirty();
        }
        /// <summary>
        /// Passes the current speeds, whether the camera is a network camera and a hardware check
        /// on caps; on cancel the stored speeds stay as they were.
        /// </summary>
        private async void ShowRecordingSpeedSettings()
        {
            RecordingSpeedWindowViewModel context = new RecordingSpeedWindowViewModel(CurrentCameraSettings.RecordSpeeds, IsNetworkCamera, Support.Hardware.IsV250OrV500(caps));
            await ShowDialog(context);
            if (context.OK)
            {
                settings.CameraSetup.CameraSettings[CurrentCamera].RecordSpeeds = context.Settings;
                SetDirty();
            }
        }

        private async void ShowCodecSettings()
        {
            // Live video stays paused for as long as the dialog is open and resumes afterwards
            // whether the user accepts or cancels.
            VideoPaused = true;
            CodecSettingsWindowViewModel context = new CodecSettingsWindowViewModel(CurrentCameraSettings.CodecSettings, CurrentCameraSettings, caps, server, VideoMaxFPS);
            await ShowDialog(context);
            if (context.OK)
            {
                // With applyToAll, every camera, the current one included, receives the result of
                // its own Clone call instead of the dialog's Settings object.
                if (applyToAll)
                {
                    settings.CameraSetup.CameraSettings.ForEach(c => c.CodecSettings = context.Settings.Clone());
                }
                else
                {
                    CurrentCameraSettings.CodecSettings = context.Settings;
                }
                SetDirty();
            }
            VideoPaused = false;
        }

        private async void ShowPushStillShotSettings()
        {
            // The push still shot settings belong to the camera setup as a whole, while the
            // append-timestamp flag belongs to the current camera; OK writes both.
            PushStillShotSettingsWindowViewModel context = new PushStillShotSettingsWindowViewModel(settings.CameraSetup.PushStillShotSettings, CurrentCameraSettings.PushStillShotAppendTimestamp, true, true, server);
            await ShowDialog(context);
            if (context.OK)
            {
                settings.CameraSetup.PushStillShotSettings = context.Settings;
                CurrentCameraSettings.PushStillShotAppendTimestamp = context.AppendTimestamp;
                SetDirty();
            }
        }

        /// <summary>
        /// When disableOnCancel is true, cancelling turns the network camera back off and restores
        /// oldRecordSpeeds, while accepting goes straight on to the recording speed dialog.
        /// </summary>
        private async void ShowNetworkCameraSettings(bool disableOnCancel, VigilRecordSpeeds oldRecordSpeeds)
        {
            VideoPaused = true;

            // Analytics devices are keyed by one-based camera number, so CurrentCamera 2 looks for
            // device number 3; null means none is configured.
            VigilAnalyticsDevice? analyticsDevice = settings.ExternalAnalytics.Devices.FirstOrDefault(d => d.VigilCameraNumber == (CurrentCamera + 1));

            NetworkCameraSettings ipCamSettings;
            // On an analog-support channel that still holds its analog-support configuration, the
            // dialog starts from a new enabled NetworkCameraSettings instead of the stored one.
            if ( IsAnalogSupportChannel() && CurrentCameraSettings.NetworkCameraSettings.IsAnalogSupportConfig)
            {
                ipCamSettings = new () { Enable = true };
            }
            else
            {
                ipCamSettings = CurrentCameraSettings.NetworkCameraSettings;
            }
            NetworkCameraSettingsWindowViewModel context = new(ipCamSettings, analyticsDevice, CurrentCamera, settings, caps, server, VideoMaxFPS);
            await ShowDialog(context);
            if (context.OK)
            {
                bool bAudioDevChanged = false;
                bool bDIODevChanged = false;

                // The accepted settings are stored first; the device reconciliation below reads
                // address, ports, credentials and type from context.Settings.
                CurrentCameraSettings.NetworkCameraSettings = context.Settings;
                // On a change of audio recording channel name, devices matching the dialog's
                // address (case-insensitive) and RTSP port are removed. A new device is added only
                // when the new name is non-empty and both the camera-type and audio-type
                // capability lookups succeed.
                if (context.OriginalAudioRecordingChannelName != context.NewAudioRecordingChannelName)
                {
                    AudioRecordingDevicesDirty = true;
                    bAudioDevChanged = true;
                    settings.Audio.RecordingDevices.RemoveAll(d => d.IP.ToLower() == context.Address.ToLower() && d.IPPort == context.RTSPPort);
                    if (!string.IsNullOrEmpty(context.NewAudioRecordingChannelName) && caps.IPCameraCaps.TryGetValue(context.Settings.Type, out Capabilities.VigilIPCameraCaps ipCaps) &&
                        caps.IPAudioCaps.TryGetValue(ipCaps.AudioType, out Capabilities.VigilIPAudioCaps audioCaps))
                    {
                        VigilAudioRecordingDevice audioDev = new VigilAudioRecordingDevice
                        {
                            Source = caps.AudioSourceIP,
                            ChannelName = context.NewAudioRecordingChannelName,
                            IPAudioType = ipCaps.AudioType,
                            IP = context.Settings.Address,
                            Username = context.Settings.UserName,
                            Password = context.Settings.Password,
                            RelatedCamera = CurrentCamera,
                            Compression = Support.EnumAudioCompression.Default,
                            SubChannel = context.Settings.Channel
                        };
                        // Audio capability names containing this string choose port and URL by
                        // stream type: an H264Ex stream uses the RTSP port and camera URL, any
                        // other stream uses IPPort and leaves URL unset here.
                        if (audioCaps.Name.ToLower().Contains("hikvision"))
                        {
                            if (ipCaps.StreamTypes.TryGetValue(context.Settings.StreamType, out Capabilities.VigilIPCameraCaps.VigilStreamType? streamTypeCaps)
                                && streamTypeCaps.IsH264Ex)
                            {
                                audioDev.IPPort = context.Settings.RTSPPort;
                                audioDev.URL = context.Settings.URL;
                            }
                            else
                            {
                                audioDev.IPPort = context.Settings.IPPort;
                            }
                        }
                        else
                        {
                            // For other audio types the port is RTSP when the camera caps support
                            // RTSP audio, else IPPort, and the URL is the capability's DefaultURL
                            // when it is non-empty, else the camera URL.
                            audioDev.IPPort = ipCaps.SupportAudioRTSP ? context.Settings.RTSPPort : context.Settings.IPPort;
                            if (!String.IsNullOrEmpty(audioCaps.DefaultURL))
                            {
                                audioDev.URL = audioCaps.DefaultURL;
                            }
                            else
                            {
                                audioDev.URL = context.Settings.URL;
                            }
                        }
                        settings.Audio.RecordingDevices.Add(audioDev);
                    }

                    // Re-points every camera's priority audio channel: one naming the old channel
                    // follows the rename, and one naming a channel no longer among the recording
                    // devices is cleared to an empty string.
                    foreach (VigilCameraSettings camSettings in settings.CameraSetup.CameraSettings.Where(c => !String.IsNullOrEmpty(c.AudioSettings.PriorityAudioChannel)))
                    {
                        if (camSettings.AudioSettings.PriorityAudioChannel == context.OriginalAudioRecordingChannelName)
                        {
                            camSettings.AudioSettings.PriorityAudioChannel = context.NewAudioRecordingChannelName;
                        }
                        else if (!settings.Audio.RecordingDevices.Any(d => d.ChannelName == camSettings.AudioSettings.PriorityAudioChannel))
                        {
                            camSettings.AudioSettings.PriorityAudioChannel = "";
                        }
                    }
                    // The current camera always takes the new name, so removing its audio channel
                    // leaves its priority channel empty.
                    CurrentCameraSettings.AudioSettings.PriorityAudioChannel = context.NewAudioRecordingChannelName;
                }
                // Audio talk devices follow the same remove, add and re-point steps. The AudioTalk
                // flag is set on ipCamSettings from whether the new talk name is non-empty.
                if (context.OriginalAudioTalkName != context.NewAudioTalkName)
                {
                    bAudioDevChanged = true;
                    ipCamSettings.AudioTalk = !String.IsNullOrEmpty(context.NewAudioTalkName);
                    settings.Audio.AudioTalkDevices.RemoveAll(d => d.IP.ToLower() == context.Address.ToLower() && d.RTSPPort == context.RTSPPort);
                    // Adding a talk device needs three capability lookups to succeed; its
                    // description is the talk capability's display name, "@" and the camera
                    // address.
                    if (!String.IsNullOrEmpty(context.NewAudioTalkName) && caps.IPCameraCaps.TryGetValue(context.Settings.Type, out Capabilities.VigilIPCameraCaps ipCaps) &&
                        caps.AudioTalkDeviceCaps.TryGetValue(ipCaps.AudioTalkType, out Capabilities.VigilAudioTalkCaps talkCaps) &&
                        caps.IPAudioCaps.TryGetValue(ipCaps.AudioType, out Capabilities.VigilIPAudioCaps audioCaps))
                    {
                        settings.Audio.AudioTalkDevices.Add(new VigilAudioTalkDevice
                        {
                            DeviceName = context.NewAudioTalkName,
                            IPAudioDevType = ipCaps.AudioTalkType,
                            IP = context.Settings.Address,
                            HTTPPort = context.Settings.IPPort,
                            RTSPPort = context.Settings.RTSPPort,
                            Username = context.Settings.UserName,
                            Password = context.Settings.Password,
                            DeviceDesc = talkCaps.DisplayName + "@" + context.Settings.Address,
                            URL = !String.IsNullOrEmpty(audioCaps.DefaultURL) ? audioCaps.DefaultURL : context.Settings.URL
                        });
                    }

                    // Each camera's priority talk device follows a rename or is cleared when no
                    // talk device of that name remains.
                    foreach (VigilCameraSettings camSettings in settings.CameraSetup.CameraSettings.Where(c => !String.IsNullOrEmpty(c.AudioSettings.PriorityAudioTalkDevice)))
                    {
                        if (camSettings.AudioSettings.PriorityAudioTalkDevice == context.OriginalAudioTalkName)
                        {
                            camSettings.AudioSettings.PriorityAudioTalkDevice = context.NewAudioTalkName;
                        }
                        else if (!settings.Audio.AudioTalkDevices.Any(d => d.DeviceName == camSettings.AudioSettings.PriorityAudioTalkDevice))
                        {
                            camSettings.AudioSettings.PriorityAudioTalkDevice = "";
                        }
                    }
                    CurrentCameraSettings.AudioSettings.PriorityAudioTalkDevice = context.NewAudioTalkName;
                }
                // A change of either DIO address or port removes devices matching the original
                // address (case-insensitive) and port. A new device is added only for a non-empty
                // new address with both lookups succeeding, and it takes its input and output
                // counts from the DIO caps. bDIODevChanged is set even when nothing is added.
                if (context.OriginalDIOIP != context.NewDIOIP || context.OriginalDIOPort != context.NewDIOPort)
                {
                    settings.RelaysAlarms.DIODevices.RemoveAll(d => d.IP.ToLower() == context.OriginalDIOIP.ToLower() && d.IPPort == context.OriginalDIOPort);
                    if (!String.IsNullOrEmpty(context.NewDIOIP) && caps.IPCameraCaps.TryGetValue(context.Settings.Type, out Capabilities.VigilIPCameraCaps ipCaps) &&
                        caps.DIODeviceCaps.TryGetValue(ipCaps.DIODeviceType, out Capabilities.VigilDIOCaps dioCaps))
                    {
                        settings.RelaysAlarms.DIODevices.Add(new VigilDIODevice
                        {
                            DeviceType = ipCaps.DIODeviceType,
                            NumInputs = dioCaps.InputCount,
                            NumOutputs = dioCaps.OutputCount,
                            IP = context.Settings.Address,
                            IPPort = context.Settings.IPPort,
                            Username = context.Settings.UserName,
                            Password = context.Settings.Password
                        });
                    }
                    bDIODevChanged = true;
                }
                // When camera control is active, a type of None is replaced by the camera caps'
                // control type and a type already chosen is kept. When control is inactive, the
                // type is reset to None.
                if (context.CameraControlActive)
                {
                    if (CurrentCameraSettings.CameraControlSettings.Type == VigilCameraControlTypes.None &&
                        caps.IPCameraCaps.TryGetValue(context.Settings.Type, out Capabilities.VigilIPCameraCaps ipCaps))
                    {
                        CurrentCameraSettings.CameraControlSettings.Type = ipCaps.CameraControlType;
                    }
                }
                else
                {
                    CurrentCameraSettings.CameraControlSettings.Type = VigilCameraControlTypes.None;
                }

                // With no analytics device from the dialog, this camera's device entry and all its
                // external rules are removed, while internal rules stay.
                if (context.AnalyticsDevice == null)
                {
                    settings.ExternalAnalytics.Devices.RemoveAll(d => d.VigilCameraNumber == (CurrentCamera + 1));
                    CurrentCameraSettings.AnalyticRules.RemoveAll(r => r.IsExternalRule);
                }
                else
                {
                    // A disabled device loses its rule mappings, so no external rules are built
                    // for it below.
                    if (!context.AnalyticsDevice.Enabled)
                    {
                        context.AnalyticsDevice.Rules.Clear();
                    }
                    // The new rule list starts from the camera's internal rules; the external ones
                    // are added from the device's mappings.
                    List<VigilAnalyticRule> rules = new (CurrentCameraSettings.AnalyticRules.Where(r => !r.IsExternalRule));

                    // Each mapping reuses the existing external rule with the same name and device
                    // short name, keeping its ID, or else creates a new one. Writing rule.ID back
                    // into the mapping links the device mapping to the camera rule. If the device
                    // type has no caps entry, only the internal rules remain.
                    if (caps.AnalyticsDeviceCaps.TryGetValue(context.AnalyticsDevice.DeviceTypeID, out Capabilities.VigilAnalyticsDeviceCaps devCaps))
                    {
                        foreach (var ruleMap in context.AnalyticsDevice.Rules)
                        {
                            var rule = CurrentCameraSettings.AnalyticRules.FirstOrDefault(r => r.IsExternalRule && r.Name == ruleMap.Name && r.TypeName == devCaps.DeviceNameShort);
                            if (rule == null)
                            {
                                rule = new VigilAnalyticRule
                                {
                                    Name = ruleMap.Name,
                                    TypeName = devCaps.DeviceNameShort,
                                    IsExternalRule = true,
                                };
                            }
                            rule.Enabled = ruleMap.Enabled;
                            // The flag is inverted: a silent mapping (Silent true) gives a rule
                            // whose alarm alert is disabled.
                            rule.AlarmAlertSettings.Enabled = !ruleMap.Silent;
                            rule.DisplayType = ruleMap.DisplayOption;
                            rule.IsPrivateRule = ruleMap.IsPrivate;
                            rule.AlarmAlertSettings.Priority = ruleMap.Priority;
                            ruleMap.VigilRuleID = rule.ID;
                            rules.Add(rule);
                        }
                    }

                    // After the next steps, the external analytics list holds
                    // context.AnalyticsDevice as the only device for this camera, and the camera's
                    // rules are the rebuilt list.
                    settings.ExternalAnalytics.Devices.RemoveAll(d => d.VigilCameraNumber == (CurrentCamera + 1));
                    settings.ExternalAnalytics.Devices.Add(context.AnalyticsDevice);

                    settings.ExternalAnalytics.Devices.RemoveAll(d => d.VigilCameraNumber == (CurrentCamera + 1));
                    CurrentCameraSettings.AnalyticRules.RemoveAll(r => r.IsExternalRule);
                    settings.ExternalAnalytics.Devices.Add(context.AnalyticsDevice);
                    CurrentCameraSettings.AnalyticRules = rules;
                }

                // After marking the settings changed, it rebuilds the dependent sections: the
                // audio section when any audio device changed, and the DIO inputs and outputs and
                // then the relay and alarm section when DIO devices changed, followed by a prompt
                // the user must close.
                SetDirty();
                if (bAudioDevChanged)
                {
                    InitializeAudio();
                }
                if (bDIODevChanged)
                {
                    Global.UpdateDIOInputAndOutputs(settings.RelaysAlarms.DIODevices, caps);
                    InitializeRelaysAlarms();
                    string text = Vigil.Localization.VigilLocalization.GetString("IDS_DIO_HARDWARE_CHANGED", "Installed DIO hardware has changed. Please check your settings. Auxiliary serial port changes will take effect once settings are saved.", false, false, false, false);
                    await Prompt(text);
                }

                // AnalyticRules may have been replaced, so the rule items are rebuilt;
                // RefreshCameraSettings also reloads the speed and resolution lists and updates
                // the camera item.
                LoadAnalyticRules();
                RefreshUI();
                RefreshCameraSettings();

                if (disableOnCancel)
                {
                    ShowRecordingSpeedSettings();
                }
            }
            else if (disableOnCancel)
            {
                // On cancel with disableOnCancel, the network camera is disabled and the old
                // speeds are restored (a null oldRecordSpeeds keeps the current ones); an
                // analog-support channel gets its analog-support configuration applied again.
                CurrentCameraSettings.NetworkCameraSettings.Enable = false;

                CurrentCameraSettings.RecordSpeeds = oldRecordSpeeds ?? CurrentCameraSettings.RecordSpeeds;

                if (IsAnalogSupportChannel())
                {
                    CurrentCameraSettings.NetworkCameraSettings.SetAnalogSupportConfigParamters(currentCamera);
                }
                
                RefreshCameraSettings();
            }

            VideoPaused = false;
        }

        /// <summary>
        /// Edits the motion settings of the recording mode; the null argument means no alarm vector
        /// settings take part in this dialog.
        /// </summary>
        private async void ShowMotionSettings()
        {
            VideoPaused = true;
            MotionSettingsWindowViewModel context = new MotionSettingsWindowViewModel(CurrentCameraSettings.RecordingModeSettings.MotionSettings, null, CurrentCamera, server, VideoMaxFPS);
            await ShowDialog(context);
            if (context.OK)
            {
                CurrentCameraSettings.RecordingModeSettings.MotionSettings = context.Settings;
                SetDirty();
            }
            VideoPaused = false;
        }

        /// <summary>
        /// The motion-alarm variant passes the vector settings as well; a null vector result
        /// becomes a new default instance, so the field is never null after OK.
        /// </summary>
        private async void ShowMotionAlarmMotionSettings()
        {
            VideoPaused = true;
            MotionSettingsWindowViewModel context = new MotionSettingsWindowViewModel(CurrentCameraSettings.RecordingModeSettings.MotionAlarmSettings.MotionSettings, CurrentCameraSettings.RecordingModeSettings.MotionAlarmSettings.MotionAlarmVectorSettings, CurrentCamera, server, VideoMaxFPS);
            await ShowDialog(context);
            if (context.OK)
            {
                CurrentCameraSettings.RecordingModeSettings.MotionAlarmSettings.MotionSettings = context.Settings;
                CurrentCameraSettings.RecordingModeSettings.MotionAlarmSettings.MotionAlarmVectorSettings = context.VectorSettings ?? new ();
                SetDirty();
            }
            VideoPaused = false;
        }

        /// <summary>
        /// Only this camera's Motion email recipients are passed in. On OK they are all replaced by
        /// the dialog's list, and each address not yet in the master list is added once.
        /// </summary>
        private async void ShowMotionAlarmSettings()
        {
            List<VigilEmailRecipient> originalMotionAlarmRecipients = settings.EmailOverview.EmailRecipients
                .Where(m => m.NotificationType == EnumEmailNotificationType.Motion && m.Camera == CurrentCamera).ToList();
            AlarmAlertSettingsWindowViewModel context = new (AlarmAlertSettingsWindowViewModel.AlarmAlertType.MotionAlarm, originalMotionAlarmRecipients, CurrentCameraSettings.RecordingModeSettings.MotionAlarmSettings.AlarmAlertSettings, CurrentCameraSettings.RecordingModeSettings.MotionAlarmSettings.PostMotionTimer, CurrentCamera, 0, settings, caps, server);
            await ShowDialog(context);
            if (context.OK)
            {
                CurrentCameraSettings.RecordingModeSettings.MotionAlarmSettings.AlarmAlertSettings = context.Settings;
                CurrentCameraSettings.RecordingModeSettings.MotionAlarmSettings.PostMotionTimer = context.PostMotionTimer;

                settings.EmailOverview.EmailRecipients.RemoveAll(m => m.NotificationType == ZentaDex.Settings.Support.EnumEmailNotificationType.Motion && m.Camera == CurrentCamera);
                foreach (var recipient in context.EmailRecipients)
                {
                    settings.EmailOverview.EmailRecipients.Add(recipient);
                    if (!settings.EmailOverview.EmailMasterList.Contains(recipient.Address))
                    {
                        settings.EmailOverview.EmailMasterList.Add(recipient.Address);
                    }
                }

                // The schedule is copied to every camera, the current one included; each gets a
                // new list built from the current camera's spans, so later adding or removing
                // spans on one camera's list does not change the others.
                if (context.ApplyScheduleToAll)
                {
                    foreach (VigilCameraSettings cam in settings.CameraSetup.CameraSettings)
                    {
                        cam.RecordingModeSettings.MotionAlarmSettings.AlarmAlertSettings.Schedule = new List<VigilScheduleSpan>(CurrentCameraSettings.RecordingModeSettings.MotionAlarmSettings.AlarmAlertSettings.Schedule);
                    }
                }

                SetDirty();
            }
        }

        /// <summary>
        /// Works like the motion alarm recipients but for VideoLoss notifications. When
        /// disableOnCancel is true, cancelling turns video loss email off.
        /// </summary>
        private async void ShowVideoLossEmailSettings(bool disableOnCancel)
        {
            List<VigilEmailRecipient> originalList = settings.EmailOverview.EmailRecipients
                .Where(m => m.NotificationType == EnumEmailNotificationType.VideoLoss && m.Camera == CurrentCamera).ToList();
            EmailSettingsWindowViewModel context = new (CurrentCameraSettings.VideoLossSettings.EmailSettings, originalList, EnumEmailNotificationType.VideoLoss, CurrentCamera, -1, settings.EmailOverview.DefaultEmailFriendlyName, settings.EmailOverview.DefaultEmailAddress, false);
            await ShowDialog(context);
            if (context.OK)
            {
                CurrentCameraSettings.VideoLossSettings.EmailSettings = context.Settings;
                settings.EmailOverview.EmailRecipients.RemoveAll(m => m.NotificationType == ZentaDex.Settings.Support.EnumEmailNotificationType.VideoLoss && m.Camera == CurrentCamera);
                foreach (VigilEmailRecipient recipient in context.EmailRecipients)
                {
                    if (!settings.EmailOverview.EmailMasterList.Contains(recipient.Address))
                    {
                        settings.EmailOverview.EmailMasterList.Add(recipient.Address);
                    }
                    settings.EmailOverview.EmailRecipients.Add(recipient);
                }
                SetDirty();
            }
            else if (disableOnCancel)
            {
                VideoLossEmailEnabled = false;
            }
        }
        #endregion
    }
}
