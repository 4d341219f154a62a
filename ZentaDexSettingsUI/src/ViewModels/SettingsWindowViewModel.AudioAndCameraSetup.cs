/*
 * Backs the audio and camera tabs of the settings window, plus a static password-strength check.
 * Audio edits change the shared `settings` object in place, call `SetDirty`, and then rebuild the
 * bound item lists through `InitializeAudio`. Renaming or deleting a recording channel or talk
 * device updates the priority and talk fields of every camera that refers to it. Camera setup
 * keeps a clone of the original camera settings, builds two lists of the same camera items (one in
 * channel order, one in display order), and fills the PTZ, lens and FPS choice lists. Its closing
 * and timer handlers are attached only once.
 */
using Avalonia.Threading;
using DynamicData;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.NetworkInformation;
using Vigil.Avalonia;
using Vigil.Avalonia.ViewModels;
using Vigil.Localization;
using ZentaDex.Net;
using ZentaDex.Settings.Capabilities;
using ZentaDex.Settings.Configuration;
using ZentaDex.Settings.Configuration.Audio;
using ZentaDex.Settings.Configuration.CameraSetup;
using ZentaDex.Settings.Configuration.MediaDrives;
using ZentaDex.Settings.Support;

namespace ZentaDex.Settings.UI.ViewModels
{
	public partial class SettingsWindowViewModel : ViewModelBase
	{
		#region Password validation

		/// <summary>
		/// Returns true only for 8 to 16 characters that use at least two of four classes: upper
		/// case, lower case, digit, and anything else. For example, "abcdefgh" counts one class and
		/// fails, while "abcdefg1" counts two and passes.
		/// </summary>
		public static bool ValidatePassword(string strPsd)
		{
			if (string.IsNullOrWhiteSpace(strPsd))
				return false;

			// Length is counted in UTF-16 chars.
			if (strPsd.Length < 8 || strPsd.Length > 16)
				return false;

			int typesUsed = 0;
			if (strPsd.Any(c => char.IsUpper(c)))
				typesUsed++;
			if (strPsd.Any(c => char.IsLower(c)))
				typesUsed++;
			if (strPsd.Any(c => char.IsDigit(c)))
				typesUsed++;
			// The fourth class is any char that is neither a letter nor a digit, so spaces and
			// punctuation both count.
			if (strPsd.Any(c => !char.IsLetterOrDigit(c)))
				typesUsed++;
			if (typesUsed < 2)
				return false;

			return true;
		}

		#endregion

		#region Audio Tab

		/// <summary>
		/// Rebuilds all three audio lists from settings after every change. Item IDs are 1-based
		/// positions, and the CanMove properties rely on that.
		/// </summary>
		private void InitializeAudio()
		{
			audioRecordingDeviceItems.Clear();
			audioTalkDeviceItems.Clear();
			audioChatDeviceItems.Clear();

			// Numbering restarts for each list, so three devices get IDs 1, 2 and 3.
			int channel = 1;
			foreach (var dev in settings.Audio.RecordingDevices)
				audioRecordingDeviceItems.Add(new AudioRecordingDeviceItem { Device = dev, ID = channel++, Name = Global.GetAudioRecordingChannelName(dev, caps) });
			channel = 1;
			foreach (var dev in settings.Audio.AudioTalkDevices)
				audioTalkDeviceItems.Add(new AudioTalkDeviceItem { Device = dev, ID = channel++, Name = dev.DeviceName, Description = dev.DeviceDesc });

			// The chat list starts with a localized "None" entry. It then adds soundcard channels
			// that no recording device uses (matched by source and description), each description
			// once.
			audioChatDeviceItems.Add(VigilLocalization.GetString("IDS_NONE", "None"));
			foreach (var chan in caps.AllAudioChannels.Where(c => c.Source == caps.AudioSourceSoundcard))
			{
				if (!settings.Audio.RecordingDevices.Any(d => d.Source == chan.Source && d.DeviceDesc == chan.DeviceDesc) &&
					!audioChatDeviceItems.Contains(chan.DeviceDesc))
				{
					audioChatDeviceItems.Add(chan.DeviceDesc);
				}
			}

			// RefreshingUI stays true only while the two priority lists load. The three dependent
			// properties are then refreshed together by name.
			RefreshingUI = true;
			LoadPriorityAudioChannelItems();
			LoadPriorityAudioTalkDevicesItems();
			RefreshingUI = false;
			RefreshUI(new List<string> { "PriorityAudioChannelIndex", "PriorityAudioTalkDeviceIndex", "OtherAudioSettingsAvailable" });
		}

