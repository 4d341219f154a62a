/*
 * Backs the Relays/Alarms tab and the OS tab's time settings as part of the settings window view
 * model. InitializeRelaysAlarms pads the per-input settings list, rebuilds the numbered input and
 * output name lists from the DIO devices, keeps the selections in range and loads the selected
 * input and output. The SelectedDIOInputIndex and SelectedDIOOutputIndex setters reload through
 * the same loaders. The per-input and per-output properties read and write the selected entry
 * through SetDIO or SetOutput, which skip changes while RefreshingUI is set and otherwise mark the
 * settings dirty. The OS members store the time zone and daylight choice and have the server sync
 * its clock on demand.
 */
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Vigil.Avalonia;
using Vigil.Localization;
using ZentaDex.Settings.Configuration;
using ZentaDex.Settings.Configuration.RelaysAlarms;
using ZentaDex.Settings.Support;

namespace ZentaDex.Settings.UI.ViewModels
{
    /// <summary>
    /// The Relays/Alarms tab (digital inputs across all DIO devices, numbered from 1, and their
    /// outputs) and the OS tab's time zone and time sync actions.
    /// </summary>
    public partial class SettingsWindowViewModel
    {
        #region Relays/Alarms

        /// <summary>
        /// Check-box rows for the selected input's alarm cameras and audio channels and for the
        /// selected output's cameras. They are cleared and refilled on each selection change, so
        /// the bound controls keep the same collection instances.
        /// </summary>
        private readonly ObservableCollection<DIOAlarmChannelItem> dioAlarmCameraItems = new();
        private readonly ObservableCollection<DIOAlarmChannelItem> dioAlarmAudioChannelItems = new();
        private readonly ObservableCollection<DIOAlarmChannelItem> dioOutputCameraItems = new();

        private void InitializeRelaysAlarms()
        {
            // Set first so the setters that check it store nothing while the bound lists are
            // cleared and refilled.
            RefreshingUI = true;
            var relays = settings.RelaysAlarms;
            Global.UpdateDIOInputAndOutputs(relays.DIODevices, caps);

            // The server reads one DIOSettings entry per digital input.
            while (relays.DIOSettings.Count < relays.NumDigitalInputs)
                relays.DIOSettings.Add(new VigilDIOSettings());

            dioInputItems.Clear();
            dioPredicateInputItems.Clear();
            dioOutputItems.Clear();
            // Predicate input 0 and output 0 mean none; the others count from 1.
            dioPredicateInputItems.Add(VigilLocalization.GetString("IDS_NONE", "None"));
            dioOutputItems.Add(VigilLocalization.GetString("IDS_NONE", "None"));
            // Numbers run on across devices: with two inputs on the first device and three on the
            // second, the second device's inputs are listed as 3, 4 and 5.
            int input = 1, output = 1;
            foreach (VigilDIODevice device in relays.DIODevices)
            {
                foreach (string name in device.InputNames)
                {
                    dioInputItems.Add($"{input++}: {name}");
                    // The predicate list repeats each input name one place later than
                    // dioInputItems, because its index 0 is None.
                    dioPredicateInputItems.Add(dioInputItems[^1]);
                }
                foreach (string name in device.OutputNames)
                    dioOutputItems.Add($"{output++}: {name}");
            }

            // The selections survive a rebuild while they still exist.
            currentDIOInputIndex = dioInputItems.Count == 0 ? -1 : Math.Clamp(currentDIOInputIndex, 0, dioInputItems.Count - 1);
            // Output 0 is None, so a real selection is clamped to 1 or more, and a list holding
            // only None leaves nothing selected (-1). With outputs "1: A" and "2: B" the list has
            // three entries, and a kept index of 5 clamps to 2.
            currentDIOOutputIndex = dioOutputItems.Count <= 1 ? -1 : Math.Clamp(currentDIOOutputIndex, 1, dioOutputItems.Count - 1);
            // The loaders run while RefreshingUI is still set, so the values they push to the
            // controls are not stored back.
            LoadDIOInputItems();
            LoadDIOOutputItems();

            RefreshingUI = false;
            RefreshUI(new List<string> { nameof(DIOInputItems), nameof(DIOPredicateInputItems), nameof(DIOOutputItems), nameof(LatchRelayOutputEnabled), nameof(LatchRelayOutputNum) });
        }

