/*
 * Shows a camera's device details and lets the user pick a profile to preview and choose
 * main-stream and sub-stream profiles. The constructor turns each media profile that has a video
 * encoder into a ProfileItem, using the live encoder settings where they match, and counts the
 * distinct video sources. It then chooses default selections and loads a snapshot. Each later
 * change of the previewed profile fetches a new snapshot asynchronously, while a counter keeps the
 * loading indicator on until every pending fetch has finished.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using Vigil.Avalonia.ViewModels;
using ZentaDex.Settings.Support.Onvif;
using ZentaDex.Settings.UI.Utils;
using ReactiveUI;
using System.Linq;
using Vigil.Localization;

namespace ZentaDex.Settings.UI.ViewModels
{
    public class OnvifSelectProfilesWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// An immutable display row built from one profile, for the profile grid and the pickers.
        /// </summary>
        public class ProfileItem
        {
            public string? ProfileToken { get; private set; }

            public ProfileItem(OnvifProfile profile, OnvifCameraWrapper.EncoderSettings? encoder)
            {
                ProfileToken = profile.Token;

                // Indexing the first encoder needs at least one encoder; the view model passes
                // only profiles that have one.
                var videoEncoderInfo = profile.VideoEncoders[0];
                Name = profile.Name;
                VideoSource = (profile.VideoSourceConfigs.Count > 0) ? profile.VideoSourceConfigs[0].SourceToken : "";
                // Each value prefers the live encoder settings and falls back to the profile's own
                // encoder data. With no encoder settings and a profile encoder of 1920 by 1080,
                // Resolution becomes "1920x1080".
                Codec = encoder?.Encoding ?? videoEncoderInfo.Encoding;
                int width = encoder?.Resolution.Resolution.Width ?? videoEncoderInfo.Resolution.Width;
                int height = encoder?.Resolution.Resolution.Height ?? videoEncoderInfo.Resolution.Height;
                Resolution = $"{width}x{height}";
                FPS = (encoder?.FrameRate ?? videoEncoderInfo.BitrateControl.FrameRateLimit).ToString();
                Bitrate = (encoder?.BitRate ?? videoEncoderInfo.BitrateControl.BitrateLimit).ToString();
                URL = profile.StreamURI;
            }

            public string? Name { get; private set; }

            public string? VideoSource { get; private set; }

            public string? Codec { get; private set; }

            public string? Resolution { get; private set; }

            public string? FPS { get; private set; }

            public string? Bitrate { get; private set; }

            public string? URL { get; private set; }

            public override string ToString()
            {
                // Lets a plain combo box show the profile name.
                return Name;
            }
        }

        private readonly OnvifCameraInfo camInfo;
        private readonly OnvifCameraWrapper onvifCamera;

        #region Constructor

        public OnvifSelectProfilesWindowViewModel(OnvifCameraInfo camInfo, List<OnvifCameraWrapper.EncoderSettings> encoderSettings, OnvifCameraWrapper onvifCamera)
        {
            this.camInfo = camInfo;
            this.onvifCamera = onvifCamera;

            var videoSources = new Dictionary<string, bool>();
            // Profiles without a video encoder are skipped, so they never appear as rows.
            foreach (OnvifProfile p in camInfo.MediaProfiles.Where(p => (p.VideoEncoders.Count > 0)))
            {
                // Live settings are matched by the token of the profile's first encoder. A null
                // list means every row falls back to profile data.
                OnvifCameraWrapper.EncoderSettings? settings = (encoderSettings != null) ? encoderSettings.FirstOrDefault(s => s.Token == p.VideoEncoders[0].Token) : null;
                profileItems.Add(new ProfileItem(p, settings));

                if (p.VideoSourceConfigs.Count > 0)
                    videoSources[p.VideoSourceConfigs[0].SourceToken] = true;
            }
            VideoSourceInfoAvailable = (videoSources.Keys.Count > 0);
            HasMultipleVideoSources = (videoSources.Keys.Count > 1);            

            if (profileItems.Count > 0)
            {
                // The first row is both previewed and chosen as the main stream, and the second,
                // if one exists, becomes the sub stream. Assigning the fields rather than the
                // properties avoids a second snapshot fetch before the one below.
                selectedProfileItem = profileItems[0];
                selectedMainStreamProfileItem = profileItems[0];
                if (profileItems.Count > 1)
                    selectedSubStreamProfileItem = profileItems[1];
            }

            UpdateSnapshot();
        }

        /// <summary>
        /// Opens the viewer only once a snapshot has loaded; a failed or pending fetch leaves
        /// Snapshot null and nothing opens.
        /// </summary>
        public async void ShowSnapshot()
        {
            if (Snapshot != null)
            {
                var viewModel = new ImageViewerWindowViewModel(Snapshot);
                await ShowDialog(viewModel);
            }
        }

        /// <summary>
        /// Runs as fire-and-forget, so calls can overlap when the selection changes quickly.
        /// </summary>
        private async void UpdateSnapshot()
        {
            if (selectedProfileItem != null)
            {
                // Adds one to the pending count, which LoadingSnapshot's setter keeps.
                LoadingSnapshot = true;
                RefreshUI(nameof(LoadingSnapshot));

                Snapshot = await onvifCamera.GetSnapshot(selectedProfileItem.ProfileToken);

                // Removes one from the count; the spinner stays on while other fetches are still
                // pending.
                LoadingSnapshot = false;
                RefreshUI(nameof(Snapshot));
                RefreshUI(nameof(LoadingSnapshot));
            }
        }

        #endregion

        #region Properties
        /// <summary>
        /// A field initializer, so it exists before the constructor body fills it.
        /// </summary>
        private readonly ObservableCollection<ProfileItem> profileItems = new();

        public string Title => $"{VigilLocalization.GetString("IDS_CAMERA_INFO", "Camera Info")} [{camInfo.NetworkInfo.IP}]";
        public string IPAddress => camInfo.NetworkInfo.IP;
        public string Manufacturer => camInfo.DeviceInfo.Manufacturer;
        public string Model => camInfo.DeviceInfo.Model;
        public string FirmwareVersion => camInfo.DeviceInfo.FirmwareVersion;
        public string SerialNumber => camInfo.DeviceInfo.SerialNumber;
        public string HardwareId => camInfo.DeviceInfo.HardwareId;

        public ObservableCollection<ProfileItem> ProfileItems => profileItems;
        public bool HasMultipleVideoSources { get; private set; }
        public string MultipleVideoSourcesNote => "*" + VigilLocalization.GetString("IDS_CAM_HAS_MULTIPLE_VIDEO_SOURCES", "This camera has multiple video sources.") + "*";
        public bool VideoSourceInfoAvailable { get; private set; }

        private ProfileItem? selectedProfileItem;
        public ProfileItem? SelectedProfileItem 
        {
            get => selectedProfileItem;
            set
            {
                this.RaiseAndSetIfChanged(ref selectedProfileItem, value);
                // Runs on every assignment, even when RaiseAndSetIfChanged found no change.
                UpdateSnapshot();
            }
        }

        public byte[]? Snapshot { get; private set; }


        /// <summary>
        /// Counts pending snapshot fetches, so that overlapping loads share one indicator.
        /// </summary>
        private int loadingSnapshotSpinner = 0;
        public bool LoadingSnapshot 
        { 
            get => loadingSnapshotSpinner > 0;
            // True adds one and false removes one, and the count never drops below zero. Two quick
            // selections give counts 1 and 2, then 1, then 0 as the fetches finish.
            private set => loadingSnapshotSpinner = Math.Max(0, loadingSnapshotSpinner + (value ? 1 : -1));
        }

        private ProfileItem? selectedMainStreamProfileItem;
        public ProfileItem? SelectedMainStreamProfileItem
        {
            get => selectedMainStreamProfileItem;
            set => this.RaiseAndSetIfChanged(ref selectedMainStreamProfileItem, value);
        }

        private ProfileItem? selectedSubStreamProfileItem;
        public ProfileItem? SelectedSubStreamProfileItem
        {
            get => selectedSubStreamProfileItem;
            set => this.RaiseAndSetIfChanged(ref selectedSubStreamProfileItem, value);
        }

        #endregion

        #region Event Handlers

        public void OnOK()
        {
            // Marks acceptance before closing so the caller can read the chosen main and
            // sub-stream items.
            OK = true;
            Close();
        }

        public void OnCancel()
        {
            Close();
        }

        #endregion
    }
}
