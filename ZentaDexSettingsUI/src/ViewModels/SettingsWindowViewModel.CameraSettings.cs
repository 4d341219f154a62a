/*
 * Handles the camera-setup part of the settings window. Edits made through modal dialogs and bound
 * properties are written into the shared settings model, and SetDirty then marks that there are
 * unsaved changes. Per-camera properties act on CurrentCameraSettings, or on every camera when
 * applyToAll is set. Picture-level changes restart a timer, and SetLiveChannelImageLevels then
 * stops it and sends the levels to the server. Channel helpers classify each channel as analog,
 * analog-support or network, and those answers drive the resolution and record-speed lists, the
 * default picture values and validation. Camera items are kept in two collections, one by channel
 * and one by display order, and the display index is written back to each channel's DisplayOrder.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Avalonia.Threading;
using Avalonia.Data.Converters;
using DynamicData;
using ReactiveUI;
using Vigil.Avalonia;
using ZentaDex.Net;
using Vigil.Avalonia.ViewModels;
using Vigil.Localization;
using ZentaDex.Settings.Configuration.CameraSetup;
using ZentaDex.Settings.Configuration.EmailOverview;
using ZentaDex.Settings.Configuration.Audio;
using ZentaDex.Settings.Configuration.ExternalAnalytics;
using ZentaDex.Settings.Configuration;
using ZentaDex.Settings.Capabilities;
using ZentaDex.Settings.Support;
using static ZentaDex.Settings.Support.Hardware;
using System.Linq;
using Avalonia.Layout;
using Avalonia;
using Avalonia.Animation.Easings;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reactive;
using Avalonia.Media;
using Avalonia.Controls;

namespace ZentaDex.Settings.UI.ViewModels
{
	public partial class SettingsWindowViewModel : ViewModelBase
	{
		/// <summary>
		/// Opens the schedule dialog on the current camera's record schedule. If the user confirms,
		/// the result goes either to every camera or only to the current one, and the settings are
		/// marked dirty.
		/// </summary>
		public async void EditRecordingSchedule() {
			var context = new ScheduleWindowViewModel(EnumScheduleType.Record, CurrentCameraSettings.RecordSchedule, settings)
			{
				Title = $"{VigilLocalization.GetString("IDS_SCHEDULE", "Schedule")} - {CurrentCameraSettings.Name}"
			};
			await ShowDialog(context);
			if (context.OK)
			{
				if (context.ApplyAll)
				{
					// Each camera gets its own new List, so no two cameras share one list
					// instance. The span objects inside are not copied.
					settings.CameraSetup.CameraSettings.ForEach(c => c.RecordSchedule = new List<VigilScheduleSpan>(context.Schedule));
				}
				else
				{
					CurrentCameraSettings.RecordSchedule = context.Schedule;
				}
				SetDirty();
			}
		}
		/// <summary>
		/// On OK, the edited rule replaces the old one at the same position in both the camera's
		/// rule list and analyticRuleItems. It then pushes external rule state to the matching
		/// device and replaces this rule's email recipients.
		/// </summary>
		public async void EditSelectedAnalyticRule()
		{
			if (selectedAnalyticRuleItem != null)
			{
				// Only recipients bound to this rule's ID go to the dialog. For example, when rule
				// 3 is being edited, only AnalyticRule recipients with VARule 3 are passed.
				var usersToNotify = settings.EmailOverview.EmailRecipients.Where(m => (m.NotificationType == EnumEmailNotificationType.AnalyticRule && m.VARule == selectedAnalyticRuleItem.Rule.ID)).ToList();
				var context = new EditRuleWindowViewModel(selectedAnalyticRuleItem.Rule, selectedAnalyticRuleItem.Rule.TypeName, CurrentCamera, usersToNotify, settings, caps, server);
				await ShowDialog(context);
				if (context.OK)
				{
					// The index found in the settings list is also used on analyticRuleItems, so
					// both lists must hold the rules in the same order.
					int ix = CurrentCameraSettings.AnalyticRules.IndexOf(selectedAnalyticRuleItem.Rule);
					CurrentCameraSettings.AnalyticRules.RemoveAt(ix);
					CurrentCameraSettings.AnalyticRules.Insert(ix, context.Rule);
					analyticRuleItems.RemoveAt(ix);
					var newItem = new VigilAnalyticRuleItem { Rule = context.Rule };
					// The replacement item needs its own subscription so that changes made through
					// it reach AnalyticRuleItem_Updated.
					newItem.Updated += AnalyticRuleItem_Updated;
					analyticRuleItems.Insert(ix, newItem);
					SelectedAnalyticRuleItem = newItem;

					SyncExternalAnalyticRules();

					// Update email recipient list
					settings.EmailOverview.EmailRecipients.RemoveAll(m => (m.NotificationType == EnumEmailNotificationType.AnalyticRule && m.VARule == context.Rule.ID));
					// The old recipients for this rule ID were removed just above, so a confirmed
					// edit replaces them rather than adding to them. Any address not yet in the
					// master list is added once.
					foreach (var er in context.EmailRecipients)
					{
						settings.EmailOverview.EmailRecipients.Add(er);
						if (!settings.EmailOverview.EmailMasterList.Contains(er.Address))
						{
							settings.EmailOverview.EmailMasterList.Add(er.Address);
						}
					}
					SetDirty();
				}
			}
		}

		/// <summary>
		/// Copies Enabled and DisplayType from the current camera's external rules onto the
		/// same-named rules of the analytics device bound to this camera. Without a bound device,
		/// nothing changes.
		/// </summary>
		private void SyncExternalAnalyticRules()
		{
			// Device camera numbers are one-based while CurrentCamera is zero-based, so camera
			// index 0 matches VigilCameraNumber 1.
			VigilAnalyticsDevice dev = settings.ExternalAnalytics.Devices.FirstOrDefault(d => (d.VigilCameraNumber == (CurrentCamera + 1)));
			if (dev != null)
			{
				// Keep enabled state and display settings in sync between the external analytic settings and camera rules
				foreach (var rule in CurrentCameraSettings.AnalyticRules.Where(r => r.IsExternalRule))
				{
					// Only the first device rule with a matching name is updated. Camera rules
					// with no name match are skipped.
					var externalAnalytic = dev.Rules.FirstOrDefault(r => r.Name == rule.Name);
					if (externalAnalytic != null)
					{
						externalAnalytic.Enabled = rule.Enabled;
						externalAnalytic.DisplayOption = rule.DisplayType;
					}
				}
			}
		}

		/// <summary>
		/// Clears the backing field and refills it through ResolutionItems, which returns that same
		/// collection.
		/// </summary>
		private void LoadResolutionItems() {
			resolutionItems.Clear();
			foreach (AnalogResolution camERes in GetResolutions(currentCamera)) {
				ResolutionItems.Add(camERes);
			}
		}

		/// <summary>
		/// Returns a single NotApplicable or Network placeholder when the resolution is not chosen
		/// here, or the hardware's supported analog resolutions otherwise. An out-of-range index
		/// gives an empty list. The checks run in order, so a network camera with recording off
		/// shows "Recording Disabled", not "Set by Camera".
		/// </summary>
		private List<AnalogResolution> GetResolutions(int camera) {
			var ret = new List<AnalogResolution>();
			if (camera >= 0 && camera < settings.CameraSetup.CameraSettings.Count) {
				VigilCameraSettings cameraSettings = settings.CameraSetup.CameraSettings[camera];
				if (!NetworkCameraEnabled(cameraSettings.Channel) && !IsAnalogChannel(camera)) {
					// Inactive Camera
					ret.Add(new AnalogResolution { Resolution = EnumChannelResolution.NotApplicable, Description = VigilLocalization.GetString("IDS_INACTIVE_CAMERA", "Inactive Camera")});
				} else if (!cameraSettings.IsRecording) {
                    // Recording Disabled
                    ret.Add(new AnalogResolution { Resolution = EnumChannelResolution.NotApplicable, Description = VigilLocalization.GetString("IDS_RECORDING_DISABLED", "Recording Disabled") });
                } else if (NetworkCameraEnabled(cameraSettings.Channel)) {
					// Set by Camera
					ret.Add(new AnalogResolution { Resolution = EnumChannelResolution.Network, Description = VigilLocalization.GetString("IDS_SET_BY_CAMERA", "Set by Camera") });
				} else if (Hardware.IsV250OrV500(caps)) {
					// Set by Analog Settings Utility
					ret.Add(new AnalogResolution { Resolution = EnumChannelResolution.Network, Description = VigilLocalization.GetString("IDS_SET_BY_ANALOG_SETTINGS_UTILITY", "Set by Analog Settings Utility") });
				} else {
					// Add supported resolutions
					foreach (AnalogResolution res in Hardware.GetSupportedAnalogResolutions(caps, settings.ServerSettings.NTSCCameras, settings.ServerSettings.NonRealTimeCapture)) {
						ret.Add(res);
					}
				}
			}
			return ret;
		}
		/// <summary>
		/// A channel that is neither network nor analog gets one "Inactive" entry. Otherwise the
		/// list is "Disabled" followed by "Enabled".
		/// </summary>
		private void LoadRecordSpeedItems() {
			recordSpeedItems.Clear();
			if (!IsNetworkCamera && !IsAnalogChannel()) {
				// Disable settings for unused analog channels
				recordSpeedItems.Add(VigilLocalization.GetString("IDS_INACTIVE", "Inactive"));
			} else {
				recordSpeedItems.Add(VigilLocalization.GetString("IDS_DISABLED", "Disabled"));
				recordSpeedItems.Add(VigilLocalization.GetString("IDS_ENABLED", "Enabled"));
			}
		}
		/// <summary>
		/// The list always starts with "Disabled", so recording device n ends up at index n + 1.
		/// </summary>
		private void LoadPriorityAudioChannelItems() {
			var desired = new List<string>() { VigilLocalization.GetString("IDS_DISABLED", "Disabled") };
			desired.AddRange(settings.Audio.RecordingDevices.Select(d => d.ChannelName));
			SyncStringItems(priorityAudioChannelItems, desired);
		}

		/// <summary>
		/// Built the same way as the audio channel list: "Disabled" first, then each talk device
		/// name.
		/// </summary>
		private void LoadPriorityAudioTalkDevicesItems()
		{
			var desired = new List<string>() { VigilLocalization.GetString("IDS_DISABLED", "Disabled") };
			desired.AddRange(settings.Audio.AudioTalkDevices.Select(d => d.DeviceName));
			SyncStringItems(priorityAudioTalkDeviceItems, desired);
		}

		// Mutate the existing collection in place so item containers are reused.
		private static void SyncStringItems(ObservableCollection<string> items, List<string> desired) {
			// Overwrites only positions whose text differs, appends extra entries, then trims the
			// tail. For example, items [Disabled, A, B] with desired [Disabled, C] replaces A with
			// C and removes B.
			for (int i = 0; i < desired.Count; i++) {
				if (i < items.Count) {
					if (items[i] != desired[i]) {
						items[i] = desired[i];
					}
				} else {
					items.Add(desired[i]);
				}
			}
			while (items.Count > desired.Count) {
				items.RemoveAt(items.Count - 1);
			}
		}

		/// <summary>
		/// Resets the channel's six picture levels to the VigilCameraSettings defaults, with
		/// board-specific values for analog channels that are not running as network cameras, then
		/// schedules a live-level update. An out-of-range channel does nothing.
		/// </summary>
		private void SetDefaultPictureSettings(int channel) {
			if (channel >= 0 && channel < settings.CameraSetup.CameraSettings.Count) {
				VigilCameraSettings cameraSettings = settings.CameraSetup.CameraSettings[channel];
				VigilCameraSettings defaultSettings = new VigilCameraSettings();
                if (IsAnalogChannel(cameraSettings.Channel) && !NetworkCameraEnabled(cameraSettings.Channel)) {
					// Set board defaults
					if (Hardware.IsHikCard(caps.BoardTypeID)) {
						// Only the fields assigned here differ from the constructor defaults.
						// Every other level keeps its default.
						defaultSettings.Contrast = 125;
						defaultSettings.Sharpness = 1;
						defaultSettings.SaturationU = 110;
					} else if (Hardware.IsCProCard(caps.BoardTypeID)) {
						defaultSettings.Contrast = 128;
						defaultSettings.SaturationU = 128;
						defaultSettings.SaturationV = 128;
					}
				}
				// All six levels are copied, so on a board without overrides, or on a network
				// channel, every level gets the constructor default.
				cameraSettings.Brightness = defaultSettings.Brightness;
				cameraSettings.Contrast = defaultSettings.Contrast;
				cameraSettings.Sharpness = defaultSettings.Sharpness;
				cameraSettings.Hue = defaultSettings.Hue;
				cameraSettings.SaturationU = defaultSettings.SaturationU;
				cameraSettings.SaturationV = defaultSettings.SaturationV;
				FireSetLiveChannelImageLevels(settings.CameraSetup);
			}
		}

		/// <summary>
		/// Trims every name in the model first, and that change stays even if validation fails. It
		/// then checks the cameras in list order and stops at the first problem. On failure it
		/// prompts, selects that camera, switches to the camera setup tab and returns false.
		/// </summary>
		private async Task<bool> ValidateCameraSettings() {
			// Validate camera settings
			foreach (VigilCameraSettings camera in settings.CameraSetup.CameraSettings) {
				camera.Name = camera.Name.Trim();
			}
			// Keys are lower-cased names, so "Lobby" and "lobby" count as duplicates.
			var camNames = new Dictionary<string, bool>();
			char[] invalidChars = { '?', '*', '|', ':', '"', '<', '>', '\\', '/' };
			bool valid = true;
			foreach (VigilCameraSettings cam in settings.CameraSetup.CameraSettings) {
				if (string.IsNullOrEmpty(cam.Name)) {
					await Prompt(VigilLocalization.GetString("IDS_EMPTY_CAMERA_NAME", "Camera names cannot be left blank."));
					// The lookup uses cam.Channel as an index into the channel-order list.
					SelectedCameraItem = cameraItemsByChannelOrder[cam.Channel];
					valid = false;
					break;
				}
				if (cam.Name == "-") {
					await Prompt(VigilLocalization.GetString("IDS_CAMNAMES_NOT_BE_X", "Camera names may not be '[XXX]'.").Replace("[XXX]", "-"));
					SelectedCameraItem = cameraItemsByChannelOrder[cam.Channel];
					valid = false;
					break;
				}
				// The break inside this loop only leaves the character loop. The check on valid
				// below is what ends the outer loop.
				foreach (char invalidChar in invalidChars) {
					if (cam.Name.Contains(invalidChar)) {
						await Prompt(VigilLocalization.GetString("IDS_CAMNAMES_NOT_CONTAIN_CHAR_X", "Camera names may not contain the character '[XXX]'.").Replace("[XXX]", invalidChar.ToString()));
						SelectedCameraItem = cameraItemsByChannelOrder[cam.Channel];
						valid = false;
						break;
					}
				}
				if (!valid) {
					break;
				}
				if (camNames.ContainsKey(cam.Name.ToLower())) {
					await Prompt(VigilLocalization.GetString("IDS_CAMNAMES_MUST_BE_UNIQUE", "Camera names must be unique."));
					SelectedCameraItem = cameraItemsByChannelOrder[cam.Channel];
					valid = false;
					break;
				} else {
					camNames[cam.Name.ToLower()] = true;
				}
				// Applies only to enabled channels with both storage limits on. For example,
				// minimum 30 and maximum 14 fails, while minimum 14 and maximum 30 passes.
				if (IsCameraEnabled(cam.Channel) && cam.LimitMaximumStorage && cam.MinimumStorageEnabled && (cam.MinimumStorageDays > cam.LimitMaximumStorageDays)) {
					// Minimum storage days for a channel cannot be greater than Maximum storage days.
					await Prompt(VigilLocalization.GetString("IDS_CHANNEL_MIN_DAYS_MORE_THAN_MAX", "A channel's minimum storage days cannot be greater than its maximum storage days."));
					SelectedCameraItem = cameraItemsByChannelOrder[cam.Channel];
					valid = false;
					break;
				}
			}
			if (!valid) {
				SelectedSettingsTab = SettingsTab.CameraSetup;
			}
			return valid;
		}

		/// <summary>
		/// -1 stands for the current camera. For example, with 8 analog channels and an
		/// analog-support limit of 16, channel 12 still counts as analog.
		/// </summary>
		private bool IsAnalogChannel(int channel = -1) {
			if (channel < 0) {
				channel = currentCamera;
			}
			return channel < caps.AnalogChannelCount || IsAnalogSupportChannel(channel);
		}

		/// <summary>
		/// A channel is analog-support when its index is below
		/// caps.MaxAnalogSupportUtilityChannels, and -1 again means the current camera.
		/// </summary>
		private bool IsAnalogSupportChannel(int channel = -1) {
			if (channel < 0) {
				channel = currentCamera;
			}
			return channel < caps.MaxAnalogSupportUtilityChannels;
		}

		/// <summary>
		/// Returns false for an index at or past the camera count, and false for an analog-support
		/// channel whose network settings are in analog-support configuration. Otherwise it returns
		/// the Enable flag.
		/// </summary>
		private bool NetworkCameraEnabled(int channel = -1) {
			if (channel >= settings.CameraSetup.CameraSettings.Count) {
				return false;
			}
			if (channel < 0) {
				channel = currentCamera;
			}
			NetworkCameraSettings networkSettings = settings.CameraSetup.CameraSettings[channel].NetworkCameraSettings;
			if (IsAnalogSupportChannel(channel) && networkSettings.IsAnalogSupportConfig) {
				return false;
			}
			return networkSettings.Enable;
		}


		/// <summary>
		/// Returns early when live image levels are unsupported. Otherwise it restarts the timer,
		/// so a quick run of slider changes keeps pushing the countdown back.
		/// </summary>
		private void FireSetLiveChannelImageLevels(VigilCameraSetupRoot camSettingsRoot) {
			if (!caps.SupportsLiveChannelImageLevels) {
				return;
			}
			setLiveChannelImageLevelsTimer.Stop();
			setLiveChannelImageLevelsTimer.Start(); // coalesce rapid picture-setting changes
		}

		/// <summary>
		/// Stops the timer so it does not fire again until the next change restarts it. Only analog
		/// channels that are not network-enabled are sent, and the server is not called when none
		/// qualify.
		/// </summary>
		private async Task SetLiveChannelImageLevels(VigilCameraSetupRoot camSettingsRoot) {
			setLiveChannelImageLevelsTimer.Stop();
			if (camSettingsRoot == null) {
				return;
			}
			var imageChannels = camSettingsRoot.CameraSettings.Where(c => IsAnalogChannel(c.Channel) && !NetworkCameraEnabled(c.Channel)).ToList();
			if (imageChannels.Count > 0) {
				await server.SetLiveChannelImageLevels(imageChannels);
			}
		}

		public ZentaDexService ServerService => server;

		// Sync each channel's DisplayOrder with its index in cameraItemsByDisplayOrder
		private void UpdateChannelDisplayOrder() {
			// After any reorder, the camera at index i gets DisplayOrder i. For example, moving a
			// camera to index 0 shifts the previous first camera to 1.
			for (int i = 0; i < cameraItemsByDisplayOrder.Count; ++i) {
				cameraItemsByDisplayOrder[i].Settings.DisplayOrder = i;
			}
		}

		// Move selected channel to new index in display order
		private void MoveSelectedChannel(int newIndex) {
			// Swaps in a newly built item for the selected camera in channel order, then moves it
			// to newIndex in the display order, renumbers DisplayOrder and selects it. newIndex
			// applies to the list after the removal.
			if (selectedCameraItem != null) {
				// Replace item in channel order
				var currentItem = selectedCameraItem;
				CameraItem newItem = CreateCameraItem(CurrentCamera);
				cameraItemsByChannelOrder.Replace(currentItem, newItem);

				// Update display order selector
				cameraItemsByDisplayOrder.Remove(currentItem);
				cameraItemsByDisplayOrder.Insert(newIndex, newItem);

				// Update channel display order
				UpdateChannelDisplayOrder();

				// Select moved camera
				SelectedCameraItem = newItem;

				SetDirty();
			}
		}

		public bool CamerasAvailable => settings.CameraSetup.CameraSettings.Count > 0;

		/// <summary>
		/// Both conditions must hold: the server version must compare greater than "12.90.0000",
		/// and the user must have the reorder permission.
		/// </summary>
		public bool CanReorderCameras => new VigilVersion(caps.ServerVersion).CompareTo("12.90.0000") > 0 && settingsUser.CanReorderCameras;

		public bool CanMoveChannelUp => CurrentCameraSettings.DisplayOrder > 0;

		public bool CanMoveChannelDown => CurrentCameraSettings.DisplayOrder < settings.CameraSetup.CameraSettings.Count - 1;

		/// <summary>
		/// Both lists hold the same item objects, so a reference mismatch at any position means
		/// display order differs from channel order. This assumes the two lists have equal length.
		/// </summary>
		public bool CanResetChannelOrder {
			get {
				// If sequence order isn't default order, return true
				for (int i = 0; i < cameraItemsByChannelOrder.Count; ++i) {
					if (!ReferenceEquals(cameraItemsByChannelOrder[i], cameraItemsByDisplayOrder[i])) {
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Random reordering is offered only in test mode and only when reordering is allowed.
		/// </summary>
		public bool CanRandoChannelOrder => testMode && CanReorderCameras;

		/// <summary>
		/// A channel counts as enabled if it is network-enabled or analog. -1 means the current
		/// camera.
		/// </summary>
		private bool IsCameraEnabled(int channel = -1) {
			if (channel < 0) {
				channel = currentCamera;
			}
			return NetworkCameraEnabled(channel) || IsAnalogChannel(channel);
		}

		public bool VideoEnabled {
			// Reads false when there are no cameras, even if the stored flag is true.
			get => videoEnabled && CamerasAvailable;
			set => this.RaiseAndSetIfChanged(ref videoEnabled, value);
		}

		public bool VideoPaused {
			get => videoPaused;
			set => this.RaiseAndSetIfChanged(ref videoPaused, value);
		}

		public ObservableCollection<VideoMaxFPSItem> VideoMaxFPSItems => videoMaxFPSItems;

		public VideoMaxFPSItem SelectedVideoMaxFPSItem {
			get => selectedVideoMaxFPSItem;
			set {
				this.RaiseAndSetIfChanged(ref selectedVideoMaxFPSItem, value);
				RefreshUI(nameof(VideoMaxFPS));
				// An item with FPS 0, or a null item, turns video off. A positive FPS turns it on.
				VideoEnabled = value?.FPS > 0;
			}
		}

		/// <summary>
		/// Clamped to at least 1: FPS 0 gives 1, and so does a null selection.
		/// </summary>
		public int VideoMaxFPS => Math.Max(1, selectedVideoMaxFPSItem?.FPS ?? 1);

		public ObservableCollection<CameraItem> CameraItems => cameraItemsByDisplayOrder;

		public string CurrentCameraName {
			get => CurrentCameraSettings.Name;
			// The name is always stored. Marking dirty and refreshing the camera and sequence
			// items only happen once camera items exist.
			set {
				CurrentCameraSettings.Name = value;
				if (cameraItemsByDisplayOrder.Count > 0) {
					SetDirty();
					UpdateCameraItem(CurrentCamera);
					LoadSequenceCameraItems();
				}
			}
		}
		/// <summary>
		/// The picture-level setters all follow the same steps: write to every camera under
		/// applyToAll, or to the current one otherwise, then schedule the live update, mark dirty
		/// and refresh the UI.
		/// </summary>
		public int CameraBrightness {
			get => CurrentCameraSettings.Brightness;
			set
			{
				if (applyToAll)
				{
					settings.CameraSetup.CameraSettings.ForEach(c => c.Brightness = value);
				}
				else
				{
					CurrentCameraSettings.Brightness = value;
				}
				FireSetLiveChannelImageLevels(settings.CameraSetup);
				SetDirty();
				RefreshUI();
			}
		}
		public int CameraContrast {
			get => CurrentCameraSettings.Contrast;
			set
			{
				if (applyToAll)
				{
					settings.CameraSetup.CameraSettings.ForEach(c => c.Contrast = value);
				}
				else
				{
					CurrentCameraSettings.Contrast = value;
				}
				FireSetLiveChannelImageLevels(settings.CameraSetup);
				SetDirty();
				RefreshUI();
			}
		}
		public int CameraSharpness {
			get => CurrentCameraSettings.Sharpness;
			set
			{
				if (applyToAll)
				{
					settings.CameraSetup.CameraSettings.ForEach(c => c.Sharpness = value);
				}
				else
				{
					CurrentCameraSettings.Sharpness = value;
				}
				FireSetLiveChannelImageLevels(settings.CameraSetup);
				SetDirty();
				RefreshUI();
			}
		}
		public int CameraHue {
			get => CurrentCameraSettings.Hue;
			set
			{
				if (applyToAll)
				{
					settings.CameraSetup.CameraSettings.ForEach(c => c.Hue = value);
				}
				else
				{
					CurrentCameraSettings.Hue = value;
				}
				FireSetLiveChannelImageLevels(settings.CameraSetup);
				SetDirty();
				RefreshUI();
			}
		}
		public int CameraSaturationU {
			get => CurrentCameraSettings.SaturationU;
			set
			{
				if (applyToAll)
				{
					settings.CameraSetup.CameraSettings.ForEach(c => c.SaturationU = value);
				}
				else
				{
					CurrentCameraSettings.SaturationU = value;
				}
				FireSetLiveChannelImageLevels(settings.CameraSetup);
				SetDirty();
				RefreshUI();
			}
		}
		/// <summary>
		/// The V saturation control is enabled only for non-network analog channels that are not
		/// analog-support channels.
		/// </summary>
		public bool CameraSaturationVEnabled => CameraSlidersEnabled && IsAnalogChannel() && !IsAnalogSupportChannel();
		public int CameraSaturationV {
			get => CurrentCameraSettings.SaturationV;
			set
			{
				if (applyToAll)
				{
					settings.CameraSetup.CameraSettings.ForEach(c => c.SaturationV = value);
				}
				else
				{
					CurrentCameraSettings.SaturationV = value;
				}
				FireSetLiveChannelImageLevels(settings.CameraSetup);
				SetDirty();
				RefreshUI();
			}
		}
		/// <summary>
		/// Needs a non-Linux server, camera settings enabled for this channel and the user's codec
		/// permission.
		/// </summary>
		public bool CanCodecSettings => !server.IsLinux && CameraSettingsEnabled && settingsUser.CanCodecSettings;

		/// <summary>
		/// Follows the same applyToAll pattern as the picture levels, but does not schedule a live
		/// image update.
		/// </summary>
		public bool PushStillShotEnabled {
			get => CurrentCameraSettings.PushStillShotSettingsEnabled;
			set
			{
				if (applyToAll)
				{
					settings.CameraSetup.CameraSettings.ForEach(c => c.PushStillShotSettingsEnabled = value);
				}
				else
				{
					CurrentCameraSettings.PushStillShotSettingsEnabled = value;
				}
				SetDirty();
				RefreshUI();
			}
		}

		/// <summary>
		/// Enabling sets all four record speeds to "30". Disabling either restores the
		/// analog-support network configuration or, on a channel that is neither, sets the speeds
		/// to "-1" as the code's own comment describes. Any disable also turns off the bound
		/// external analytics device.
		/// </summary>
		public bool IsNetworkCamera {
			get => NetworkCameraEnabled(currentCamera);
			set
			{
				CurrentCameraSettings.NetworkCameraSettings.Enable = value;
				// Captured before any overwrite so ShowNetworkCameraSettings receives the speeds
				// the camera had before being enabled.
				VigilRecordSpeeds previousRecordSpeeds = CurrentCameraSettings.RecordSpeeds;
				if (value)
				{
					// Set default network speed to 30fps
					CurrentCameraSettings.RecordSpeeds = new VigilRecordSpeeds
					{
						Max = "30",
						Constant = "30",
						Motion = "30",
						Alarm = "30"
					};
				}
				else if (IsAnalogSupportChannel())
				{
					// Reset network camera settings to default analog settings
					CurrentCameraSettings.NetworkCameraSettings = new NetworkCameraSettings();
					CurrentCameraSettings.NetworkCameraSettings.SetAnalogSupportConfigParamters(currentCamera);
				}
				else if (!IsAnalogChannel())
				{
					// Disable recording for inactive analog channels
					CurrentCameraSettings.RecordSpeeds = new VigilRecordSpeeds
					{
						Max = "-1",
						Constant = "-1",
						Motion = "-1",
						Alarm = "-1"
					};
				}

				if (!value)
				{
					// Disable external analytics
					var extAnalyticsDev = settings.ExternalAnalytics.Devices.FirstOrDefault(d => (d.VigilCameraNumber == (CurrentCamera + 1)));
					if (extAnalyticsDev != null)
					{
						extAnalyticsDev.Enabled = false;
					}
				}
				SetDirty();
				RefreshCameraSettings();

				if (value)
				{
					// The network settings view opens only after the model has been updated and
					// refreshed.
					ShowNetworkCameraSettings(true, previousRecordSpeeds);
				}
			}
		}

		public CameraItem SelectedCameraItem {
			get => selectedCameraItem;
			set
			{
				// A null value is ignored, so the selection cannot be cleared from the UI.
				if (value != null)
				{
					var oldItem = value;
					this.RaiseAndSetIfChanged(ref selectedCameraItem, value);
					// CurrentCamera comes from the item's channel, not from its position in the
					// display-order list.
					CurrentCamera = oldItem.Settings.Channel;
					RefreshCameraSettings();
				}
			}
		}

		// Checks if camera settings controls should be enabled
		public bool CameraSettingsEnabled => IsNetworkCamera || IsAnalogChannel();

		// Checks if line rate/resolution/image controls should be enabled
		public bool CameraSlidersEnabled => !IsNetworkCamera;

		public ObservableCollection<AnalogResolution> ResolutionItems => resolutionItems;

	}
}