        public bool LatchRelayOutputEnabled { get => settings.RelaysAlarms.LatchRelayOutputEnabled; set { settings.RelaysAlarms.LatchRelayOutputEnabled = value; SetDirty(); RefreshUI(nameof(LatchRelayOutputEnabled)); } }
        /// <summary>The latched relay output as an index of DIOOutputItems (0 is none).</summary>
        public int LatchRelayOutputNum { get => settings.RelaysAlarms.LatchRelayOutputNum; set { if (value >= 0 && !RefreshingUI) { settings.RelaysAlarms.LatchRelayOutputNum = value; SetDirty(); } } }

        #region Inputs

        public ObservableCollection<string> DIOInputItems => dioInputItems;
        public ObservableCollection<string> DIOPredicateInputItems => dioPredicateInputItems;

        /// <summary>
        /// Null when nothing is selected or the index is past the settings list, so every DIO
        /// getter falls back to a default and SetDIO does nothing.
        /// </summary>
        private VigilDIOSettings? CurrentDIOSettings =>
            currentDIOInputIndex >= 0 && currentDIOInputIndex < settings.RelaysAlarms.DIOSettings.Count ? settings.RelaysAlarms.DIOSettings[currentDIOInputIndex] : null;

        public bool DIOInputSelected => CurrentDIOSettings != null;

        public int SelectedDIOInputIndex
        {
            get => currentDIOInputIndex;
            set
            {
                // Skipping an unchanged index avoids rebuilding the channel rows the user is
                // working with.
                if (value == currentDIOInputIndex)
                    return;
                currentDIOInputIndex = value;
                LoadDIOInputItems();
            }
        }

        /// <summary>Fills the selected input's lists of alarm cameras and audio channels, and shows its values.</summary>
        private void LoadDIOInputItems()
        {
            var dio = CurrentDIOSettings;
            // The predicate index is cached separately so its combo box reads it back directly;
            // with no input selected it becomes -1, which clears that box.
            currentDIOPredicateInputIndex = dio?.PredicateInput ?? -1;

            dioAlarmCameraItems.Clear();
            dioAlarmAudioChannelItems.Clear();
            if (dio != null)
            {
                // Rows follow DisplayOrder, but the stored number is Channel + 1 (channel 0 is
                // stored as 1), so the display order does not change which channels an input
                // alarms.
                foreach (var cam in settings.CameraSetup.CameraSettings.OrderBy(c => c.DisplayOrder))
                    AddChannelItem(dioAlarmCameraItems, dio.AlarmCameras, cam.Channel + 1, cam.Name);
                // Audio channels are stored as their position in RecordingDevices plus 1, so
                // moving a device changes which channel a stored number names.
                for (int i = 0; i < settings.Audio.RecordingDevices.Count; i++)
                    AddChannelItem(dioAlarmAudioChannelItems, dio.AlarmAudioChannels, i + 1, settings.Audio.RecordingDevices[i].ChannelName);
            }

            RefreshUI(new List<string>
            {
                nameof(SelectedDIOInputIndex), nameof(DIOInputSelected), nameof(DIOPredicateInputIndex), nameof(DIOEnabled), nameof(DIONormalOpen),
                nameof(DIODwellSeconds), nameof(DIOAutoAckTimeout), nameof(DIOOutputNumber), nameof(DIOOutputPulsed), nameof(DIOLocalAlarm),
                nameof(DIOAlarmPriority), nameof(DIOScheduledEnabled), nameof(DIOEmailSleepEnabled), nameof(DIOEmailSleepTimeout),
            });
        }

