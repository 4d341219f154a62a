/*
 * Backs a dialog that adds or edits one VCA server channel, which links a camera to a VCA server
 * with a chosen RTSP stream and license. The constructor works on a copy of the passed channel and
 * fills the server and camera pick lists from the configuration root. Each Selected... setter
 * writes its choice straight into VCAServerChannel and triggers the next step. Choosing a camera
 * rebuilds the stream list, and choosing a server reloads that server's licenses through the
 * service, with results cached per server ID. OnOK sets OK and closes only after ValidateSettings
 * passes, and the caller then reads VCAServerChannel.
 */
using System.Collections.ObjectModel;
using Vigil.Avalonia;
using Vigil.Avalonia.ViewModels;
using Avalonia.Threading;
using ZentaDex.Settings.Configuration;
using ZentaDex.Settings.Configuration.CameraSetup;
using ZentaDex.Settings.Configuration.VCACore;
using ZentaDex.Settings.Support;
using ZentaDex.Settings.Capabilities;
using Vigil.Localization;

namespace ZentaDex.Settings.UI.ViewModels
{
    public class VCAServerChannelEditWindowViewModel : ViewModelBase
    {
        private readonly VigilConfigurationRoot serverConfigRoot;
        private readonly ZentaDexService serverService;
        private readonly ZentaDexCaps serverCaps;

        /// <summary>
        /// Working copy that every selection setter writes into; after OnOK this holds the result.
        /// </summary>
        public VigilVCAServerChannel VCAServerChannel { get; private set; }

        private readonly ObservableCollection<VCAServerItem> vcaServerItems = new();
        private VCAServerItem? selectedVCAServerItem;

        private readonly ObservableCollection<CameraItem> cameraItems = new();
        private CameraItem? selectedCameraItem;

        private readonly ObservableCollection<RTSPStreamItem> rtspStreamItems = new();
        private RTSPStreamItem? selectedRTSPStreamItem;

        private readonly ObservableCollection<LicenseItem> licenseItems = new();
        private LicenseItem? selectedLicenseItem;

        /// <summary>
        /// Caches capabilities per VCA server ID so switching back to a server does not query it
        /// again; only non-null responses are stored.
        /// </summary>
        private readonly Dictionary<string, VCACapabilties> vcaServerInfo = new();

        public VCAServerChannelEditWindowViewModel(VigilVCAServerChannel vcaChannel, VigilConfigurationRoot serverConfigRoot, ZentaDexCaps serverCaps, ZentaDexService serverService)
        {
            // Edits go to the Clone result, or to a fresh channel when adding; a null vcaChannel
            // also selects the Add title below.
            VCAServerChannel = vcaChannel?.Clone() ?? new VigilVCAServerChannel();
            this.serverConfigRoot = serverConfigRoot;
            this.serverCaps = serverCaps;
            this.serverService = serverService;

            if (vcaChannel is null)
            {
                Title = "Add VCA Server Channel";
            }
            else
            {
                Title = "Edit VCA Server Channel";
            }

            // LoadSettings assigns the Selected... properties, so their setters run here and can
            // already change VCAServerChannel and start a license load.
            LoadSettings();
        }

        /// <summary>
        /// Fills the server and camera lists and selects the entries matching the edited channel;
        /// the stream and license lists are filled as side effects of those selections.
        /// </summary>
        private void LoadSettings()
        {
            foreach (VigilVCAServer server in serverConfigRoot.VCACoreSettings.VCAServers)
            {
                vcaServerItems.Add(new VCAServerItem()
                {
                    ServerID = server.ID,
                    Name = server.Name
                });
            }

            // Falls back to the first server when the channel's server ID is not listed, for
            // example on a new channel; the setter then stores that server's ID in the channel.
            // With no servers the selection is null and the ID becomes empty.
            SelectedVCAServerItem = vcaServerItems.FirstOrDefault(i => i.ServerID == VCAServerChannel.VCAServerID) ?? vcaServerItems.FirstOrDefault();

            // Offers only enabled network cameras whose type appears in the IP camera capabilities
            // with RTSP support; a type with no capability entry gives null and is skipped.
            foreach (VigilCameraSettings camera in serverConfigRoot.CameraSetup.CameraSettings.Where(c => c.NetworkCameraSettings.Enable))
            {
                if (serverCaps.IPCameraCaps.GetValueOrDefault(camera.NetworkCameraSettings.Type)?.SupportRTSP == true)
                {
                    cameraItems.Add(new CameraItem()
                    {
                        Channel = camera.Channel,
                        Name = camera.Name
                    });
                }
            }

            // No fallback here: if the channel's camera is not in the list, the selection is null
            // and the setter sets VigilChannel to -1.
            SelectedCameraItem = cameraItems.FirstOrDefault(c => c.Channel == VCAServerChannel.VigilChannel);
        }

