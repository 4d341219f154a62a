/*
 * Runs a dialog that lists the ONVIF cameras the server has detected, lets the user pick one and
 * log in to it, and then choose main and sub stream profiles. The constructor queues
 * RefreshCameras on the UI thread. That method fetches the cameras and network interfaces from the
 * service, sorts the cameras by IP, and wraps each one as a CameraItem noting any enabled channels
 * already set to that address. OnOK checks the subnet and then calls ShowDevice. ShowDevice runs
 * login, info retrieval, an optional default-password change and profile selection. The result
 * properties are filled only when that returns true, and only then does the window close. Entered
 * credentials live in static fields, so later dialogs in the same process prefill them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Vigil.Localization;
using ZentaDex.Settings.Capabilities;
using ZentaDex.Settings.Configuration.CameraSetup;
using ZentaDex.Settings.Configuration.OS;
using ZentaDex.Settings.Support;
using ZentaDex.Settings.Support.Onvif;
using ZentaDex.Settings.UI.Utils;
using Avalonia.Threading;
using static Vigil.Avalonia.VigilMessageBox;

namespace ZentaDex.Settings.UI.ViewModels
{
    public class DetectCamerasWindowViewModel : Vigil.Avalonia.ViewModels.ViewModelBase
    {
        /// <summary>
        /// Row model for one detected camera, holding the wrapped OnvifCamera and deriving its
        /// display values from it, the interface that saw it, and the server capabilities.
        /// </summary>
        public class CameraItem
        {
            private readonly NetworkInterface? netInterface;
            private readonly ZentaDexCaps serverCaps;

            public OnvifCamera Camera { get; set; } = new OnvifCamera();
            public string DetectSubnetMask { get; private set; } = "";
            public string VigilChannel { get; private set; } = "";

            public CameraItem(OnvifCamera camera, string vigilChannel, NetworkInterface? netInterface, ZentaDexCaps serverCaps)
            {
                Camera = camera;
                VigilChannel = vigilChannel;
                this.netInterface = netInterface;
                this.serverCaps = serverCaps;

                // The mask is known only when the interface's address equals the camera's
                // DiscoveryIP. Otherwise DetectSubnetMask stays empty, and that empty value then
                // feeds the DiscoveryIP text and the IsValidSubnet check.
                if (netInterface != null && netInterface.IPAddress == camera.DiscoveryIP)
                {
                    DetectSubnetMask = netInterface.SubnetMask;
                }
            }

            public string Type
            {
                get
                {
                    // Falls back to "ONVIF" when the capability table has no entry for the
                    // camera's type value.
                    if (serverCaps.IPCameraCaps.ContainsKey(Camera.VigilIPCamType))
                    {
                        return serverCaps.IPCameraCaps[Camera.VigilIPCamType].DisplayName;
                    }
                    else
                    {
                        return "ONVIF";
                    }
                }
            }
            public string IP => Camera.NetworkInfo.IP;
            public bool HTTPS => Camera.HTTPS;
            /// <summary>
            /// Picks the port that matches the scheme. ShowDevice, OnChangeIP and OpenCameraWeb all
            /// address the camera through this value.
            /// </summary>
            public int HTTPPort => HTTPS ? Camera.WebPortHTTPS : Camera.WebPort;
            public string MAC => Camera.NetworkInfo.MAC;
            public string DiscoveryIP
            {
                get
                {
                    string v = $"{Camera.DiscoveryIP}/{NetworkUtil.NetmaskToPrefixLength(DetectSubnetMask)}";
                    if (netInterface != null)
                    {
                        v += $" ({netInterface.Name})";
                    }
                    return v;
                }
            }
            public string Manufacturer => Camera.DeviceInfo.Manufacturer;
            public string Name => Camera.Name;
            public string Hardware => Camera.DeviceInfo.Model;
            /// <summary>
            /// Tests the camera's own IP against the address it was discovered from, using the
            /// detected mask. OnOK prompts before continuing when this is false.
            /// </summary>
            public bool IsValidSubnet => NetworkUtil.IsSameNetwork(Camera.NetworkInfo.IP, Camera.DiscoveryIP, DetectSubnetMask);
            public bool IsCurrentChannel { get; set; }

            public string Notes
            {
                get
                {
                    // The bad-network warning takes priority, so a camera on the current channel
                    // with a wrong subnet shows only the warning.
                    if (!IsValidSubnet)
                    {
                        return VigilLocalization.GetString("IDS_CAMERA_BAD_NETWORK_SETTINGS");
                    }
                    else if (IsCurrentChannel)
                    {
                        return VigilLocalization.GetString("IDS_CURRENTLY_CONFIGURED_TO_THIS_CHANNEL");
                    }
                    return "";
                }
            }

            /// <summary>
            /// The clone shares the same Camera object. Only the row instance is new, which lets
            /// the collection report a replacement when RefreshCameraItem swaps it in.
            /// </summary>
            public CameraItem Clone()
            {
                return new CameraItem(Camera, VigilChannel, netInterface, serverCaps);
            }
        }

        /// <summary>
        /// Channel this dialog was opened for. It is compared against VigilCameraSettings.Channel
        /// and shown one higher in row text.
        /// </summary>
        private readonly int channel;
        private readonly List<VigilCameraSettings> serverCameraSettings;
        private readonly ZentaDexService serverService;
        private readonly ZentaDexCaps serverCaps;
        private readonly VigilOSSettingsRoot serverOSSettings;
        private CameraItem? selectedCameraItem;

        /// <summary>
        /// Rows bound to the view. RefreshCameras clears and rebuilds them on each successful
        /// detection.
        /// </summary>
        private readonly ObservableCollection<CameraItem> cameraItems = new ObservableCollection<CameraItem>();

        /// <summary>
        /// Static, so the values outlive this window and prefill every later login prompt in the
        /// process.
        /// </summary>
        private static string lastUsername = "";
        private static string lastPassword = "";

        /// <summary>
        /// Result values read by the caller after OK. ShowDevice sets them only when the profile
        /// dialog is confirmed.
        /// </summary>
        public OnvifCameraInfo SelectedCameraInfo { get; private set; } = new OnvifCameraInfo();

        public string MainStreamProfile { get; private set; } = "";
        public string SubStreamProfile { get; private set; } = "";
        
        public string Username { get; private set; } = "";
        public string Password { get; private set; } = "";
        public string Codec { get; private set; } = "H264";
        public int VigilIPCamType { get; private set; } = -1;
        /// <summary>
        /// Overwritten with the port parsed out of the chosen main-stream URL.
        /// </summary>
        public int RTSPPort { get; set; } = URLUtil.DEFAULT_RTSP_PORT;

        public DetectCamerasWindowViewModel(int channel, List<VigilCameraSettings> serverCameraSettings, ZentaDexService serverService, ZentaDexCaps serverCaps, VigilOSSettingsRoot serverOSSettings)
        {
            this.channel = channel;
            this.serverCameraSettings = serverCameraSettings;
            this.serverService = serverService;
            this.serverCaps = serverCaps;
            this.serverOSSettings = serverOSSettings;

            // Posted to the UI thread rather than run inline, so the constructor returns before
            // detection and its busy indicator start.
            Dispatcher.UIThread.InvokeAsync(() => 
            {
                RefreshCameras();
            });
        }

        /// <summary>
        /// async void, so callers cannot await it. OnChangeIP, OnTriggerProbe and OnRefresh start
        /// it and return immediately.
        /// </summary>
        private async void RefreshCameras()
        {
            ShowBusy(VigilLocalization.GetString("IDS_PLEASE_WAIT"));
            List<OnvifCamera>? cams = await serverService.DetectOnvifCameras();
            List<NetworkInterface>? iface = await serverService.GetNetworkInterfaces();

            // A null interface list keeps the previously stored interfaces, and the interface
            // lookup below uses whatever is stored.
            if (iface != null)
            {
                serverOSSettings.NetworkInterfaceSettings = iface;
            }

            CloseBusy();

            // Null means detection failed. The existing rows are kept, and the method returns
            // before CameraCount is refreshed.
            if (cams == null)
            {
                await Prompt(VigilLocalization.GetString("IDS_FAIL_DETECT_NETWORK_CAMERAS"), null, Icon.Error, Buttons.OK);
                return;
            }
            else
            {
                cams.Sort((x, y) => 
                {
                    return x.NetworkInfo.IP.CompareTo(y.NetworkInfo.IP);
                });

                cameraItems.Clear();
                foreach (var oc in cams)
                {
                    List<string> vigilCams = new List<string>();
                    bool currentChannel = false;
                    // Only enabled settings whose Address string equals the camera's IP exactly
                    // are counted as using this camera.
                    foreach (var vc in serverCameraSettings.Where(vc => vc.NetworkCameraSettings.Enable && vc.NetworkCameraSettings.Address == oc.NetworkInfo.IP))
                    {
                        VigilIPCameraCaps? caps = serverCaps.IPCameraCaps.GetValueOrDefault(vc.NetworkCameraSettings.Type);

                        // Don't show for multiple cameras / file stream / alarm station types
                        if (caps?.Name == "ipMultipleCameras") 
                        {
                            // Settings whose type capability name is one of these three are
                            // neither listed in the row nor able to mark it as the current
                            // channel.
                            continue;
                        }
                        else if (caps?.Name == "ipFileStream")
                        {
                            continue;
                        }
                        else if (caps?.Name == "ipAlarmStation")
                        {
                            continue;
                        }
                        else
                        {
                            // For example, channel 0 named "Lobby" becomes "1 - Lobby". Several
                            // matches are later joined with ", ".
                            vigilCams.Add($"{vc.Channel + 1} - {vc.Name}");
                            if (vc.Channel == channel)
                            {
                                currentChannel = true;
                            }
                        }
                    }

                    // Takes the first stored interface whose address is the one the camera was
                    // discovered on. If none matches, the result is null and the row gets no mask.
                    NetworkInterface? netInterface = serverOSSettings.NetworkInterfaceSettings.FirstOrDefault((n) => 
                    {
                        return n.IPAddress == oc.DiscoveryIP;
                    });
                    string vigilCameraInfo = string.Join(", ", vigilCams);
                    cameraItems.Add(new CameraItem(oc, vigilCameraInfo, netInterface, serverCaps) { IsCurrentChannel = currentChannel });
                }
            }

            // CameraCount is computed from the collection, so its change has to be raised
            // explicitly.
            RefreshUI(nameof(CameraCount));
        }

        /// <summary>
        /// Returns true only when the profile dialog is confirmed, and only that path fills the
        /// result properties. With showLogin false the login prompt is skipped and the last static
        /// credentials are reused.
        /// </summary>
        private async Task<bool> ShowDevice(bool showLogin)
        {
            if (selectedCameraItem == null)
            {
                return false;
            }

            if (showLogin)
            {
                CameraLoginWindowViewModel loginContext = new CameraLoginWindowViewModel
                {
                    Title = VigilLocalization.GetString("IDS_CAMERA_LOGIN") + " [" + selectedCameraItem.IP + "]",
                    Username = lastUsername,
                    Password = lastPassword
                };
                await ShowDialog(loginContext);

                if (!loginContext.OK)
                {
                    return false;
                }

                // Stored before the camera checks them, so credentials that fail authentication
                // still prefill the next prompt.
                lastUsername = loginContext.Username;
                lastPassword = loginContext.Password;
            }

            ShowBusy(VigilLocalization.GetString("IDS_RETRIEVING_CAMERA_INFO"));
            OnvifCameraInfo? info = await serverService.GetOnvifCameraInfo(selectedCameraItem.IP, selectedCameraItem.HTTPPort, selectedCameraItem.HTTPS, lastUsername, lastPassword);
            CloseBusy();

            // Checked in order: no reply, authentication failure, then no media profiles. Each
            // shows a message and returns false.
            if (info == null)
            {
                await Prompt(VigilLocalization.GetString("IDS_FAIL_RETRIEVE_CAMERA_INFO"), null, Icon.Error, Buttons.OK);
                return false;
            }
            else if (info.AuthFailed)
            {
                await Prompt(VigilLocalization.GetString("IDS_AUTH_FAILED"), null, Icon.Error, Buttons.OK);
                return false;
            }
            else if (info.MediaProfiles.Count == 0)
            {
                await Prompt(VigilLocalization.GetString("IDS_UNABLE_TO_FIND_ANY_PROFILES") , null, Icon.Warning, Buttons.OK);
                return false;
            }
            else if (Hardware.IsCproCamera(selectedCameraItem.Camera.VigilIPCamType) && lastUsername == "admin" && lastPassword == "admin")
            {
                string message = VigilLocalization.GetString("IDS_CAMERA_ADMIN_DEFAULT_PASSWORD_CHANGE");
                var promptResult = await base.Prompt(message, null, Icon.Informational, Buttons.OKCancel);
                if (promptResult == Result.OK)
                {
                    CameraChangePasswordWindowViewModel context = new CameraChangePasswordWindowViewModel();
                    await ShowDialog(context);

                    if (context.OK)
                    {
                        ShowBusy(VigilLocalization.GetString("IDS_PLEASE_WAIT"));
                        // The current credentials authenticate the request, and the new password
                        // is sent alongside them.
                        bool result = await serverService.ChangeCameraPassword(selectedCameraItem.IP, selectedCameraItem.HTTPPort, selectedCameraItem.HTTPS, lastUsername, lastPassword, context.NewPassword);
                        CloseBusy();

                        if (result)
                        {
                            await Prompt(VigilLocalization.GetString("IDS_PASSWORD_UPDATED"), null, Icon.Informational, Buttons.OK);
                            // Saves the new password both statically and on the camera, rebuilds
                            // the row, then re-enters ShowDevice without a login prompt so the
                            // info is fetched again with the new password.
                            lastPassword = context.NewPassword;
                            selectedCameraItem.Camera.Password = lastPassword;
                            RefreshCameraItem(selectedCameraItem);
                            return await ShowDevice(false);
                        }
                        else
                        {
                            await Prompt(VigilLocalization.GetString("IDS_PASSWORD_UPDATE_FAILED"), null, Icon.Error, Buttons.OK);
                        }
                    }
                }
            }
            else
            {
                ShowBusy(VigilLocalization.GetString("IDS_RETRIEVING_CAMERA_INFO"));
                // The wrapper gets the same address and credentials and is handed to the profile
                // dialog.
                OnvifCameraWrapper onvif = new OnvifCameraWrapper(serverService);
                onvif.Initialize(selectedCameraItem.IP, selectedCameraItem.HTTPPort, selectedCameraItem.HTTPS, lastUsername, lastPassword);
                List<OnvifCameraWrapper.EncoderSettings> settings = await onvif.GetEncoderSettings();
                CloseBusy();

                OnvifSelectProfilesWindowViewModel context = new OnvifSelectProfilesWindowViewModel(info, settings, onvif);
                await ShowDialog(context);

                if (context.OK)
                {
                    SelectedCameraInfo = info;
                    // The port is split out of each URL. Only the main stream's port becomes
                    // RTSPPort, and a missing selection yields an empty URL.
                    MainStreamProfile = URLUtil.GetRTSPUrlWithoutPort(context.SelectedMainStreamProfileItem?.URL ?? "", out int mainPort);
                    SubStreamProfile = URLUtil.GetRTSPUrlWithoutPort(context.SelectedSubStreamProfileItem?.URL ?? "", out int _);
                    RTSPPort = mainPort;
                    // Empty when no main-stream profile item is selected.
                    Codec = context.SelectedMainStreamProfileItem?.Codec ?? "";
                    Username = lastUsername;
                    Password = lastPassword;
                    VigilIPCamType = selectedCameraItem.Camera.VigilIPCamType;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Replaces the row with a clone at the same index so the view shows the new values, then
        /// reselects it because the removal drops the selection. The item must be in the
        /// collection, since an index of -1 makes RemoveAt throw.
        /// </summary>
        private void RefreshCameraItem(CameraItem item)
        {
            int index = cameraItems.IndexOf(item);
            cameraItems.RemoveAt(index);
            cameraItems.Insert(index, item.Clone());
            SelectedCameraItem = cameraItems[index];
        }

        public void OpenCameraWeb()
        {
            if (selectedCameraItem != null)
            {
                PlatformUtil.LaunchURL($"{(selectedCameraItem.HTTPS ? "https" : "http")}://{selectedCameraItem.IP}:{selectedCameraItem.HTTPPort}");
            }
        }

        public string Title
        {
            get
            {
                string v = VigilLocalization.GetString("IDS_DETECT_NETWORK_CAMERAS");
                // Appends the configured name of this dialog's channel, when a settings entry for
                // that channel exists.
                VigilCameraSettings? settings = serverCameraSettings.FirstOrDefault(c => c.Channel == channel);
                
                if (settings != null)
                {
                    v += " [" + settings.Name + "]";
                }

                return v;
            }
        }

        public ObservableCollection<CameraItem> CameraItems => cameraItems;

        public CameraItem? SelectedCameraItem 
        { 
            get => selectedCameraItem;
            set => RaiseAndSetIfChanged(ref selectedCameraItem, value); 
        }

        public int CameraCount => cameraItems.Count;

        /// <summary>
        /// Cameras that pass Hardware.IsCproCamera use the network info from detection with no
        /// login. Others require a login and a fetch, and the credentials are saved only after that
        /// fetch succeeds. A confirmed change shows a note and re-runs detection.
        /// </summary>
        public async void OnChangeIP()
        {
            if (selectedCameraItem == null)
            {
                return;
            }

            OnvifCameraNetworkInfo? cameraNetworkInfo = null;
            if (Hardware.IsCproCamera(selectedCameraItem.Camera.VigilIPCamType))
            {
                cameraNetworkInfo = selectedCameraItem.Camera.NetworkInfo;
            }
            else
            {
                CameraLoginWindowViewModel loginContext = new CameraLoginWindowViewModel
                {
                    Title = VigilLocalization.GetString("IDS_CAMERA_LOGIN") + " [" + selectedCameraItem.IP + "]",
                    Username = lastUsername,
                    Password = lastPassword
                };
                await ShowDialog(loginContext);

                if (!loginContext.OK)
                {
                    return;
                }

                ShowBusy(VigilLocalization.GetString("IDS_RETRIEVING_CAM_NET_INFO"));
                cameraNetworkInfo = await serverService.GetOnvifCameraNetworkInfo(selectedCameraItem.IP, selectedCameraItem.HTTPPort, selectedCameraItem.HTTPS, loginContext.Username, loginContext.Password);
                CloseBusy();

                if (cameraNetworkInfo == null)
                {
                    await Prompt(VigilLocalization.GetString("IDS_FAIL_RETRIEVE_CAM_NET_INFO"), null, Icon.Error, Buttons.OK);
                    return;
                }

                lastUsername = loginContext.Username;
                lastPassword = loginContext.Password;
            }

            ChangeCameraIPWindowViewModel context = new ChangeCameraIPWindowViewModel(selectedCameraItem.Camera, cameraNetworkInfo, selectedCameraItem.DetectSubnetMask, lastUsername, lastPassword, serverService);
            await ShowDialog(context);

            if (context.OK)
            {
                await Prompt(VigilLocalization.GetString("IDS_VSMU_IP_ADDRESS_CHANGE_NOTE"), null, Icon.Informational, Buttons.OK);
                RefreshCameras();
            }
        }

        /// <summary>
        /// Asks the server to send a new detection probe, then reloads the list. RefreshCameras
        /// shows its own busy indicator.
        /// </summary>
        public async void OnTriggerProbe()
        {
            ShowBusy(VigilLocalization.GetString("IDS_PLEASE_WAIT"));
            await serverService.TriggerCameraDetectProbe();
            CloseBusy();
            RefreshCameras();
        }

        public void OnRefresh()
        {
            RefreshCameras();
        }

        public async void OnOK()
        {
            if (selectedCameraItem == null)
            {
                return;
            }

            // Yes starts the IP change without awaiting it and Cancel just returns. Only No
            // continues to ShowDevice despite the mismatch.
            if (!selectedCameraItem.IsValidSubnet)
            {
                Vigil.Avalonia.VigilMessageBox.Result result = await Prompt(VigilLocalization.GetString("IDS_CAM_SETUP_NETWORK_INCORRECT_PROMPT"), null, Icon.Question, Buttons.YesNoCancel);
                if (result != Result.No)
                {
                    if (result == Result.Yes)
                    {
                        OnChangeIP();
                    }
                    return;
                }
            }

            // The login prompt is always shown here, prefilled with the last credentials.
            if (await ShowDevice(true))
            {
                OK = true;
                Close();
            }
        }

        public void OnCancel()
        {
            Close();
        }
    }
}