        /// <summary>
        /// Adds a row that checks whether channel (numbered from 1) is in list; ticking the row
        /// adds it to the list, unticking removes it.
        /// </summary>
        private void AddChannelItem(ObservableCollection<DIOAlarmChannelItem> items, List<int> list, int channel, string name)
        {
            var item = new DIOAlarmChannelItem { Channel = channel, Name = name, Enabled = list.Contains(channel) };
            // The handler captures list and channel, so ticking a row edits the selected input's
            // or output's list directly. Removing first and then adding keeps the channel from
            // appearing twice.
            item.Updated += (s, e) =>
            {
                list.Remove(channel);
                if (item.Enabled)
                    list.Add(channel);
                SetDirty();
            };
            items.Add(item);
        }

        public ObservableCollection<DIOAlarmChannelItem> DIOAlarmCameraItems => dioAlarmCameraItems;
        public ObservableCollection<DIOAlarmChannelItem> DIOAlarmAudioChannelItems => dioAlarmAudioChannelItems;

        /// <summary>Stores a value of the selected input and raises the property, which the controls it enables read too.</summary>
        private void SetDIO(Action<VigilDIOSettings> set, [CallerMemberName] string property = "")
        {
            // Both checks matter: with no selection there is nothing to write, and while
            // RefreshingUI is set the value comes from a refresh, not from the user.
            if (CurrentDIOSettings != null && !RefreshingUI)
            {
                set(CurrentDIOSettings);
                SetDirty();
                // property is the calling setter's name through CallerMemberName, so DIOEnabled's
                // setter raises DIOEnabled.
                RefreshUI(property);
            }
        }

        /// <summary>The input that must also be active, as an index of DIOPredicateInputItems (0 is none).</summary>
        public int DIOPredicateInputIndex
        {
            get => currentDIOPredicateInputIndex;
            set
            {
                // Rejects the -1 a combo box sends while its list is rebuilt. The cached index is
                // updated even when SetDIO then stores nothing.
                if (value >= 0)
                {
                    currentDIOPredicateInputIndex = value;
                    SetDIO(d => d.PredicateInput = value);
                }
            }
        }

        public bool DIOEnabled { get => CurrentDIOSettings?.DioEnabled ?? false; set => SetDIO(d => d.DioEnabled = value); }
        public bool DIONormalOpen { get => CurrentDIOSettings?.NormalOpen ?? false; set => SetDIO(d => d.NormalOpen = value); }
        public int DIODwellSeconds { get => CurrentDIOSettings?.DwellSeconds ?? 0; set => SetDIO(d => d.DwellSeconds = value); }
        public int DIOAutoAckTimeout { get => CurrentDIOSettings?.AutoAckTimeout ?? 0; set => SetDIO(d => d.AutoAckTimeout = value); }
        /// <summary>The output the input triggers, as an index of DIOOutputItems (0 is none).</summary>
        public int DIOOutputNumber { get => CurrentDIOSettings?.DONumber ?? 0; set { if (value >= 0) SetDIO(d => d.DONumber = value); } }
        public bool DIOOutputPulsed { get => CurrentDIOSettings?.DOPulsed ?? false; set => SetDIO(d => d.DOPulsed = value); }
        public bool DIOLocalAlarm { get => CurrentDIOSettings?.LocalAlarm ?? false; set => SetDIO(d => d.LocalAlarm = value); }
        public int DIOAlarmPriority { get => CurrentDIOSettings?.AlarmPriority ?? 1; set => SetDIO(d => d.AlarmPriority = value); }
        public bool DIOScheduledEnabled { get => CurrentDIOSettings?.ScheduledEnabled ?? false; set => SetDIO(d => d.ScheduledEnabled = value); }
        public bool DIOEmailSleepEnabled { get => CurrentDIOSettings?.EmailSleepEnabled ?? false; set => SetDIO(d => d.EmailSleepEnabled = value); }
        public int DIOEmailSleepTimeout { get => CurrentDIOSettings?.EmailSleepTimeout ?? 0; set => SetDIO(d => d.EmailSleepTimeout = value); }