        /// <summary>
        /// Rebuilds the stream list for the selected camera, adding one main-stream item for a
        /// non-empty URL and one sub-stream item for a non-empty SubstreamURL.
        /// </summary>
        private void UpdateStreams()
        {
            rtspStreamItems.Clear();

            if (selectedCameraItem is null)
            {
                return;
            }

            // Uses the camera's channel number as the index into CameraSettings.
            var cameraSettings = serverConfigRoot.CameraSetup.CameraSettings[selectedCameraItem.Channel];

            if (!string.IsNullOrEmpty(cameraSettings.NetworkCameraSettings.URL))
            {
                rtspStreamItems.Add(new RTSPStreamItem()
                {
                    UseMainStream = true,
                    URL = cameraSettings.NetworkCameraSettings.URL
                });
            }

            if (!string.IsNullOrEmpty(cameraSettings.NetworkCameraSettings.SubstreamURL))
            {
                rtspStreamItems.Add(new RTSPStreamItem()
                {
                    URL = cameraSettings.NetworkCameraSettings.SubstreamURL
                });
            }

            // Prefers the item whose main/sub flag matches the channel, else the first. Example:
            // the channel has UseMainStream false but the camera only has a main URL, so the main
            // item is picked and the setter changes UseMainStream to true.
            SelectedRTSPStreamItem = rtspStreamItems.FirstOrDefault(s => s.UseMainStream == VCAServerChannel.UseMainStream) ?? rtspStreamItems.FirstOrDefault();

        }

        /// <summary>
        /// Runs as async void because the server setter posts it to the UI dispatcher; the list is
        /// cleared first so a failed load leaves it empty instead of showing the previous server's
        /// licenses.
        /// </summary>
        private async void UpdateLicenses()
        {
            licenseItems.Clear();

            if (selectedVCAServerItem is null)
            {
                return;
            }

            var vcaServerInfo = await GetVCAServerInfoAsync(selectedVCAServerItem.ServerID);

            if (vcaServerInfo is null)
            {
                await Prompt(VigilLocalization.GetString("IDS_FAIL_LOAD_VCA_SERVER_INFO", "Failed to load VCA Server info."), icon: VigilMessageBox.Icon.Error);
                return;
            }

            // Adds one item per VCA license the server reports, expired or not. The remaining
            // count is channels minus used_channels and replaces the [XXX] placeholder, so 8 and 3
            // give "5 channels remaining".
            foreach (var license in vcaServerInfo.licenses.vca.Values)
            {
                string licenseDesc;

                if (license.expired)
                {
                    licenseDesc = VigilLocalization.GetString("IDS_EXPIRED", "Expired");
                }
                else
                {
                    licenseDesc = VigilLocalization.GetString("IDS_X_CHANNELS_REMAINING", "[XXX] channels remaining").Replace("[XXX]", (license.channels-license.used_channels).ToString());
                }

                licenseItems.Add(new LicenseItem()
                {
                    VCALicense = license,
                    Name = license.name + " (" + licenseDesc + ")"
                });
            }

            // Keeps the channel's license code if the server still reports it, else takes the
            // first; an empty list makes the setter store LicenseCode 0 and an empty LicenseName.
            SelectedLicenseItem = licenseItems.FirstOrDefault(i => i.VCALicense.code == VCAServerChannel.LicenseCode) ?? LicenseItems.FirstOrDefault();
        }

        /// <summary>
        /// Returns cached capabilities, or null when the ID is not among the configured servers.
        /// Otherwise it queries the server with its stored address, port and credentials while a
        /// busy indicator shows. A null reply is not cached, so the next selection of that server
        /// tries again.
        /// </summary>
        private async Task<VCACapabilties?> GetVCAServerInfoAsync(string serverID)
        {
            if (this.vcaServerInfo.TryGetValue(serverID, out var serverInfo))
            {
                return serverInfo;
            }

            var vcaServer = serverConfigRoot.VCACoreSettings.VCAServers.FirstOrDefault(s => s.ID == serverID);
            if (vcaServer is null)
            {
                return null;
            }

            ShowBusy(VigilLocalization.GetString("IDS_PLEASE_WAIT", "Please Wait", false, true), null);
            var vcaServerInfo = await serverService.GetVCAServerCaps(vcaServer.IPAddress, vcaServer.HTTPPort, vcaServer.Username, vcaServer.Password);
            if (vcaServerInfo is not null)
            {
                this.vcaServerInfo[serverID] = vcaServerInfo;
            }
            CloseBusy();

            return vcaServerInfo;
        }

