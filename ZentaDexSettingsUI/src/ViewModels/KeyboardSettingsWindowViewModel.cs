/*
 * Edits the list of input devices on a clone of the settings, so the caller's object is not
 * modified and Cancel simply discards the changes. The constructor builds one display row per
 * device, taking the type name from the server capabilities and the location from the COM port
 * with the matching number. keyboardItems and Settings.InputDevices are kept index-aligned,
 * because add, edit and delete each change both. OK closes without further checks, and the caller
 * reads the result from Settings.
 */
using ReactiveUI;
using System.Collections.ObjectModel;
using System.Linq;
using Vigil.Avalonia.ViewModels;
using Vigil.Localization;
using ZentaDex.Settings.Capabilities;
using ZentaDex.Settings.Configuration;
using ZentaDex.Settings.Configuration.COMPorts;
using ZentaDex.Settings.Configuration.ServerSettings;

namespace ZentaDex.Settings.UI.ViewModels
{
    public class KeyboardSettingsWindowViewModel : ViewModelBase
    {
        public ZentaDexSettingsRoot Settings { get; private set; }

        public class KeyboardItem
        {
            public VigilInputDevice Device { get; set; } = new();
            public string DeviceName { get; set; } = "";
            public string Location { get; set; } = "";
        }
        private readonly ObservableCollection<KeyboardItem> keyboardItems = new();
        private KeyboardItem? selectedKeyboardItem = null;
        private readonly ZentaDexCaps serverCaps;
        private readonly VigilCOMPortsRoot comPortSettings;

        public KeyboardSettingsWindowViewModel(ZentaDexSettingsRoot settings, ZentaDexCaps serverCaps, VigilCOMPortsRoot comPortSettings)
        {
            this.Settings = settings.Clone();
            this.serverCaps = serverCaps;
            this.comPortSettings = comPortSettings;
            foreach (var dev in Settings.InputDevices)
            {
                // A device type missing from the capability map gets an empty name.
                serverCaps.InputDeviceNames.TryGetValue(dev.Type, out string? deviceName);
                // SingleOrDefault throws if more than one port has the same number; when no port
                // matches, the row shows the not-applicable text.
                var location = comPortSettings.COMPorts.SingleOrDefault(c => c.Number == dev.COMPort);
                keyboardItems.Add(new KeyboardItem()
                {
                    Device = dev,
                    DeviceName = deviceName ?? "",
                    Location = location?.Name ?? VigilLocalization.GetString("IDS_NOT_APPLICIABLE")
                });
            }
        }

        /// <summary>
        /// A null item means add. An edit replaces the old device and its row at the same index,
        /// while an add inserts at index 0, so new devices appear first. The new row's name and
        /// location come from the dialog's selections, or empty text when none is chosen.
        /// </summary>
        private async void EditKeyboardItem(KeyboardItem? item)
        {
            var context = new EditKeyboardDeviceWindowViewModel(item?.Device, serverCaps, comPortSettings);
            await ShowDialog(context);
            if (context.OK)
            {
                int insertAtIndex = 0;
                if (item != null)
                {
                    insertAtIndex = keyboardItems.IndexOf(item);
                    // The two lists stay in the same order because every insert and remove is done
                    // on both.
                    Settings.InputDevices.Remove(item.Device);
                    keyboardItems.Remove(item);
                }
                Settings.InputDevices.Insert(insertAtIndex, context.Device);
                keyboardItems.Insert(insertAtIndex, new KeyboardItem()
                {
                    Device = context.Device,
                    DeviceName = context.SelectedKeyboardItem ?? "",
                    Location = context.SelectedCOMPortItem ?? ""
                });
            }
        }

        public void EditSelectedKeyboard()
        {
            // Does nothing when no row is selected.
            if (selectedKeyboardItem != null) EditKeyboardItem(selectedKeyboardItem);
        }

        public ObservableCollection<KeyboardItem> KeyboardItems
        {
            get
            {
                return keyboardItems;
            }
        }

        public KeyboardItem? SelectedKeyboardItem
        {
            get
            {
                return selectedKeyboardItem;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref selectedKeyboardItem, value);
                // CanEdit depends on the selection, so it is refreshed whenever the selection
                // changes.
                RefreshUI(nameof(CanEdit));
            }
        }

        public bool CanEdit
        {
            get
            {
                return selectedKeyboardItem != null;
            }
        }

        public void OnAdd()
        {
            EditKeyboardItem(null);
        }
        public void OnEdit()
        {
            EditSelectedKeyboard();
        }
        /// <summary>
        /// Removes the device and its row together, without a confirmation prompt.
        /// </summary>
        public void OnDelete()
        {
            if (selectedKeyboardItem != null)
            {
                Settings.InputDevices.Remove(selectedKeyboardItem.Device);
                keyboardItems.Remove(selectedKeyboardItem);
            }
        }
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
}
