/*
 * Backs a settings window for one camera's analytics device. The window edits a working Device
 * object and a list of named rules. One constructor serves a camera's own analytics and offers a
 * choice between the camera's native capabilities and type ID 9; the other serves a VCA server
 * channel and has no type choice. The deviceCaps field drives every Support* property and CanEdit.
 * Changing the device type, the data channel or the enabled state can clear the rule list or
 * reload it from the device through ZentaDexService. Edits to Device.Rules are mirrored into
 * eventTriggerItems, which lists only rules with a non-empty name, and OnOK validates, patches the
 * rules and sets OK before closing.
 */
using Avalonia.Controls;
using Avalonia.Platform;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Vigil.Avalonia;
using ZentaDex.Settings.Capabilities;
using ZentaDex.Settings.Configuration;
using ZentaDex.Settings.Configuration.CameraSetup;
using ZentaDex.Settings.Configuration.ExternalAnalytics;
using ZentaDex.Settings.Configuration.VCACore;
using static Vigil.Localization.VigilLocalization;

namespace ZentaDex.Settings.UI.ViewModels
{
    public class ExternalAnalyticsWindowViewModel : Vigil.Avalonia.ViewModels.ViewModelBase
    {
        /// <summary>
        /// One entry in the device-type choice; ToString supplies the text the list shows, the
        /// device name from its capabilities.
        /// </summary>
        public class DeviceItem
        {
            public override string ToString()
            {
                return DeviceCaps.DeviceName;
            }


            public VigilAnalyticsDeviceCaps DeviceCaps { get; set; } = new VigilAnalyticsDeviceCaps();
        }
        /// <summary>
        /// Wraps one rule so the rule list can show and select it; the wrapped Rule is the same
        /// object that sits in Device.Rules, which is how OnDelete and EditRule find it there.
        /// </summary>
        public class EventTriggerItem
        {
            public VigilAnalyticRuleMap Rule { get; set; } = new VigilAnalyticRuleMap();
        }

        /// <summary>
        /// Backing field for SelectedDeviceItem; LoadDeviceItems sets it directly, so that initial
        /// choice does not run the setter's reset of credentials and rules.
        /// </summary>
        private DeviceItem selectedDeviceItem;
        private EventTriggerItem selectedEventTriggerItem;
        private readonly ZentaDexService serverService;

        public VigilAnalyticsDevice Device { get; private set; }
        /// <summary>
        /// Capabilities of the currently chosen device type; every Support* getter, CanEdit,
        /// UpdateFields and SupportsDataCollection read it, and SelectedDeviceItem replaces it.
        /// </summary>
        private VigilAnalyticsDeviceCaps deviceCaps = new VigilAnalyticsDeviceCaps();
        private readonly ObservableCollection<DeviceItem> deviceItems = new ObservableCollection<DeviceItem>();
        private readonly ObservableCollection<EventTriggerItem> eventTriggerItems = new ObservableCollection<EventTriggerItem>();
        /// <summary>
        /// Source of the credentials that UpdateFields copies into Device when the device type
        /// changes; the VCA-server constructor never assigns it, so there it keeps this default
        /// instance.
        /// </summary>
        private readonly NetworkCameraSettings ipCamSettings = new NetworkCameraSettings();

