/*
 * Backs a dialog that lists VCA servers detected on the network. From it the user can start a new
 * detection probe, change a found device's IP settings, or log in to a device and turn it into a
 * configured VigilVCAServer. The IP change and add paths both open a login dialog first; its
 * returned capabilities supply the network settings or the RTSP port. The last accepted username
 * is kept to prefill the next login. OnOK closes with OK set only once a server has been built in
 * VCAServer.
 */
using System.Collections.ObjectModel;
using System.Net;
using System.Net.NetworkInformation;
using Avalonia.Threading;
using Vigil.Avalonia;
using Vigil.Avalonia.ViewModels;
using Vigil.Localization;
using ZentaDex.Settings.Configuration.VCACore;
using ZentaDex.Settings.Support;
using ZentaDex.Settings.UI.Utils;

namespace ZentaDex.Settings.UI.ViewModels
{
    public class VCAServerDetectWindowViewModel : ViewModelBase
    {
        private readonly ZentaDexService server;

        private readonly ObservableCollection<DeviceItem> deviceItems = [];
        public DeviceItem? selectedDeviceItem;

        public VigilVCAServer VCAServer { get; private set; }

        /// <summary>
        /// Username from the last successful login in this dialog, used to prefill the next login
        /// dialog.
        /// </summary>
        private string lastUsername = string.Empty;

        public VCAServerDetectWindowViewModel(ZentaDexService server)
        {
            this.server = server;
            // The first device load is posted to the UI thread instead of running inside the
            // constructor.
            Dispatcher.UIThread.InvokeAsync(() => LoadDevices());
        }

        /// <summary>
        /// Clears the list before fetching, so a failed fetch leaves it empty and shows an error
        /// prompt instead.
        /// </summary>
        private async Task LoadDevices()
        {
            deviceItems.Clear();

            ShowBusy(VigilLocalization.GetString("IDS_LOADING", "Loading", false, true), null);
            var devices = await server.GetVCAServers();
            CloseBusy();

            if (devices is null)
            {
                await Prompt(VigilLocalization.GetString("IDS_FAILED_TO_LOAD_DEVICES", "Failed to load devices"), icon: VigilMessageBox.Icon.Error);
                return;
            }

            foreach (var device in devices)
            {
                deviceItems.Add(new DeviceItem()
                {
                    VCAServer = device
                });
            }

            // RefreshUI is called with no property name once the list is filled; DeviceCount is
            // computed from the list rather than stored.
            RefreshUI();
        }

        /// <summary>
        /// Asks the service to start detection, waits a fixed 3000 ms for replies, then reloads the
        /// list. clearDevices is passed through: true after an IP change, false from the probe
        /// button.
        /// </summary>
        private async Task TriggerProbe(bool clearDevices)
        {
            ShowBusy(VigilLocalization.GetString("IDS_PLEASE_WAIT", "Please Wait", false, true), null);
            await server.TriggerVCAServerDetection(clearDevices);
            await Task.Delay(3000);
            CloseBusy();

            await LoadDevices();
        }

        private async Task ChangeDeviceIP()
        {
            if (selectedDeviceItem is null)
            {
                return;
            }

            var vcaServer = selectedDeviceItem.VCAServer;

            // The login dialog targets the device's detected address and HTTP port and starts with
            // the remembered username.
            var loginContext = new VCAServerLoginWindowViewModel(server, vcaServer.IPAddress, vcaServer.HTTPPort)
            {
                Username = lastUsername
            };

            await ShowDialog(loginContext);

            // Null capabilities mean the login did not succeed, so nothing further happens.
            if (loginContext.VCAServerCaps is null)
            {
                return;
            }

            lastUsername = loginContext.Username;

            foreach (var networkDeviceName in loginContext.VCAServerCaps.settings.network.devices.Keys)
            {
                var networkDevice = loginContext.VCAServerCaps.settings.network.devices[networkDeviceName];

                // Picks the interface on the subnet the device was detected from: its mask must
                // equal the detection mask and its address must fall in the same network as the
                // detection address.
                if (networkDevice.ipv4.subnet == vcaServer.DetectedFromSubnetMask && NetworkUtil.IsSameNetwork(networkDevice.ipv4.address, vcaServer.DetectedFromIPAddress, vcaServer.DetectedFromSubnetMask))
                {
                    var changeIPContext = new VCAServerChangeIPWindowViewModel(loginContext.VCAServerCaps.settings.network, networkDeviceName, vcaServer.HTTPPort, loginContext.Username, loginContext.Password, vcaServer.DetectedFromIPAddress, vcaServer.DetectedFromSubnetMask, server);
                    await ShowDialog(changeIPContext);

                    if (changeIPContext.OK)
                    {
                        await TriggerProbe(true);
                        await Prompt(VigilLocalization.GetString("IDS_NET_SETTINGS_UPDATED_WAIT_DETECT", "Network settings have been updated. It may take several minutes for the device to be detected on the network again."), icon: VigilMessageBox.Icon.Information);
                    }
                    // Only the first matching interface is offered. The method returns whether or
                    // not the change was accepted; when it was, it first re-probes with clearing
                    // and tells the user redetection can take minutes.
                    return;
                }
            }

            // Reached only when no interface of the device matched the detection subnet.
            await Prompt(VigilLocalization.GetString("IDS_FAIL_GET_NETWORK_SETTINGS", "Failed to get network settings."), icon: VigilMessageBox.Icon.Error);
        }