		/// <summary>
		/// Clears PriorityAudioChannel on cameras that named the removed channel, so no camera
		/// keeps a deleted name. AudioRecordingDevicesDirty makes OnAudioRecorderSettings refuse to
		/// open until settings are saved.
		/// </summary>
		private void DeleteAudioChannel()
		{
			if (selectedAudioRecordingDeviceItem != null)
			{
				settings.Audio.RecordingDevices.Remove(selectedAudioRecordingDeviceItem.Device);
				foreach (var camSetup in settings.CameraSetup.CameraSettings.Where(c => c.AudioSettings.PriorityAudioChannel == selectedAudioRecordingDeviceItem.Device.ChannelName))
					camSetup.AudioSettings.PriorityAudioChannel = "";
				AudioRecordingDevicesDirty = true;
				SetDirty();
				InitializeAudio();
			}
		}


		/// <summary>
		/// Moves the device by removing it and reinserting it one slot away. For [A,B,C], moving B
		/// up gives i=1, then [A,C], then B inserted at 0, giving [B,A,C]. The target index is not
		/// range-checked here; callers should offer a move only when the matching CanMove property
		/// is true.
		/// </summary>
		private void MoveAudioChannel(bool up)
		{
			if (selectedAudioRecordingDeviceItem != null)
			{
				var dev = selectedAudioRecordingDeviceItem.Device;
				var i = settings.Audio.RecordingDevices.IndexOf(dev);
				settings.Audio.RecordingDevices.Remove(dev);
				settings.Audio.RecordingDevices.Insert(i + (up ? -1 : 1), dev);
				AudioRecordingDevicesDirty = true;
				SetDirty();

				// The rebuild creates new item objects, so the selection is found again by Device
				// reference.
				InitializeAudio();
				SelectedAudioRecordingDeviceItem = this.AudioRecordingDeviceItems.SingleOrDefault(i => i.Device == dev);
			}
		}

		/// <summary>
		/// A null device means add. On OK, the dialog's device takes the old one's index, or is
		/// appended when new.
		/// </summary>
		private async void EditAudioChannel(VigilAudioRecordingDevice dev)
		{
			var oldName = dev?.ChannelName;
			var context = new AudioChannelWindowViewModel(dev, settings, caps);
			await ShowDialog(context);
			if (context.OK)
			{
				if (dev == null)
					settings.Audio.RecordingDevices.Add(context.Device);
				else
				{
					var i = settings.Audio.RecordingDevices.IndexOf(dev);
					settings.Audio.RecordingDevices.Remove(dev);
					settings.Audio.RecordingDevices.Insert(i, context.Device);
				}

				// Each device gets its own new list holding the edited device's schedule entries.
				if (context.ApplyScheduleToAll)
				{
					foreach (var dv in settings.Audio.RecordingDevices)
						dv.RecordingSchedule = new List<VigilScheduleSpan>(context.Device.RecordingSchedule);
				}

				// A new device has no old name, so no camera reference needs renaming.
				if (!string.IsNullOrEmpty(oldName))
				{
					foreach (var camSetup in settings.CameraSetup.CameraSettings.Where(c => c.AudioSettings.PriorityAudioChannel == oldName))
						camSetup.AudioSettings.PriorityAudioChannel = context.ChannelName;
				}

				AudioRecordingDevicesDirty = true;
				SetDirty();
				InitializeAudio();
			}
		}



