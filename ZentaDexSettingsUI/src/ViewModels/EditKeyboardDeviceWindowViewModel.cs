/*
 * Backs the add/edit keyboard dialog. The constructor fills one list with the server's
 * input-device names and one with COM port names. It then forces Device.Type and Device.COMPort
 * into range and preselects the matching entries for the combo boxes. OnOK turns the chosen names
 * back into a type index and a port number on Device, then sets OK and closes.
 */
using System.Collections.ObjectModel;
using System.Linq;

using ReactiveUI;

using ZentaDex.Settings.Configuration.COMPorts;
using ZentaDex.Settings.Configuration.ServerSettings;
using ZentaDex.Settings.Capabilities;

using Vigil.Localization;

using Vigil.Avalonia.ViewModels;

namespace ZentaDex.Settings.UI.ViewModels;
public class EditKeyboardDeviceWindowViewModel: ViewModelBase
{
    public EditKeyboardDeviceWindowViewModel(VigilInputDevice device, ZentaDexCaps serverCaps, VigilCOMPortsRoot comPortSettings)
    {
        Device = device?.Clone() ?? new VigilInputDevice();
        comPorts = comPortSettings.COMPorts;
        Title = device == null ? VigilLocalization.GetString("IDS_ADDKEYBOARD", "Add Keyboard") : VigilLocalization.GetString("IDS_EDITKEYBOARD", "Edit Keyboard");

        // A name's position in this list is the value stored in Device.Type, so the order follows
        // InputDeviceNames.Values.
        foreach (string name in serverCaps.InputDeviceNames.Values)
        {
            keyboardItems.Add(name);
        }

        foreach (VigilCOMPort port in comPortSettings.COMPorts)
        {
            comPortItems.Add(port.Name);
        }

        // An out-of-range type falls back to 0. With an empty name list, the next check also fails
        // and no keyboard is preselected.
        if (Device.Type < 0 || Device.Type >= keyboardItems.Count)
        {
            Device.Type = 0;
        }

        if (Device.Type >= 0 && Device.Type < keyboardItems.Count)
        {
            selectedKeyboardItem = keyboardItems[Device.Type];
        }

        // A port number that matches no configured port falls back to the first port's number, or
        // to 0 when there are no ports.
        if (comPortSettings.COMPorts.SingleOrDefault(c => c.Number == Device.COMPort) == null)
        {
            Device.COMPort = comPortSettings.COMPorts.Count > 0 ? comPortSettings.COMPorts[0].Number : 0;
        }

        VigilCOMPort port2 = comPortSettings.COMPorts.SingleOrDefault(c => c.Number == Device.COMPort);
        // This picks the matched port's name, and null only when no ports exist.
        selectedCOMPortItem = port2 != null ? port2.Name : (comPortItems.Count > 0 ? comPortItems[0] : null);
    }

    public VigilInputDevice Device { get; private set; }
    private readonly List<VigilCOMPort> comPorts;
    public string Title { get; private set; }

    private readonly ObservableCollection<string> keyboardItems = new();
    public ObservableCollection<string> KeyboardItems => keyboardItems;

    private readonly ObservableCollection<string> comPortItems = new();
    public ObservableCollection<string> COMPortItems => comPortItems;

    private string selectedKeyboardItem;
    public string SelectedKeyboardItem
    {
        get => selectedKeyboardItem;
        set => this.RaiseAndSetIfChanged(ref selectedKeyboardItem, value);
    }

    private string selectedCOMPortItem;
    public string SelectedCOMPortItem
    {
        get => selectedCOMPortItem;
        set => this.RaiseAndSetIfChanged(ref selectedCOMPortItem, value);
    }

    public void OnOK()
    {
        // IndexOf returns the first position of the name, so duplicate device names map to the
        // lower index.
        if (selectedKeyboardItem != null)
            Device.Type = keyboardItems.IndexOf(selectedKeyboardItem);
        // If no port has the selected name, the port number already on Device is kept.
        Device.COMPort = comPorts.FirstOrDefault(c => c.Name == selectedCOMPortItem)?.Number ?? Device.COMPort;
        OK = true;
        Close();
    }

    public void OnCancel()
    {
        Close();
    }
}