        public ExternalAnalyticsWindowViewModel(VigilAnalyticsDevice device, VigilAnalyticsDeviceCaps nativeDeviceCaps, int cameraNumber, NetworkCameraSettings ipCamSettings, ZentaDexService serverService, ZentaDexCaps serverCaps)
        {
            // An existing device is cloned; with none, a new one takes the native type, the
            // camera's credentials and a one-based camera number (cameraNumber 0 is stored as 1).
            Device = device?.Clone() ?? new VigilAnalyticsDevice { DeviceTypeID = nativeDeviceCaps.DeviceTypeID, VigilCameraNumber = cameraNumber + 1, Username = ipCamSettings.UserName, Password = ipCamSettings.Password };
            // Channel and address are always refreshed from the camera settings, even for an
            // existing device.
            Device.VigilCameraChannel = ipCamSettings.Channel;
            Device.IpAddress = ipCamSettings.Address;
            // A saved device uses the server's capabilities for its own type if the server lists
            // that type; a new device, or a type the server lacks, falls back to the native
            // capabilities.
            if (device != null && serverCaps.AnalyticsDeviceCaps.TryGetValue(Device.DeviceTypeID, out VigilAnalyticsDeviceCaps deviceSpecificCaps))
            {
                deviceCaps = deviceSpecificCaps;
            }
            else
            {
                deviceCaps = nativeDeviceCaps;
            }
            this.serverService = serverService;
            this.ipCamSettings = ipCamSettings;
            // Type ID 9 is offered as a second choice only when the server's capability table
            // contains it.
            this.deviceItems.Add(new DeviceItem { DeviceCaps = nativeDeviceCaps });
            if (serverCaps.AnalyticsDeviceCaps.TryGetValue(9, out VigilAnalyticsDeviceCaps vca))
            {
                this.deviceItems.Add(new DeviceItem { DeviceCaps = vca });
            }
            // Rebuilds the choice list and selects the entry whose type matches Device, then fills
            // the rule list from Device.Rules.
            LoadDeviceItems(serverCaps.AnalyticsDeviceCaps, nativeDeviceCaps);
            LoadEventTriggerItems();
        }

        /// <summary>
        /// VCA-server mode: no device-type list is filled, so SelectedDeviceItem stays null and the
        /// choice cannot change deviceCaps here.
        /// </summary>
        public ExternalAnalyticsWindowViewModel(VigilAnalyticsDevice device, int cameraNumber, VigilVCAServer vcaServer, VigilVCAServerChannel vcaChannel, ZentaDexService serverService)
        {
            IsVCAServer = true;
            this.serverService = serverService;
            // A new device takes type ID 9 and its address, port, credentials and channel from the
            // VCA server and channel objects.
            Device = device?.Clone() ?? new VigilAnalyticsDevice
            {
                DeviceTypeID = 9,
                VigilCameraNumber = cameraNumber + 1,
                DataURL = vcaServer.IPAddress,
                HTTPPort = vcaServer.HTTPPort,
                Username = vcaServer.Username,
                Password = vcaServer.Password,
                DataChannel = vcaChannel.VCAChannel
            };
            // deviceCaps is still the default instance here; only these three flags are switched
            // on, which also makes SupportsDataCollection true.
            deviceCaps.SupportsCounters = true;
            deviceCaps.SupportsObjects = true;
            deviceCaps.SupportsStatistics = true;
            LoadEventTriggerItems();
        }

        private void LoadDeviceItems(Dictionary<int, VigilAnalyticsDeviceCaps> analyticsDeviceCaps, VigilAnalyticsDeviceCaps nativeDeviceCaps)
        {
            deviceItems.Clear();
            deviceItems.Add(new DeviceItem() { DeviceCaps = nativeDeviceCaps });
            if (analyticsDeviceCaps.TryGetValue(9, out VigilAnalyticsDeviceCaps vca))
            {
                deviceItems.Add(new DeviceItem { DeviceCaps = vca });
            }
            // Leaves the selection null if no entry matches Device's type ID.
            selectedDeviceItem = deviceItems.FirstOrDefault(d => d.DeviceCaps.DeviceTypeID == Device.DeviceTypeID);
        }

        private void LoadEventTriggerItems()
        {
            eventTriggerItems.Clear();
            // Rules with a null or empty name are left out of the visible list, so placeholder
            // rules added by EnsureAtLeastOneEnabledDeviceRule never appear.
            foreach (var rule in Device.Rules.Where(r => !string.IsNullOrEmpty(r.Name)))
            {
                EventTriggerItem item = new EventTriggerItem { Rule = rule };
                eventTriggerItems.Add(item);
            }
        }