		/// <summary>
		/// Item Name is DeviceName, so this matches the priority names written by
		/// EditAudioTalkDevice. Cameras whose address equals the device IP, compared in lower case,
		/// lose AudioTalk. AudioRecordingDevicesDirty is not set, so the recorder dialog is not
		/// blocked.
		/// </summary>
		private void DeleteAudioTalkDevice()
		{
			if (selectedAudioTalkDeviceItem != null)
			{
				settings.Audio.AudioTalkDevices.Remove(selectedAudioTalkDeviceItem.Device);
				foreach (var camSetup in settings.CameraSetup.CameraSettings.Where(c => c.AudioSettings.PriorityAudioTalkDevice == selectedAudioTalkDeviceItem.Name))
					camSetup.AudioSettings.PriorityAudioTalkDevice = "";
				foreach (var camSetup in settings.CameraSetup.CameraSettings.Where(c => c.NetworkCameraSettings.Address.ToLower() == selectedAudioTalkDeviceItem.Device.IP.ToLower()))
					camSetup.NetworkCameraSettings.AudioTalk = false;

				SetDirty();
				InitializeAudio();
			}
		}

		/// <summary>
		/// Same remove-and-reinsert move as MoveAudioChannel, with the same reliance on the CanMove
		/// checks.
		/// </summary>
		private void MoveAudioTalkDevice(bool up)
		{
			if (selectedAudioTalkDeviceItem != null)
			{
				var dev = selectedAudioTalkDeviceItem.Device;
				var i = settings.Audio.AudioTalkDevices.IndexOf(dev);
				settings.Audio.AudioTalkDevices.Remove(dev);
				settings.Audio.AudioTalkDevices.Insert(i + (up ? -1 : 1), dev);
				SetDirty();

				InitializeAudio();
				SelectedAudioTalkDeviceItem = this.AudioTalkDeviceItems.SingleOrDefault(i => i.Device == dev);
			}
		}

		/// <summary>
		/// After OK, AudioTalk is recomputed for every camera, not just those tied to the edited
		/// device.
		/// </summary>
		private async void EditAudioTalkDevice(VigilAudioTalkDevice dev)
		{
			var oldName = dev?.DeviceName;
			var context = new AudioTalkWindowViewModel(dev, settings.Audio, settings, caps, this.server.IsLocal);
			await ShowDialog(context);
			if (context.OK)
			{
				if (dev == null)
					settings.Audio.AudioTalkDevices.Add(context.Device);
				else
				{
					var i = settings.Audio.AudioTalkDevices.IndexOf(dev);
					settings.Audio.AudioTalkDevices.Remove(dev);
					settings.Audio.AudioTalkDevices.Insert(i, context.Device);
				}


				if (!string.IsNullOrEmpty(oldName))
				{
					foreach (var camSetup in settings.CameraSetup.CameraSettings.Where(c => c.AudioSettings.PriorityAudioTalkDevice == oldName))
						camSetup.AudioSettings.PriorityAudioTalkDevice = context.Name;
				}

				// Used as a set of lower-cased talk device IPs; duplicate IPs collapse into one
				// key. A camera gets AudioTalk exactly when its lower-cased address is in it.
				var audioDevices = new Dictionary<string, bool>();
				foreach (var x in settings.Audio.AudioTalkDevices)
					audioDevices[x.IP.ToLower()] = true;
				foreach (var camSetup in settings.CameraSetup.CameraSettings)
					camSetup.NetworkCameraSettings.AudioTalk = audioDevices.ContainsKey(camSetup.NetworkCameraSettings.Address.ToLower());

				SetDirty();
				InitializeAudio();
			}

		}


		#endregion


		#region Properties

