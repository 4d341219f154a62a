/*
 * Manages an ordered list of auxiliary input/output devices in a grid, with add, edit, delete and
 * reorder. The constructor copies each incoming device and keeps only those whose type has known
 * capabilities. Adding and editing go through a child dialog. After any change to the content or
 * order, the device list is passed to Global.UpdateDIOInputAndOutputs, the rows are rebuilt, and
 * the selection is restored by device reference. Devices returns the working copies in grid order
 * for the caller to read after OK.
 */
using ReactiveUI;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ZentaDex.Settings.Capabilities;
using ZentaDex.Settings.Configuration;
using ZentaDex.Settings.Configuration.COMPorts;
using ZentaDex.Settings.Configuration.RelaysAlarms;

using Vigil.Avalonia;
using Vigil.Avalonia.ViewModels;
using Vigil.Localization;

namespace ZentaDex.Settings.UI.ViewModels;

public class AuxDeviceSettingsWindowViewModel : ViewModelBase
{
    /// <summary>
    /// Builds a new list on each read, holding the rows' device objects in their current grid
    /// order.
    /// </summary>
    public List<VigilDIODevice> Devices
    {
        get
        {
            List<VigilDIODevice> devices = new();
            foreach (var item in deviceItems)
            {
                devices.Add(item.Device);
            }
            return devices;
        }
    }

    private readonly List<VigilCOMPort> comPorts;
    private readonly ZentaDexCaps serverCaps;
    private readonly ZentaDexService server;

    public class DeviceGridItem
    {
        public VigilDIODevice Device { get; set; } = new();
        public VigilDIOCaps DeviceCaps { get; set; } = new();

        public string Name => DeviceCaps.DisplayName;
        public string Inputs
        {
            get
            {
                if (Device.NumInputs > 0)
                {
                    // Shows a single number when the device has one input, and a range otherwise:
                    // start 5 with 3 inputs gives "5-7". Zero inputs shows an empty cell.
                    return Device.StartInputNum == Device.StartInputNum + Device.NumInputs - 1
                        ? Device.StartInputNum.ToString()
                        : $"{Device.StartInputNum}-{Device.StartInputNum + Device.NumInputs - 1}";
                }
                return "";
            }
        }

        public string Outputs
        {
            get
            {
                if (Device.NumOutputs > 0)
                {
                    return Device.StartOutputNum == Device.StartOutputNum + Device.NumOutputs - 1
                        ? Device.StartOutputNum.ToString()
                        : $"{Device.StartOutputNum}-{Device.StartOutputNum + Device.NumOutputs - 1}";
                }
                return "";
            }
        }

        /// <summary>
        /// Shows "Yes" when the capability has a nonzero COMType, and an empty cell otherwise.
        /// </summary>
        public string AuxSerialPort => DeviceCaps.COMType == 0
            ? ""
            : VigilLocalization.GetString("IDS_YES", "Yes", false, false, false, false);
    }

    private readonly ObservableCollection<DeviceGridItem> deviceItems = new();
    private DeviceGridItem? selectedDeviceItem;

    public AuxDeviceSettingsWindowViewModel(List<VigilDIODevice>? devices, List<VigilCOMPort> comPorts, ZentaDexCaps serverCaps, ZentaDexService server)
    {
        this.comPorts = comPorts;
        this.serverCaps = serverCaps;
        this.server = server;

        if (devices != null)
        {
            foreach (var device in devices)
            {
                // Devices whose type is missing from the capabilities are left out of the grid,
                // and so they are missing from Devices afterwards. The others are cloned, so edits
                // do not touch the caller's list until it reads Devices.
                if (serverCaps.DIODeviceCaps.TryGetValue(device.DeviceType, out var caps))
                {
                    deviceItems.Add(new DeviceGridItem
                    {
                        Device = device.Clone(),
                        DeviceCaps = caps
                    });
                }
            }
        }
    }