        public async void OnDIOSchedule()
        {
            var dio = CurrentDIOSettings;
            if (dio == null)
                return;
            var context = new ScheduleWindowViewModel(EnumScheduleType.DIOSchedule, dio.Schedule, settings)
            {
                Title = $"{VigilLocalization.GetString("IDS_SCHEDULE", "Schedule")} - {dioInputItems[currentDIOInputIndex]}"
            };
            await ShowDialog(context);
            if (context.OK)
            {
                // ApplyAll gives every input its own new list built from the dialog's schedule, so
                // a later edit to one input's list leaves the others alone. A single input takes
                // the dialog's list as it is.
                if (context.ApplyAll)
                    settings.RelaysAlarms.DIOSettings.ForEach(d => d.Schedule = new List<VigilScheduleSpan>(context.Schedule));
                else
                    dio.Schedule = context.Schedule;
                SetDirty();
            }
        }

        #endregion

        #region Outputs

        public ObservableCollection<string> DIOOutputItems => dioOutputItems;

        /// <summary>The device of the selected output (index of DIOOutputItems, from 1) and its index on that device.</summary>
        private (VigilDIODevice Device, int Index)? CurrentDIOOutput
        {
            get
            {
                // Walks the devices, subtracting each one's output count. With devices of 2 and 3
                // outputs, index 4 skips the first device (n becomes 2) and gives the second
                // device's output at index 1. Index 0 (None) or an index past the end gives null.
                int n = currentDIOOutputIndex;
                foreach (VigilDIODevice device in settings.RelaysAlarms.DIODevices)
                {
                    if (n >= 1 && n <= device.OutputNames.Count)
                        return (device, n - 1);
                    n -= device.OutputNames.Count;
                }
                return null;
            }
        }

        public bool DIOOutputSelected => CurrentDIOOutput != null;

        public int SelectedDIOOutputIndex
        {
            get => currentDIOOutputIndex;
            set
            {
                if (value == currentDIOOutputIndex)
                    return;
                currentDIOOutputIndex = value;
                LoadDIOOutputItems();
            }
        }

        private void LoadDIOOutputItems()
        {
            dioOutputCameraItems.Clear();
            // Output cameras are kept per output index on the device, so device.OutputCameras[i]
            // is the list the rows edit.
            if (CurrentDIOOutput is (VigilDIODevice device, int i))
            {
                foreach (var cam in settings.CameraSetup.CameraSettings.OrderBy(c => c.DisplayOrder))
                    AddChannelItem(dioOutputCameraItems, device.OutputCameras[i], cam.Channel + 1, cam.Name);
            }
            RefreshUI(new List<string> { nameof(SelectedDIOOutputIndex), nameof(DIOOutputSelected), nameof(OutputPulsed), nameof(OutputDwell), nameof(OutputNormalOpen), nameof(OutputNotifyEnabled) });
        }

        public ObservableCollection<DIOAlarmChannelItem> DIOOutputCameraItems => dioOutputCameraItems;

        /// <summary>Stores a value of the selected output and raises the property, which the controls it enables read too.</summary>
        private void SetOutput(Action<VigilDIODevice, int> set, [CallerMemberName] string property = "")
        {
            // Reads CurrentDIOOutput once, so the device and index written are the ones the check
            // found.
            if (CurrentDIOOutput is (VigilDIODevice device, int i) && !RefreshingUI)
            {
                set(device, i);
                SetDirty();
                RefreshUI(property);
            }
        }