        /// <summary>
        /// Checks the four selections in order and prompts only for the first missing one. It then
        /// rejects a camera that any channel with a different ID on any configured server already
        /// uses.
        /// </summary>
        private async Task<bool> ValidateSettings()
        {
            if (SelectedVCAServerItem is null)
            {
                await Prompt(VigilLocalization.GetString("IDS_SELECT_VCA_SERVER", "Please select a VCA Server."), icon: VigilMessageBox.Icon.Information);
                return false;
            }

            if (SelectedCameraItem is null)
            {
                await Prompt(VigilLocalization.GetString("IDS_SELECT_CAMERA_PROMPT", "Please select a camera."), icon: VigilMessageBox.Icon.Information);
                return false;
            }

            if (SelectedRTSPStreamItem is null)
            {
                await Prompt(VigilLocalization.GetString("IDS_SELECT_RTSP_STREAM", "Please select an RTSP stream."), icon: VigilMessageBox.Icon.Information);
                return false;
            }

            if (SelectedLicenseItem is null)
            {
                await Prompt(VigilLocalization.GetString("IDS_SELECT_VCA_LICENSE", "Please select a VCA license."), icon: VigilMessageBox.Icon.Information);
                return false;
            }

            foreach (var vcaServer in serverConfigRoot.VCACoreSettings.VCAServers)
            {
                // The ID comparison skips the stored entry for the channel being edited, so
                // keeping its own camera does not count as a conflict.
                if (vcaServer.Channels.Any(c => c.VigilChannel == VCAServerChannel.VigilChannel && c.ID != VCAServerChannel.ID))
                {
                    await Prompt(VigilLocalization.GetString("IDS_CAM_ALREADY_ASSIGNED_VIDEO_SOURCE", "The selected camera is already assigned to another video source."), icon: VigilMessageBox.Icon.Information);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Display wrappers for the pick lists; each ToString gives the text shown for its entry.
        /// </summary>
        public class VCAServerItem
        {
            public string ServerID { get; set; } = string.Empty;

            public string Name { get; set; } = string.Empty;

            public override string ToString()
            {
                return Name;
            }
        }

        public class CameraItem
        {
            public int Channel { get; set; }

            public string Name { get; set; } = string.Empty;

            public override string ToString()
            {
                // Shows the zero-based channel as one-based, so channel 0 appears as "1 - "
                // followed by the name.
                return $"{Channel+1} - {Name}";
            }
        }

        public class RTSPStreamItem
        {
            public bool UseMainStream { get; set; }

            public string URL { get; set; } = string.Empty;

            public override string ToString()
            {
                // Labels the entry as main or sub stream with localized text, followed by its URL.
                return (UseMainStream ? VigilLocalization.GetString("IDS_MAIN_STREAM", "Main Stream") : VigilLocalization.GetString("IDS_SUB_STREAM", "Sub Stream")) + " - " + URL;
            }
        }

        public class LicenseItem
        {
            public VCALicense VCALicense { get; set; } = new VCALicense();

            public string Name { get; set; } = string.Empty;

            public override string ToString()
            {
                return Name;
            }
        }

        #region ViewModel Properties
        public string Title { get; private set; }

        public ObservableCollection<VCAServerItem> VCAServerItems => vcaServerItems;

        /// <summary>
        /// Setting this stores the server ID in the channel, or an empty ID when null, and posts
        /// UpdateLicenses to the UI thread, so every server change reloads the license list.
        /// </summary>
        public VCAServerItem? SelectedVCAServerItem
        {
            get => selectedVCAServerItem;
            set
            {
                selectedVCAServerItem = value;
                VCAServerChannel.VCAServerID = selectedVCAServerItem?.ServerID ?? string.Empty;
                RefreshUI(nameof(SelectedVCAServerItem));
                Dispatcher.UIThread.InvokeAsync(UpdateLicenses);
            }
        }

        public ObservableCollection<CameraItem> CameraItems => cameraItems;

        public CameraItem? SelectedCameraItem
        {
            get => selectedCameraItem;
            set
            {
                selectedCameraItem = value;
                // Stores -1 when no camera is chosen; the stream list is rebuilt on every change.
                VCAServerChannel.VigilChannel = selectedCameraItem?.Channel ?? -1;
                RefreshUI(nameof(SelectedCameraItem));
                UpdateStreams();
            }
        }

        public ObservableCollection<RTSPStreamItem> RTSPStreamItems => rtspStreamItems;

        public RTSPStreamItem? SelectedRTSPStreamItem
        {
            get => selectedRTSPStreamItem;
            set
            {
                selectedRTSPStreamItem = value;
                // No stream selected stores UseMainStream as false.
                VCAServerChannel.UseMainStream = (value?.UseMainStream ?? false);
                RefreshUI(nameof(SelectedRTSPStreamItem));
            }
        }

        public ObservableCollection<LicenseItem> LicenseItems => licenseItems;

        public LicenseItem? SelectedLicenseItem
        {
            get => selectedLicenseItem;
            set
            {
                selectedLicenseItem = value;
                // No license selected stores code 0 and an empty name.
                VCAServerChannel.LicenseCode = selectedLicenseItem?.VCALicense.code ?? 0;
                VCAServerChannel.LicenseName = selectedLicenseItem?.VCALicense.name ?? string.Empty;
                RefreshUI(nameof(SelectedLicenseItem));
            }
        }
        #endregion

        #region ViewModel Methods
        /// <summary>
        /// Leaves the dialog open when validation fails; OK is set only on success.
        /// </summary>
        public async void OnOK()
        {
            if (await ValidateSettings())
            {
                OK = true;
                Close();
            }
        }

        public void OnCancel()
        {
            Close();
        }
        #endregion
    }
}