		public string AudioTalkSectionCaption
		{
			get
			{
				// The caption mentions chat only when ChatSupported is true.
				if (this.ChatSupported)
					return VigilLocalization.GetString("IDS_AUDIO_TALK_CHAT", "Audio Talk/Chat");
				return VigilLocalization.GetString("IDS_AUDIO_TALK", "Audio Talk");
			}
		}


		public ObservableCollection<AudioRecordingDeviceItem> AudioRecordingDeviceItems => audioRecordingDeviceItems;

		public AudioRecordingDeviceItem SelectedAudioRecordingDeviceItem
		{
			get => selectedAudioRecordingDeviceItem;
			set
			{
				// After the change notice, the dependent Can* properties are refreshed so the
				// buttons follow the selection.
				this.RaiseAndSetIfChanged(ref selectedAudioRecordingDeviceItem, value);
				RefreshUI("CanEditAudioChannel");
				RefreshUI("CanMoveAudioChannelUp");
				RefreshUI("CanMoveAudioChannelDown");
			}
		}

		public bool CanEditAudioChannel => selectedAudioRecordingDeviceItem != null;
		/// <summary>
		/// With no selection, the lifted comparison gives null, which reads as false. Because IDs
		/// are 1-based, the first item cannot move up and the item with ID equal to Count cannot
		/// move down.
		/// </summary>
		public bool CanMoveAudioChannelUp => selectedAudioRecordingDeviceItem?.ID > 1;
		public bool CanMoveAudioChannelDown => selectedAudioRecordingDeviceItem?.ID < audioRecordingDeviceItems.Count;

		public ObservableCollection<AudioTalkDeviceItem> AudioTalkDeviceItems => audioTalkDeviceItems;

		public AudioTalkDeviceItem SelectedAudioTalkDeviceItem
		{
			get => selectedAudioTalkDeviceItem;
			set
			{
				this.RaiseAndSetIfChanged(ref selectedAudioTalkDeviceItem, value);
				RefreshUI("CanEditAudioTalkDevice");
				RefreshUI("CanMoveAudioTalkDeviceUp");
				RefreshUI("CanMoveAudioTalkDeviceDown");
			}
		}

		public bool CanEditAudioTalkDevice => SelectedAudioTalkDeviceItem != null;


		/// <summary>
		/// Same 1-based ID bounds as the recording channel checks.
		/// </summary>
		public bool CanMoveAudioTalkDeviceUp => SelectedAudioTalkDeviceItem?.ID > 1;
		public bool CanMoveAudioTalkDeviceDown => SelectedAudioTalkDeviceItem?.ID  < audioTalkDeviceItems.Count;

		public bool AudioForceSoftwareLive
		{
			get => settings.Audio.AudioForceSoftwareLive; 
			// Writes straight to settings; there is no change notice for this property itself.
			set { settings.Audio.AudioForceSoftwareLive = value; SetDirty(); }
		}

		public ObservableCollection<string> AudioChatDeviceItems => audioChatDeviceItems;

		public string AudioChatDevice
		{
			get => settings.Audio.ChatAudioDevice;
			// Null is ignored, so a binding that briefly reports no selection does not clear the
			// stored chat device.
			set { if (value != null) { settings.Audio.ChatAudioDevice = value; SetDirty(); } }
		}

		public bool CanEditAudioDest => selectedAudioDestItem != null;

		public ObservableCollection<DestinationGridItem> AudioDestItems => audioDestItems;

		public DestinationGridItem SelectedAudioDestItem
		{
			get => selectedAudioDestItem;
			set
			{
				this.RaiseAndSetIfChanged(ref selectedAudioDestItem, value);
				RefreshUI("CanEditAudioDest");
			}
		}


		public void EditSelectedAudioRecordingDevice()
		{
			if (selectedAudioRecordingDeviceItem != null)
				EditAudioChannel(selectedAudioRecordingDeviceItem.Device);
		}