        /// <summary>
        /// With no output selected the getters give false or 0.
        /// </summary>
        public bool OutputPulsed { get => CurrentDIOOutput is (VigilDIODevice d, int i) && d.OutputPulsed[i]; set => SetOutput((d, i) => d.OutputPulsed[i] = value); }
        public int OutputDwell { get => CurrentDIOOutput is (VigilDIODevice d, int i) ? d.OutputDwell[i] : 0; set => SetOutput((d, i) => d.OutputDwell[i] = value); }
        public bool OutputNotifyEnabled { get => CurrentDIOOutput is (VigilDIODevice d, int i) && d.OutputNotifyEnabled[i]; set => SetOutput((d, i) => d.OutputNotifyEnabled[i] = value); }
        public bool OutputNormalOpen { get => CurrentDIOOutput is (VigilDIODevice d, int i) && d.OutputNormalOpen[i]; set => SetOutput((d, i) => d.OutputNormalOpen[i] = value); }

        #endregion

        #endregion

        #region OS Settings: time zone and time sync

        public VigilTimeZoneItem? SelectedTimeZoneItem
        {
            get => selectedTimeZoneItem;
            set
            {
                // Settings are written only for a non-null item, so clearing the selection keeps
                // the stored zone ID; the daylight-saving flag is refreshed either way.
                this.RaiseAndSetIfChanged(ref selectedTimeZoneItem, value);
                if (value != null)
                {
                    settings.OSSettings.TimeZoneID = value.TimeZone.ID;
                    SetDirty();
                }
                RefreshUI(nameof(TimeZoneSupportsDaylightSaving));
            }
        }

        public bool TimeZoneSupportsDaylightSaving => selectedTimeZoneItem?.TimeZone.SupportsDaylightSavingTime ?? false;

        public bool AutoDaylightSavingEnabled
        {
            get => settings.OSSettings.AutoDaylightSavingEnabled;
            set
            {
                settings.OSSettings.AutoDaylightSavingEnabled = value;
                SetDirty();
            }
        }

        public void OnEditNetworkInterface()
        {
            EditNetworkInterfaceItem();
        }

        /// <summary>Has the server sync its clock once with the NTP server entered, keeping its saved settings.</summary>
        public async void OnTestNTP()
        {
            // The typed server is checked before the busy indicator appears, so an empty field
            // only brings up the prompt.
            if (string.IsNullOrWhiteSpace(NTPServer))
            {
                await Prompt(VigilLocalization.GetString("IDS_ENTER_NTP_SERVER", "Please enter an NTP server."), null, VigilMessageBox.Icon.Warning, VigilMessageBox.Buttons.OK);
                return;
            }
            ShowBusy(VigilLocalization.GetString("IDS_PLEASE_WAIT", "Please Wait", false, true));
            // Uses the NTPServer value as typed. The busy indicator is closed before any result
            // prompt.
            bool success = await server.TestNTP(NTPServer);
            CloseBusy();
            if (success)
                await Prompt(VigilLocalization.GetString("IDS_NTP_TEST_SUCCESS", "The NTP time sync succeeded."), null, VigilMessageBox.Icon.Information, VigilMessageBox.Buttons.OK);
            else
                await Prompt(VigilLocalization.GetString("IDS_NTP_TEST_FAIL", "The NTP time sync failed."), null, VigilMessageBox.Icon.Error, VigilMessageBox.Buttons.OK);
        }

        /// <summary>Has the server sync its clock now with the NET TIME server entered.</summary>
        public async void OnNetTimeSync()
        {
            if (string.IsNullOrWhiteSpace(NetTimeServer))
            {
                await Prompt(VigilLocalization.GetString("IDS_ENTER_NET_TIME_SERVER", "Please enter a NET TIME server."), null, VigilMessageBox.Icon.Warning, VigilMessageBox.Buttons.OK);
                return;
            }
            ShowBusy(VigilLocalization.GetString("IDS_PLEASE_WAIT", "Please Wait", false, true));
            bool success = await server.RunNetTimeSync(NetTimeServer);
            CloseBusy();
            // Only a failure is reported; a successful sync just closes the busy indicator.
            if (!success)
                await Prompt(VigilLocalization.GetString("IDS_NET_TIME_SYNC_FAIL", "Failed to sync the time with the NET TIME server."), null, VigilMessageBox.Icon.Error, VigilMessageBox.Buttons.OK);
        }

        #endregion
    }
}