        /// <summary>
        /// Logs in to the selected device and, on success, builds VCAServer from the detected name,
        /// model number, address, HTTP port and version plus the RTSP port and credentials from the
        /// login.
        /// </summary>
        private async Task<bool> AddSelectedVCAServer()
        {
            if (selectedDeviceItem is null)
            {
                return false;
            }

            var context = new VCAServerLoginWindowViewModel(server, selectedDeviceItem.IPAddress, selectedDeviceItem.HTTPPort)
            {
                Username = lastUsername
            };

            await ShowDialog(context);

            if (context.VCAServerCaps is null)
            {
                return false;
            }

            lastUsername = context.Username;

            VCAServer = new VigilVCAServer()
            {
                Name = selectedDeviceItem.Name,
                DeviceType = selectedDeviceItem.DeviceType,
                IPAddress = selectedDeviceItem.IPAddress,
                HTTPPort = selectedDeviceItem.HTTPPort,
                RTSPPort = context.VCAServerCaps.settings.rtsp_port,
                Username = context.Username,
                Password = context.Password,
                Version = selectedDeviceItem.Version
            };

            return true;
        }

        /// <summary>
        /// Wraps a detected server and exposes its fields as read-only properties for the list;
        /// Name is the model name and DeviceType the model number.
        /// </summary>
        public class DeviceItem
        {
            public VCAServer VCAServer { get; set; } = new VCAServer();

            public string Name
            {
                get
                {
                    return VCAServer.ModelName;
                }
            }

            public string DeviceType
            {
                get
                {
                    return VCAServer.ModelNumber;
                }
            }

            public string IPAddress
            {
                get
                {
                    return VCAServer.IPAddress;
                }
            }

            public int HTTPPort
            {
                get
                {
                    return VCAServer.HTTPPort;
                }
            }

            public string Version
            {
                get
                {
                    return VCAServer.Version;
                }
            }
        }

        #region ViewModel Properties
        public ObservableCollection<DeviceItem> DeviceItems => deviceItems;

        public DeviceItem? SelectedDeviceItem
        {
            get => selectedDeviceItem;
            set
            {
                selectedDeviceItem = value;
                RefreshUI();
            }
        }

        /// <summary>
        /// Count of the listed devices, read from the collection each time it is asked for.
        /// </summary>
        public int DeviceCount => deviceItems.Count;
        #endregion

        #region ViewModel Methods
        public async void OnRefresh()
        {
            await LoadDevices();
        }

        public async void OnTriggerProbe()
        {
            await TriggerProbe(false);
        }

        public async void OnChangeIP()
        {
            await ChangeDeviceIP();
        }

        /// <summary>
        /// Closes only when a server was built; OK then signals that VCAServer holds the new entry.
        /// </summary>
        public async void OnOK()
        {
            if (await AddSelectedVCAServer())
            {
                OK = true;
                Close();
            }
        }

        /// <summary>
        /// Closes without setting OK, so VCAServer is not reported as added.
        /// </summary>
        public void OnCancel()
        {
            Close();
        }
        #endregion
    }
}