    /// <summary>
    /// A null item means "add". The row is created or updated only when the dialog returns OK and
    /// the chosen type has capabilities; otherwise nothing changes.
    /// </summary>
    private async void EditDevice(DeviceGridItem? deviceItem)
    {
        var context = new EditAuxDeviceWindowViewModel(deviceItem?.Device, comPorts, serverCaps, server);

        await ShowDialog(context);

        if (context.OK && serverCaps.DIODeviceCaps.TryGetValue(context.Device.DeviceType, out var caps))
        {
            if (deviceItem == null)
            {
                deviceItem = new DeviceGridItem();
                deviceItems.Add(deviceItem);
            }

            deviceItem.Device = context.Device;
            deviceItem.DeviceCaps = caps;

            // Renumbers the list after the edit and reselects the edited device.
            UpdateDIOInputsAndOutputs(deviceItem?.Device);
        }
    }

    private async void DeleteDevice()
    {
        var delete = selectedDeviceItem != null;

        if (delete)
        {
            delete = (await Prompt(
                VigilLocalization.GetString("IDS_DELETE_SELECTED_DEVICE_PROMPT", "Are you sure you want to delete the selected device?", false, false, false, false),
                null, VigilMessageBox.Icon.Question, VigilMessageBox.Buttons.YesNo)) == VigilMessageBox.Result.Yes;
        }

        if (delete)
        {
            // Passing null afterwards leaves nothing selected once the row is gone.
            deviceItems.Remove(selectedDeviceItem);
            UpdateDIOInputsAndOutputs(null);
        }
    }

    private void MoveDevice(bool up)
    {
        if (selectedDeviceItem != null)
        {
            var deviceItem = selectedDeviceItem;
            int index = deviceItems.IndexOf(deviceItem);
            // The row moves one place up or down. The button states stop the selected row at the
            // first or last position.
            deviceItems.RemoveAt(index);
            deviceItems.Insert(index + (up ? -1 : 1), deviceItem);

            UpdateDIOInputsAndOutputs(deviceItem?.Device);
        }
    }

    private void UpdateDIOInputsAndOutputs(VigilDIODevice? selectedDevice)
    {
        var devices = new List<VigilDIODevice>();
        var devicesCaps = new List<VigilDIOCaps>();

        foreach (var item in deviceItems)
        {
            devices.Add(item.Device);
            devicesCaps.Add(item.DeviceCaps);
        }

        // Receives the devices in grid order, so changing the order can change the numbering.
        Global.UpdateDIOInputAndOutputs(devices, serverCaps);

        // Rows are rebuilt because DeviceGridItem raises no change events, so new rows make the
        // grid read the updated Inputs and Outputs.
        deviceItems.Clear();
        for (int i = 0; i < devices.Count; ++i)
        {
            deviceItems.Add(new DeviceGridItem() { Device = devices[i], DeviceCaps = devicesCaps[i] });
        }

        // Finds the row by device reference. A null device matches no row, because every row holds
        // a device.
        SelectedDeviceItem = deviceItems.SingleOrDefault(i => i.Device == selectedDevice);
    }

    public void EditSelectedDevice()
    {
        if (selectedDeviceItem != null)
        {
            EditDevice(selectedDeviceItem);
        }
    }

    public ObservableCollection<DeviceGridItem> DeviceItems => deviceItems;

    public DeviceGridItem? SelectedDeviceItem
    {
        get => selectedDeviceItem;
        set
        {
            this.RaiseAndSetIfChanged(ref selectedDeviceItem, value);
            RefreshUI(nameof(CanEditDevice));
            RefreshUI(nameof(CanMoveDeviceUp));
            RefreshUI(nameof(CanMoveDeviceDown));
        }
    }

    public bool CanEditDevice => selectedDeviceItem != null;

    /// <summary>
    /// The null check comes first, so First() and Last() are only called while a row is selected.
    /// </summary>
    public bool CanMoveDeviceUp =>
        selectedDeviceItem != null && selectedDeviceItem != deviceItems.First();

    public bool CanMoveDeviceDown =>
        selectedDeviceItem != null && selectedDeviceItem != deviceItems.Last();

    // Commands
    public void OnAddDevice() => EditDevice(null);
    public void OnEditDevice() => EditSelectedDevice();
    public void OnDeleteDevice() => DeleteDevice();
    public void OnMoveDeviceUp() => MoveDevice(true);
    public void OnMoveDeviceDown() => MoveDevice(false);

    public void OnOK()
    {
        OK = true;
        Close();
    }

    public void OnCancel()
    {
        Close();
    }
}