        public void EditSelectedRule()
        {
            // CanEdit also checks SupportsManualRules, so editing is refused on devices without
            // manual rules even with a selection.
            if (CanEdit == true)
            {
                EditRule(selectedEventTriggerItem);
            }
        }

        private void UpdateFields()
        {
            // Run after a type change: credentials are blanked when the new capabilities ask for a
            // reset, otherwise copied again from the camera settings.
            if (deviceCaps.NeedResetCredentional)
            {
                Device.Username = "";
                Device.Password = "";
            }
            else
            {
                Device.Username = ipCamSettings.UserName;
                Device.Password = ipCamSettings.Password;
            }

            // A zero default port in the capabilities means no default, and port 80 is used; a
            // type with DefaultHTTPPort 8080 gets 8080.
            if (deviceCaps.DefaultHTTPPort != 0)
            {
                Device.HTTPPort = deviceCaps.DefaultHTTPPort;
            }
            else
            {
                Device.HTTPPort = 80;
            }
        }

        /// <summary>
        /// Empties the device's rules and then the visible list, so the two stay in step.
        /// </summary>
        private void ClearRules()
        {
            Device.Rules.Clear();
            LoadEventTriggerItems();
        }

        private async void ReloadRulesFromDevice()
        {
            // The busy indicator is closed before the result is checked, so it is also closed on
            // failure.
            ShowBusy(GetString("IDS_LOADING_RULES", "Loading Rules", false, true, false, false), null);
            List<string> ruleNames = await serverService.GetAnalyticDeviceRules(Device, true);
            CloseBusy();
            // A null result means the fetch failed; the user is told and the current rules are
            // left untouched.
            if (ruleNames == null)
            {
                await Prompt(GetString("IDS_FAIL_RETRIEVE_DEVICE_RULES", "Failed to retrieve device rules.", false, false, false, false), null, VigilMessageBox.Icon.Error, VigilMessageBox.Buttons.OK);
                return;
            }
            // ANPR rules are kept, since they are created locally by ANPREnabled; every other rule
            // is replaced by the list just fetched.
            Device.Rules = Device.Rules.Where(r => r.IsANPRRule).ToList();
            foreach (var name in ruleNames)
            {
                var ruleName = name;
                var exclusiveName = "";
                // A fetched name of the form Name[Exclusive] is split at the first bracket. For
                // "Zone1[Door]" (length 11), ruleName is "Zone1" and the substring starts at 6
                // with length 11 - 5 - 2 = 4, giving "Door". The 2 accounts for both brackets, so
                // the closing bracket must be the last character.
                if (name.IndexOf("[") != -1)
                {
                    ruleName = name.Substring(0, name.IndexOf("["));
                    exclusiveName = name.Substring(name.IndexOf("[") + 1, name.Length - ruleName.Length - 2);
                }
                Device.Rules.Add(new VigilAnalyticRuleMap { Name = ruleName, ExclusiveName = exclusiveName });
            }
            LoadEventTriggerItems();
        }

        private void EnsureAtLeastOneEnabledDeviceRule()
        {
            // An enabled device with no enabled rule gets an extra rule with no name set; a
            // disabled device has all nameless rules stripped instead.
            if (Enabled == true)
            {
                if (Device.Rules.Any(r => r.Enabled) == false)
                {
                    Device.Rules.Add(new VigilAnalyticRuleMap { });
                }
            }
            else
            {
                Device.Rules.RemoveAll(r => string.IsNullOrEmpty(r.Name));
            }
        }