		public void EditSelectedAudioTalkDevice()
		{
			if (selectedAudioTalkDeviceItem != null)
				EditAudioTalkDevice(selectedAudioTalkDeviceItem.Device);
		}

		public void EditSelectedAudioDestination()
		{
			// The destination type falls back to Recordings when the destination or its type is
			// null.
			if (selectedAudioDestItem != null)
				EditDestination(selectedAudioDestItem?.Destination, selectedAudioDestItem?.Destination?.Type ?? EnumDestinationType.Recordings);
		}


		/// <summary>
		/// Needs at least one recording device and the user's CanAudioRecorder permission.
		/// </summary>
		public bool OtherAudioSettingsAvailable => settings.Audio.RecordingDevices.Count > 0 && settingsUser.CanAudioRecorder;

		#endregion
		#region Button event handlers

		public void OnAddAudioChannel()
		{
			EditAudioChannel(null);
		}

		public void OnEditAudioChannel()
		{
			EditSelectedAudioRecordingDevice();
		}

		public void OnDeleteAudioChannel()
		{
			DeleteAudioChannel();
		}

		public void OnAddAudioDest()
		{
			EditDestination(null, EnumDestinationType.Recordings);
		}

		public void OnEditAudioDest()
		{
			EditSelectedAudioDestination();
		}

		public async void OnDeleteAudioDest()
		{
			if (selectedAudioDestItem != null)
			{
				// Only an explicit No cancels; any other result proceeds with deletion.
				var result = await Prompt(VigilLocalization.GetString("IDS_DELETE_DESTINATION", "Do you really want to delete this destination?"), VigilLocalization.GetString("IDS_DELETE_DEST", "Delete Destination"), VigilMessageBox.Icon.Question, VigilMessageBox.Buttons.YesNo);
				if (result == VigilMessageBox.Result.No)
					return;
				settings.MediaDrives.Destinations.Remove(selectedAudioDestItem.Destination);
				// The grid item is removed directly rather than by rebuilding the list.
				AudioDestItems.Remove(selectedAudioDestItem);
				SetDirty();
			}
		}

		public void OnMoveAudioChannelUp()
		{
			MoveAudioChannel(true);
		}

		public void OnMoveAudioChannelDown()
		{
			MoveAudioChannel(false);
		}

		public void OnAddAudioTalkDevice()
		{
			EditAudioTalkDevice(null);
		}

		public void OnEditAudioTalkDevice()
		{
			EditSelectedAudioTalkDevice();
		}

		public void OnDeleteAudioTalkDevice()
		{
			DeleteAudioTalkDevice();
		}

		public void OnMoveAudioTalkDeviceUp()
		{
			MoveAudioTalkDevice(true);
		}

		public void OnMoveAudioTalkDeviceDown()
		{
			MoveAudioTalkDevice(false);
		}



		public async void OnAudioRecorderSettings()
		{
			// The recorder dialog works from the saved device list, so unsaved channel changes
			// block it with a message.
			if (AudioRecordingDevicesDirty)
			{
				await Prompt(VigilLocalization.GetString("IDS_AUDIO_DEV_SETTINGS_CHANGED_PLEASE_SAVE", "Audio recording device settings have changed. Please save settings before proceeding."));
				return;
			}

			var context = new AudioRecorderWindowViewModel(settings.Audio, server, caps, settingsUser.CanAudioRecorder);
			await ShowDialog(context);
			if (context.OK)
				SetDirty();
		}


		#endregion

		#region New Camera Tab

		/// <summary>
		/// Channel index into CameraSetup.CameraSettings; CurrentCameraSettings reads it.
		/// </summary>
		public int CurrentCamera
		{
			get => this.currentCamera;
			set
			{
				this.RaiseAndSetIfChanged(ref this.currentCamera, value);
			}
		}