        private async Task<bool> ValidateSettings()
        {
            // The trimmed address is written back and announced so the view shows the same text
            // that is validated and saved.
            DataURL = DataURL.Trim();
            RefreshUI(nameof(DataURL));
            // Only device types that take an IP address require a non-blank value; others pass
            // with any text.
            if(SupportsIPAddress && string.IsNullOrWhiteSpace(DataURL ) )
            {
                await Prompt(GetString("IDS_ENTER_IP_ADDRESS", "Please enter an IP address", false, false, false, false), null, VigilMessageBox.Icon.Warning, VigilMessageBox.Buttons.OK);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The title and the icon below depend only on which constructor built the view model.
        /// </summary>
        public string Title => IsVCAServer == true ? GetString("IDS_VCA_SERVER_ANALYTICS", "VCA Server Analytics", false, false, false, false) : GetString("IDS_ONBOARD_ANALYTICS", "Onboard Analytics", false, false, false, false);

        public WindowIcon Icon => IsVCAServer == true ? new WindowIcon(AssetLoader.Open(new Uri($"avares://ZentaDex.Settings.UI/Assets/vca.ico"))) : new WindowIcon(AssetLoader.Open(new Uri($"avares://ZentaDex.Settings.UI/Assets/onboard_analytics.ico")));

        public bool IsVCAServer { get; private set; }

        public ObservableCollection<DeviceItem> DeviceItems
        {
            get { return deviceItems; }
        }

        public DeviceItem SelectedDeviceItem
        {
            get
            {
                return selectedDeviceItem;
            }

            set
            {
                // A null value is ignored, so clearing the list cannot wipe the device settings.
                if (value != null)
                {
                    this.RaiseAndSetIfChanged(ref selectedDeviceItem, value);
                    // Switching type swaps the capabilities, resets credentials and port, and
                    // drops every rule, because rules belong to the old type. The refresh call
                    // gets no property names, and all the Support* getters now read the new
                    // deviceCaps.
                    deviceCaps = value.DeviceCaps;
                    Device.DeviceTypeID = deviceCaps.DeviceTypeID;
                    UpdateFields();
                    ClearRules();
                    RefreshUI((IEnumerable<string>)null);
                }
            }
        }

        public bool Enabled
        {
            get
            {
                return Device.Enabled;
            }

            set
            {
                // The old state is read first so the reload below runs only on a change from off
                // to on.
                var wasEnabled = Device.Enabled;
                Device.Enabled = value;
                RefreshUI(nameof(Enabled));
                // Only VCA-server mode fetches rules when the device is enabled.
                if(IsVCAServer == true && value == true && wasEnabled == false)
                {
                    ReloadRulesFromDevice();
                }
            }
        }

        public string DataURL
        {
            get
            {
                return Device.DataURL;
            }

            set
            {
                Device.DataURL = value;
            }
        }

        public int HTTPPort
        {
            get
            {
                return Device.HTTPPort;
            }

            set
            {
                Device.HTTPPort = value;
            }
        }

        public int HTTPSPort
        {
            get
            {
                return Device.HTTPSPort;
            }

            set
            {
                Device.HTTPSPort = value;
            }
        }

        public string Username
        {
            get
            {
                return Device.Username;
            }

            set
            {
                Device.Username = value;
            }
        }

        public string Password
        {
            get
            {
                return Device.Password;
            }

            set
            {
                Device.Password = value;
            }
        }

        public int FrameDelay
        {
            get
            {
                return Device.VigilFrameDelay;
            }

            set
            {
                Device.VigilFrameDelay = value;
            }
        }

        public bool CollectCounters
        {
            get
            {
                return Device.CollectCounters;
            }

            set
            {
                Device.CollectCounters = value;
            }
        }

        public bool DisplayCounters
        {
            get
            {
                return Device.DisplayCountersInVigil;
            }

            set
            {
                Device.DisplayCountersInVigil = value;
            }
        }

        public bool CollectStatistics
        {
            get
            {
                return Device.CollectStatistics;
            }

            set
            {
                Device.CollectStatistics = value;
            }
        }

        public bool CollectObjects
        {
            get
            {
                return Device.CollectObjects;
            }

            set
            {
                Device.CollectObjects = value;
                // Unlike the neighbouring setters, this one raises a change notification.
                RefreshUI(nameof(CollectObjects));
            }
        }

        public bool CollectObjectColors
        {
            get
            {
                return Device.CollectObjectColors;
            }

            set
            {
                Device.CollectObjectColors = value;
            }
        }

        public bool CollectObjectDemographics
        {
            get
            {
                return Device.CollectObjectDemographics;
            }

            set
            {
                Device.CollectObjectDemographics = value;
            }
        }

        public bool CollectObjectFaces
        {
            get
            {
                return Device.CollectObjectFaces;
            }

            set
            {
                Device.CollectObjectFaces = value;
            }
        }

        public int DataChannel
        {
            get
            {
                // Shown one-based and stored zero-based: the user enters 3, Device.DataChannel
                // holds 2.
                return Device.DataChannel + 1;
            }

            set
            {
                Device.DataChannel = value - 1;
                // A different channel makes the current rules invalid, so they are cleared.
                ClearRules();
            }
        }

        public bool CollectedDataPrivate
        {
            get
            {
                return Device.CollectedDataIsPrivate;
            }

            set
            {
                Device.CollectedDataIsPrivate = value;
            }
        }

        public bool ANPREnabled
        {
            get
            {
                return Device.ANPREnabled;
            }

            set
            {
                // Setting the same value returns early, so repeated sets never insert the ANPR
                // rules twice.
                if (value == Device.ANPREnabled)
                {
                    return;
                }
                Device.ANPREnabled = value;
                if (value == true)
                {
                    // Both inserts go to index 0, so the list ends as Allow, then Deny, ahead of
                    // all other rules; none are added if any ANPR rule already exists.
                    if (Device.Rules.Any(r => r.IsANPRRule) == false)
                    {
                        Device.Rules.Insert(0, new VigilAnalyticRuleMap { Name = "ANPR: " + GetString("IDS_DENY", "Deny", false, false, false, false), IsANPRRule = true, Silent = false });
                        Device.Rules.Insert(0, new VigilAnalyticRuleMap { Name = "ANPR: " + GetString("IDS_ALLOW", "Allow", false, false, false, false), IsANPRRule = true, Silent = false });
                    }
                }
                else
                {
                    // Turning ANPR off removes every ANPR rule, including ones loaded with the
                    // device.
                    Device.Rules.RemoveAll(r => r.IsANPRRule);
                }
                LoadEventTriggerItems();
            }
        }

        public bool UseHTTPS
        {
            get
            {
                return Device.UseHTTPS;
            }

            set
            {
                Device.UseHTTPS = value;
            }
        }

        public bool SupportsIPAddress
        {
            get
            {
                return deviceCaps.SupportsIPAddress;
            }
        }

        public bool SupportsDataURL
        {
            get
            {
                return deviceCaps.SupportsDataURL;
            }
        }

        public bool SupportsHTTP
        {
            get
            {
                return deviceCaps.SupportsHTTP;
            }
        }
        public bool SupportsHTTPS
        {
            get
            {
                return deviceCaps.SupportsHTTPS;
            }
        }

        public bool SupportsUsername
        {
            get
            {
                return deviceCaps.SupportsUsername;
            }
        }

        public bool SupportsPassword
        {
            get
            {
                return deviceCaps.SupportsPassword;
            }
        }

        public bool SupportsCounters
        {
            get
            {
                return deviceCaps.SupportsCounters;
            }
        }
        public bool SupportsStatistics
        {
            get
            {
                return deviceCaps.SupportsStatistics;
            }
        }
        public bool SupportsObjects
        {
            get
            {
                return deviceCaps.SupportsObjects;
            }
        }

        public bool SupportsDataCollection
        {
            get
            {
                // True when any of the three collection kinds is supported, as in VCA-server mode.
                return deviceCaps.SupportsCounters || deviceCaps.SupportsStatistics || deviceCaps.SupportsObjects;
            }
        }

        public bool SupportsDelayFrame
        {
            get
            {
                return deviceCaps.SupportsDelayFrame;
            }
        }
        public bool SupportsManualRules
        {
            get
            {
                return deviceCaps.SupportsManualRules;
            }
        }

        public bool SupportsANPR
        {
            get
            {
                return deviceCaps.SupportsANPR;
            }
        }
        public bool SupportsChannel
        {
            get
            {
                return deviceCaps.SupportsChannel;
            }
        }

        public ObservableCollection<EventTriggerItem> EventTriggerItems
        {
            get { return eventTriggerItems; }
        }

        public EventTriggerItem SelectedEventTriggerItem
        {
            get
            {
                return selectedEventTriggerItem;
            }
            set
            {
                // CanEdit is computed from the selection, so it is refreshed by hand whenever the
                // selection changes.
                this.RaiseAndSetIfChanged(ref selectedEventTriggerItem, value);
                RefreshUI(nameof(CanEdit));
            }
        }

        public bool CanEdit
        {
            get
            {
                return deviceCaps.SupportsManualRules && selectedEventTriggerItem != null;
            }
        }
        public async void OnReload()
        {
            // Validation runs before fetching because the fetch uses the device address.
            if(await ValidateSettings() == false)
            {
                return;
            }
            ReloadRulesFromDevice();
        }

        private async void EditRule(EventTriggerItem selectedItem)
        {
            // The names of all other visible rules are passed to the dialog; leaving out the rule
            // being edited lets it keep its own name.
            var existingRuleNames = new List<string>();
            foreach (var item in eventTriggerItems)
            {
                if (item != selectedItem) // selectedItem will be null when we are adding rule
                {
                    existingRuleNames.Add(item.Rule.Name);
                }
            }

            // A null selection means adding: the dialog starts empty, is titled Add Rule, and the
            // new rule goes after the last visible item.
            EditNameWindowViewModel context = new EditNameWindowViewModel(selectedItem?.Rule.Name ?? "", 100, selectedItem == null ? GetString("IDS_VA_ADD_RULE", "Add Rule", false, false, false, false) : GetString("IDS_VA_EDIT_RULE", "Edit Rule", false, false, false, false), GetString("IDS_NAME", "Name", false, false, false, false), selectedItem != null, existingRuleNames, null);
            await ShowDialog(context);
            if (context.OK)
            {
                // An edit clones the rule so that its other settings carry over while the name
                // changes.
                var newRule = selectedItem == null ? new VigilAnalyticRuleMap { } : selectedItem.Rule.Clone();
                newRule.Name = context.Text;
                // The item's position in the visible list is used as the insert position in both
                // lists. Editing the item at index 2 removes it and inserts the renamed rule back
                // at 2; adding to a list of 4 inserts at 4.
                var newItemIndex = selectedItem != null ? eventTriggerItems.IndexOf(selectedItem) : eventTriggerItems.Count;
                if (selectedItem != null)
                {
                    Device.Rules.Remove(selectedItem.Rule);
                    eventTriggerItems.Remove(selectedItem);
                }
                Device.Rules.Insert(newItemIndex, newRule);
                eventTriggerItems.Insert(newItemIndex, new EventTriggerItem { Rule = newRule });
                // The new or renamed item becomes the selection, which also refreshes CanEdit.
                SelectedEventTriggerItem = eventTriggerItems[newItemIndex];
            }
        }

        public void OnAdd()
        {
            EditRule(null);
        }

        public void OnEdit()
        {
            EditSelectedRule();
        }

        public void OnDelete()
        {
            // The rule is removed from the device and from the visible list together; with nothing
            // selected, nothing happens.
            if (selectedEventTriggerItem != null)
            {
                Device.Rules.Remove(selectedEventTriggerItem.Rule);
                eventTriggerItems.Remove(selectedEventTriggerItem);
            }
        }

        public async void OnOK()
        {
            // Invalid settings keep the window open and leave OK unset.
            if(await ValidateSettings() == false)
            {
                return;
            }
            // The rule list is patched before OK is set, so the caller reads Device with this rule
            // applied.
            EnsureAtLeastOneEnabledDeviceRule();
            OK = true;
            Close();
        }

        public void OnCancel()
        {
            // Closes without setting OK.
            Close();
        }
    }
}