		private VigilCameraSettings CurrentCameraSettings
		{
			get
			{
				// With no cameras, a fresh empty object is returned so callers never get null;
				// nothing written to it is stored.
				if (settings.CameraSetup.CameraSettings.Count <= 0)
					return new VigilCameraSettings();
				return settings.CameraSetup.CameraSettings[CurrentCamera];
			}
		}


		private VigilCameraControlCaps CurrentCameraControlCaps
		{
			get
			{
				// Falls back to default caps when this camera's control type has no entry.
				if (caps.CameraControlCaps.TryGetValue(CurrentCameraSettings.CameraControlSettings.Type, out var cap))
					return cap;
				return new VigilCameraControlCaps();
			}
		}

		private void InitializeCameraSetup()
		{
			// Snapshot of the camera setup taken before any edits on this tab.
			this.originalCameraSetupRoot = this.settings.CameraSetup.Clone();

			InitializeCameraItems();
			// The field is set directly, with no change notice. CurrentCamera then takes that
			// item's channel, or 0 when there are no cameras.
			this.selectedCameraItem = cameraItemsByDisplayOrder.Count > 0 ? cameraItemsByDisplayOrder[0] : null;
			this.CurrentCamera = this.selectedCameraItem?.Settings.Channel ?? 0;

			cameraControlItems.Clear();
			cameraControlItems.AddRange(caps.CameraControlCaps.Values);
			cameraControlItems.Sort((VigilCameraControlCaps a, VigilCameraControlCaps b) => a.DisplayName.CompareTo(b.DisplayName));
			// The Digital PTZ entry is inserted after sorting so it always stays first.
			cameraControlItems.Insert(0, new VigilCameraControlCaps { DisplayName = "<" + VigilLocalization.GetString("IDS_DIGITAL_PTZ", "Digital PTZ") + ">" });

			this.cameraLensTypeItems.Clear();
			var cameraLenses = new List<VigilCameraLensCaps>(caps.CameraLensCaps.Values);
			if (cameraLenses.Count > 0)
			{
				// The first element in dictionary order is renamed "Custom" before the list is
				// sorted by DisplaySortOrder.
				cameraLenses[0].Name = VigilLocalization.GetString("IDS_CUSTOM", "Custom");
				cameraLenses.Sort((a, b) => a.DisplaySortOrder.CompareTo(b.DisplaySortOrder));
				this.cameraLensTypeItems.AddRange(cameraLenses);
			}

			this.videoMaxFPSItems.Clear();
			this.videoMaxFPSItems.Add(new VideoMaxFPSItem { FPS = 30 });
			this.videoMaxFPSItems.Add(new VideoMaxFPSItem { FPS = 15 });
			this.videoMaxFPSItems.Add(new VideoMaxFPSItem { FPS = 8 });
			this.videoMaxFPSItems.Add(new VideoMaxFPSItem { FPS = 3 });
			this.videoMaxFPSItems.Add(new VideoMaxFPSItem { FPS = 1 });
			// The default is picked before 0 is added: relay connections or Linux servers get 1
			// (the last entry at that point), and others get 8 (index 2).
			this.selectedVideoMaxFPSItem =  IsRelayConnection || server.IsLinux ? this.videoMaxFPSItems.Last() : this.videoMaxFPSItems[2];
			this.videoMaxFPSItems.Add(new VideoMaxFPSItem { FPS = 0 });

			RefreshCameraSettings();
			this.VideoEnabled = true;

			// The flag stops repeated initialization from attaching the handlers again. Closing
			// turns video off and stops the timer; each tick pushes image levels for the camera
			// setup.
			if (!cameraTabEventHandlersRegistered)
			{
				this.Closing += (object? s, EventArgs e) =>
				{
					this.VideoEnabled = false;
					setLiveChannelImageLevelsTimer.Stop();
				};

				this.setLiveChannelImageLevelsTimer.Tick += async (object? s, EventArgs e) =>
				{
					await SetLiveChannelImageLevels(settings.CameraSetup);
				};
				cameraTabEventHandlersRegistered = true;
			}
		}
		#endregion


		#region Camera Tab

		private string GetCameraIcon(VigilCameraSettings camSettings)
		{
			// Builds an icon key from parts joined by underscores. For example, a recording analog
			// channel with non-default PTZ gives "cam_analog_ptz_enabled", and an idle IP camera
			// gives "cam_ip_disabled". A channel counts as analog only when its network camera is
			// not enabled.
			var suffixList = new List<string>() { "cam", IsAnalogChannel(camSettings.Channel) && !NetworkCameraEnabled(camSettings.Channel) ? "analog" : "ip" };
			if (camSettings.CameraControlSettings.Type != EnumCameraControlType.Default)
				suffixList.Add("ptz");

			// "enabled" needs an active channel (network-enabled or analog) as well as
			// IsRecording.
			var recording = (NetworkCameraEnabled(camSettings.Channel) || IsAnalogChannel(camSettings.Channel)) && camSettings.IsRecording;
			suffixList.Add(recording ? "enabled" : "disabled");


			return string.Join('_', suffixList);
		}

		private CameraItem CreateCameraItem(int cam)
		{
			// An out-of-range index gives an empty item.
			if (cam >= 0 && cam < settings.CameraSetup.CameraSettings.Count)
			{
				var camSettings = settings.CameraSetup.CameraSettings[cam];
				// The display name uses a two-digit 1-based number, so channel 0 is "01 - " plus
				// the camera name and channel 11 is "12 - " plus the camera name.
				return new CameraItem
				{
					Settings = camSettings,
					DisplayName = $"{cam + 1:00} - " + camSettings.Name,
					Icon = GetCameraIcon(camSettings),
					ToolTipText = GetCameraToolTip(camSettings)
				};
			}
			return new CameraItem();
		}

		private void UpdateCameraItem(int cam)
		{
			// The bound comes from the display list but the index goes into the channel list; both
			// hold the same items in equal count.
			if (cam >= 0 && cam < this.cameraItemsByDisplayOrder.Count)
			{
				var item = this.cameraItemsByChannelOrder[cam];
				var newItem = CreateCameraItem(cam);
				// Items are replaced only when their content differs, so unchanged rows keep their
				// object.
				if (!newItem.SameAs(item))
				{
					cameraItemsByChannelOrder.Replace(item, newItem);
					cameraItemsByDisplayOrder.Replace(item, newItem);

					// Re-selecting through the property lets bindings see the replacement for the
					// current camera.
					if (cam == this.currentCamera)
						this.SelectedCameraItem = newItem;
				}
			}
		}



		private void InitializeCameraItems()
		{

			// A change in camera count forces a full rebuild; otherwise each item is updated in
			// place.
			if (this.cameraItemsByDisplayOrder.Count != settings.CameraSetup.CameraSettings.Count)
			{
				this.cameraItemsByDisplayOrder.Clear();
				this.cameraItemsByChannelOrder.Clear();

				for (int cam = 0; cam < settings.CameraSetup.CameraSettings.Count; cam++)
					this.cameraItemsByChannelOrder.Add(CreateCameraItem(cam));

				// The display list holds the same items sorted by DisplayOrder. OrderBy is stable,
				// so ties keep channel order.
				this.cameraItemsByDisplayOrder.AddRange(this.cameraItemsByChannelOrder.OrderBy((i) => i.Settings.DisplayOrder));

				// The selection is restored by channel index when it is still valid, with an
				// explicit notification because the field is set directly.
				if (this.currentCamera < this.cameraItemsByChannelOrder.Count)
				{
					this.selectedCameraItem = cameraItemsByChannelOrder[this.currentCamera];
					RefreshUI("SelectedCameraItem");
				}
			}
			else
			{
				for (int cam = 0; cam < settings.CameraSetup.CameraSettings.Count; cam++)
					UpdateCameraItem(cam);
			}

			UpdateChannelDisplayOrder();
		}
		#endregion
	}
}
