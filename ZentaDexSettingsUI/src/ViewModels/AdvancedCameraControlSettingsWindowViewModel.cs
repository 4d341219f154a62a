/*
 * Backs a dialog for advanced PTZ camera-control options: automatic PTZ restart, push-button and
 * 3D PTZ switches, and per-event PTZ actions for digital inputs, video-analytic rules and motion
 * alarms. The constructor works on a clone of the passed settings, and Initialize builds the mode
 * list and three event grids from that clone, the camera capabilities and the server
 * configuration. The auto-restart and PTZ switch properties write straight into the clone, while
 * grid rows are edited through PTZEventSettingsWindowViewModel dialogs and copied back only by
 * UpdateSettings when OnOK runs. Each row carries its own Index, so edits replace it in place and
 * the saved lists follow grid order.
 */
using System.Collections.ObjectModel;
using Vigil.Localization;
using ReactiveUI;
using Vigil.Avalonia.ViewModels;
using ZentaDex.Settings.Capabilities;
using ZentaDex.Settings.Configuration;
using ZentaDex.Settings.Configuration.CameraSetup;
using ZentaDex.Settings.Support;

namespace ZentaDex.Settings.UI.ViewModels
{
    public class AdvancedCameraControlSettingsWindowViewModel : ViewModelBase
    {
        public VigilCameraControlSettings Settings { get; private set; }

        /// <summary>
        /// Always holds Disabled, plus Patterns, Presets and Tours only when the camera is not a
        /// digital PTZ type; filled by Initialize.
        /// </summary>
        private readonly ObservableCollection<AutoRestartPTZModeItem> autoRestartPTZModeItems = [];
        private AutoRestartPTZModeItem? selectedAutoRestartPTZModeItem;
        /// <summary>
        /// One row per digital input, numbered across all DIO devices; the VA and MA collections
        /// below hold analytic-rule and motion-alarm rows.
        /// </summary>
        private readonly ObservableCollection<AlarmEventPTZItem> dioEventItems = [];
        private AlarmEventPTZItem? selectedDIOEventItem;
        private readonly ObservableCollection<AlarmEventPTZItem> vaEventItems = [];
        private AlarmEventPTZItem? selectedVAEventItem;
        private readonly ObservableCollection<AlarmEventPTZItem> maEventItems = [];
        private AlarmEventPTZItem? selectedMAEventItem;

        public AdvancedCameraControlSettingsWindowViewModel(VigilCameraControlSettings settings, VigilCameraControlCapsEx camControlCaps, bool isDigitalPTZType, VigilConfigurationRoot serverSettings)
        {
            // The dialog edits the result of settings.Clone() rather than the passed object, and
            // Settings exposes that copy.
            Settings = settings.Clone();
            Initialize(isDigitalPTZType, camControlCaps, serverSettings);
        }

        private void Initialize(bool isDigitalPTZType, VigilCameraControlCapsEx camControlCaps, VigilConfigurationRoot serverSettings)
        {
            this.autoRestartPTZModeItems.Clear();
            this.autoRestartPTZModeItems.Add(new AutoRestartPTZModeItem() { Mode = EnumAutoRestartPTZMode.DISABLED, Name = VigilLocalization.GetString("IDS_DISABLED", "Disabled") });
            if (!isDigitalPTZType)
            {
                this.autoRestartPTZModeItems.Add(new AutoRestartPTZModeItem() { Mode = EnumAutoRestartPTZMode.PATTERNS, Name = VigilLocalization.GetString("IDS_PATTERNS", "Patterns") });
                this.autoRestartPTZModeItems.Add(new AutoRestartPTZModeItem() { Mode = EnumAutoRestartPTZMode.PRESETS, Name = VigilLocalization.GetString("IDS_PRESETS", "Presets") });
                this.autoRestartPTZModeItems.Add(new AutoRestartPTZModeItem() { Mode = EnumAutoRestartPTZMode.TOURS, Name = VigilLocalization.GetString("IDS_CC_TOURS", "Tours") });
            }
            // Picks the row matching the saved mode; when no row matches, e.g. Presets saved for a
            // digital PTZ camera where only Disabled is listed, it falls back to Disabled. The
            // setter writes the mode back, so in that case the clone's Enabled becomes false.
            if (Settings.AutoRestartPTZSettings.Enabled)
            {
                this.SelectedAutoRestartPTZModeItem = autoRestartPTZModeItems.SingleOrDefault(i => i.Mode == Settings.AutoRestartPTZSettings.Mode) ?? autoRestartPTZModeItems[0];
            }
            else
            {
                this.SelectedAutoRestartPTZModeItem = autoRestartPTZModeItems[0];
            }
            // Camera-forced push-button mode pins the switch on, digital PTZ pins it off, and only
            // otherwise may the user toggle it.
            if (camControlCaps.PushButtonMode)
            {
                this.PushButtonPTZEnabled = true;
                this.IsPushButtonPTZAvailable = false;
            }
            else if (isDigitalPTZType)
            {
                this.PushButtonPTZEnabled = false;
                this.IsPushButtonPTZAvailable = false;
            }
            else
            {
                // Writes the same value back; the forced branches above instead overwrite
                // Settings.PushButtonPTZ in the clone.
                this.PushButtonPTZEnabled = Settings.PushButtonPTZ;
                this.IsPushButtonPTZAvailable = true;
            }
            if (camControlCaps.ThreeDPTZ)
            {
                this.ThreeDPTZEnabled = Settings.ThreeDPTZ;
                this.IsThreeDPTZAvailable = true;
            }
            else
            {
                this.ThreeDPTZEnabled = false;
                this.IsThreeDPTZAvailable = false;
            }
            // True exactly when at least one switch can be changed, which equals
            // IsThreeDPTZAvailable || IsPushButtonPTZAvailable.
            this.IsControlInterfaceAvailable = camControlCaps.ThreeDPTZ || (!camControlCaps.PushButtonMode && !isDigitalPTZType);
            // Runs after the selection above, so Enabled already reflects any fallback to
            // Disabled; a disabled restart keeps no name or number.
            if (!this.Settings.AutoRestartPTZSettings.Enabled)
            {
                this.NameOrNumber = "";
            }

            // Numbers inputs consecutively across devices, e.g. a device with inputs Door and
            // Window and another with Gate give "1: Door", "2: Window", "3: Gate".
            List<string> dioDevices = [];
            int d = 1;
            foreach (var dio in serverSettings.RelaysAlarms.DIODevices)
            {
                foreach (var d1 in dio.InputNames)
                {
                    dioDevices.Add(d++.ToString() + ": " + d1);
                }
            }
            for (int i = 0; i < dioDevices.Count; i++)
            {
                AlarmEventPTZItem item = new() { Index = i, ItemType = AlarmEventPTZItem.EnumItemType.DIO, Name = dioDevices[i] };
                // Saved values are matched by position only; rows beyond DI.Count keep the item
                // defaults (disabled, Disabled modes). The other lists are read at index i too, so
                // they must be at least as long as DI.
                if (i < Settings.AlarmEventPTZSettings.DI.Count)
                {
                    // DI stores the row index when enabled and -1 when not, so row 0 stored as 0
                    // still counts as enabled.
                    item.Enabled = Settings.AlarmEventPTZSettings.DI[i] >= 0;
                    item.Mode = Settings.AlarmEventPTZSettings.Mode[i];
                    item.Preset = Settings.AlarmEventPTZSettings.Preset[i];
                    item.RestartMode = Settings.AlarmEventPTZSettings.RestartMode[i];
                    item.RestartPreset = Settings.AlarmEventPTZSettings.RestartPreset[i];
                    item.RestartDwell = Settings.AlarmEventPTZSettings.RestartDwell[i];
                }
                item.ModeName = GetModeName(item.Mode);
                item.RestartModeName = GetModeName(item.RestartMode);
                // Attached only after Enabled was loaded, because every Enabled assignment raises
                // OnEnable and would otherwise open the edit dialog while the window is being
                // built.
                item.OnEnable += GridItem_OnEnable;
                this.dioEventItems.Add(item);
            }

            // Only recording cameras contribute rows: one VA row per analytic rule, and one MA row
            // when motion alarm alerts are on. Saved entries for other cameras or rules get no
            // row, so UpdateSettings drops them.
            foreach (var vas in serverSettings.CameraSetup.CameraSettings)
            {
                if (vas.IsRecording)
                {
                    foreach (var va in vas.AnalyticRules)
                    {
                        // Index is the row's position in vaEventItems and the label number is
                        // Index + 1, counted across all cameras; CameraID is the channel plus one,
                        // e.g. channel 0 gives 1.
                        AlarmEventPTZItem item = new() { Index = this.vaEventItems.Count, ItemType = AlarmEventPTZItem.EnumItemType.VA, Name = (this.vaEventItems.Count + 1).ToString() + ": " + vas.Name, CameraID = vas.Channel + 1, RuleID = va.GUID, RuleName = va.Name };
                        for (int i = 0; i < Settings.VAEventPTZSettings.CameraID.Count; i++)
                        {
                            // A saved entry is found by camera and rule together; the first match
                            // wins.
                            if (Settings.VAEventPTZSettings.CameraID[i] == item.CameraID && Settings.VAEventPTZSettings.RuleID[i] == item.RuleID)
                            {
                                // Enable holds Index + 1 or -1, so > 0 means enabled and a stored
                                // 0 reads as disabled.
                                item.Enabled = Settings.VAEventPTZSettings.Enable[i] > 0;
                                item.Mode = Settings.VAEventPTZSettings.Mode[i];
                                item.Preset = Settings.VAEventPTZSettings.Preset[i];
                                item.RestartMode = Settings.VAEventPTZSettings.RestartMode[i];
                                item.RestartPreset = Settings.VAEventPTZSettings.RestartPreset[i];
                                item.RestartDwell = Settings.VAEventPTZSettings.RestartDwell[i];
                                break;
                            }
                        }
                        item.ModeName = GetModeName(item.Mode);
                        item.RestartModeName = GetModeName(item.RestartMode);
                        item.OnEnable += GridItem_OnEnable;
                        this.vaEventItems.Add(item);
                    }
                    if (vas.RecordingModeSettings.MotionAlarmSettings.AlarmAlertSettings.Enabled)
                    {
                        AlarmEventPTZItem item = new() { Index = this.maEventItems.Count, ItemType = AlarmEventPTZItem.EnumItemType.MA, Name = (this.maEventItems.Count + 1).ToString() + ": " + vas.Name, CameraID = vas.Channel + 1 };
                        for (int i = 0; i < Settings.MAEventPTZSettings.CameraID.Count; i++)
                        {
                            // Motion rows carry no rule, so the camera alone identifies the saved
                            // entry.
                            if (Settings.MAEventPTZSettings.CameraID[i] == item.CameraID)
                            {
                                item.Enabled = Settings.MAEventPTZSettings.Enable[i] > 0;
                                item.Mode = Settings.MAEventPTZSettings.Mode[i];
                                item.Preset = Settings.MAEventPTZSettings.Preset[i];
                                item.RestartMode = Settings.MAEventPTZSettings.RestartMode[i];
                                item.RestartPreset = Settings.MAEventPTZSettings.RestartPreset[i];
                                item.RestartDwell = Settings.MAEventPTZSettings.RestartDwell[i];
                                break;
                            }
                        }
                        item.ModeName = GetModeName(item.Mode);
                        item.RestartModeName = GetModeName(item.RestartMode);
                        item.OnEnable += GridItem_OnEnable;
                        this.maEventItems.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Runs on every Enabled assignment, true or false; EditGridItem ignores disabled items, so
        /// only enabling opens the dialog, and cancelling that dialog switches the row back off.
        /// </summary>
        private void GridItem_OnEnable(object? sender, EventArgs e)
        {
            if (sender is AlarmEventPTZItem item)
            {
                EditGridItem(item, true);
            }
        }

        /// <summary>
        /// A disabled row is enabled rather than edited; that assignment raises OnEnable, which
        /// opens the dialog with cancel meaning disable. An enabled row is edited with cancel
        /// leaving it enabled.
        /// </summary>
        public void EditSelectedDIOItem()
        {
            if (selectedDIOEventItem != null)
            {
                if (!selectedDIOEventItem.Enabled)
                {
                    selectedDIOEventItem.Enabled = true;
                    return;
                }
                EditGridItem(selectedDIOEventItem, false);
            }
        }

        public void EditSelectedVAItem()
        {
            if (selectedVAEventItem != null)
            {
                if (!selectedVAEventItem.Enabled)
                {
                    selectedVAEventItem.Enabled = true;
                    return;
                }
                EditGridItem(selectedVAEventItem, false);
            }
        }

        public void EditSelectedMAItem()
        {
            if (selectedMAEventItem != null)
            {
                if (!selectedMAEventItem.Enabled)
                {
                    selectedMAEventItem.Enabled = true;
                    return;
                }
                EditGridItem(selectedMAEventItem, false);
            }
        }

        /// <summary>
        /// Callers do not wait on this async void method; the row is replaced only after the dialog
        /// closes. Edits go to a clone that then replaces the original at its Index;
        /// AlarmEventPTZItem raises no property notifications, so the replacement is what makes the
        /// collection report a change. This relies on Index being the row's position in its own
        /// collection.
        /// </summary>
        private async void EditGridItem(AlarmEventPTZItem item, bool disableOnCancel)
        {
            if (item.Enabled)
            {
                // The clone has no OnEnable subscribers, so its Enabled initializer triggers no
                // dialog.
                var newItem = item.Clone();
                PTZEventSettingsWindowViewModel context = new() { Mode = item.Mode, Preset = item.Preset, RestartMode = item.RestartMode, RestartPreset = item.RestartPreset, RestartDwell = item.RestartDwell };
                await base.ShowDialog(context);
                if (context.OK)
                {
                    newItem.Mode = context.Mode;
                    newItem.ModeName = GetModeName(context.Mode);
                    newItem.Preset = context.Preset;
                    newItem.RestartMode = context.RestartMode;
                    newItem.RestartModeName = GetModeName(context.RestartMode);
                    newItem.RestartPreset = context.RestartPreset;
                    // A dwell is kept only when the dialog's dwell switch is on; otherwise 0 is
                    // stored.
                    newItem.RestartDwell = (context.DwellEnabled ? context.RestartDwell : 0);
                }
                else if (disableOnCancel)
                {
                    // newItem has no OnEnable handler yet, so this does not reopen the dialog; the
                    // handler is attached just below.
                    newItem.Enabled = false;
                }
                newItem.OnEnable += GridItem_OnEnable;
                // The final else branch handles MA rows.
                if (newItem.ItemType == AlarmEventPTZItem.EnumItemType.DIO)
                {
                    dioEventItems.RemoveAt(newItem.Index);
                    dioEventItems.Insert(newItem.Index, newItem);
                    SelectedDIOEventItem = newItem;
                }
                else if (newItem.ItemType == AlarmEventPTZItem.EnumItemType.VA)
                {
                    vaEventItems.RemoveAt(newItem.Index);
                    vaEventItems.Insert(newItem.Index, newItem);
                    SelectedVAEventItem = newItem;
                }
                else
                {
                    maEventItems.RemoveAt(newItem.Index);
                    maEventItems.Insert(newItem.Index, newItem);
                    SelectedMAEventItem = newItem;
                }
            }
        }

        /// <summary>
        /// Any mode other than the three listed, including DISABLED, gets the Disabled label.
        /// </summary>
        private static string GetModeName(EnumAutoRestartPTZMode mode)
        {
            return mode switch
            {
                EnumAutoRestartPTZMode.PRESETS => VigilLocalization.GetString("IDS_PRESETS", "Presets"),
                EnumAutoRestartPTZMode.PATTERNS => VigilLocalization.GetString("IDS_PATTERNS", "Patterns"),
                EnumAutoRestartPTZMode.TOURS => VigilLocalization.GetString("IDS_CC_TOURS", "Tours"),
                _ => VigilLocalization.GetString("IDS_DISABLED", "Disabled")
            };
        }

        /// <summary>
        /// Rebuilds the three alarm-event lists from the grids in row order, replacing what the
        /// clone held. The same settings type serves all three, each filling only its own parallel
        /// lists: DIO fills DI, VA fills CameraID, RuleID and Enable, MA fills CameraID and Enable,
        /// and the remaining lists line up by position.
        /// </summary>
        private void UpdateSettings()
        {
            VigilAlarmEventPTZSettings settings = new();
            foreach (var item in dioEventItems)
            {
                // DIO stores the 0-based Index when enabled, while VA and MA below store Index +
                // 1; loading reads these with >= 0 and > 0 respectively.
                settings.DI.Add(item.Enabled ? item.Index : -1);
                settings.Mode.Add(item.Mode);
                settings.Preset.Add(item.Preset);
                settings.RestartMode.Add(item.RestartMode);
                settings.RestartPreset.Add(item.RestartPreset);
                settings.RestartDwell.Add(item.RestartDwell);
            }
            Settings.AlarmEventPTZSettings = settings;
            settings = new();
            foreach (var item in vaEventItems)
            {
                settings.CameraID.Add(item.CameraID);
                settings.RuleID.Add(item.RuleID);
                settings.Enable.Add(item.Enabled ? item.Index + 1 : -1);
                settings.Mode.Add(item.Mode);
                settings.Preset.Add(item.Preset);
                settings.RestartMode.Add(item.RestartMode);
                settings.RestartPreset.Add(item.RestartPreset);
                settings.RestartDwell.Add(item.RestartDwell);
            }
            Settings.VAEventPTZSettings = settings;
            settings = new();
            foreach (var item in maEventItems)
            {
                settings.CameraID.Add(item.CameraID);
                settings.Enable.Add(item.Enabled ? item.Index + 1 : -1);
                settings.Mode.Add(item.Mode);
                settings.Preset.Add(item.Preset);
                settings.RestartMode.Add(item.RestartMode);
                settings.RestartPreset.Add(item.RestartPreset);
                settings.RestartDwell.Add(item.RestartDwell);
            }
            Settings.MAEventPTZSettings = settings;
        }

        public ObservableCollection<AutoRestartPTZModeItem> AutoRestartPTZModeItems
        {
            get { return this.autoRestartPTZModeItems; }
        }

        public AutoRestartPTZModeItem? SelectedAutoRestartPTZModeItem
        {
            get { return this.selectedAutoRestartPTZModeItem; }
            set
            {
                this.RaiseAndSetIfChanged(ref this.selectedAutoRestartPTZModeItem, value);
                // AutoRestartPTZSettingsEnabled is computed from this selection, so it is
                // refreshed by name whenever the selection is set.
                RefreshUI("AutoRestartPTZSettingsEnabled");
                // A null selection leaves the saved mode and flag untouched; otherwise Enabled
                // follows whether the chosen mode is DISABLED.
                if (value != null)
                {
                    Settings.AutoRestartPTZSettings.Mode = value.Mode;
                    Settings.AutoRestartPTZSettings.Enabled = (value.Mode != EnumAutoRestartPTZMode.DISABLED);
                }
            }
        }

        public bool AutoRestartPTZSettingsEnabled
        {
            get { return this.selectedAutoRestartPTZModeItem != null && this.selectedAutoRestartPTZModeItem.Mode != EnumAutoRestartPTZMode.DISABLED; }
        }

        /// <summary>
        /// Reads and writes the clone directly, with no change notification; NameOrNumber below
        /// works the same way.
        /// </summary>
        public int Timeout
        {
            get { return Settings.AutoRestartPTZSettings.Timeout; }
            set { Settings.AutoRestartPTZSettings.Timeout = value; }
        }

        public string NameOrNumber
        {
            get { return Settings.AutoRestartPTZSettings.NameOrNumber; }
            set { Settings.AutoRestartPTZSettings.NameOrNumber = value; }
        }

        public ObservableCollection<AlarmEventPTZItem> DIOEventItems
        {
            get { return this.dioEventItems; }
        }

        public AlarmEventPTZItem? SelectedDIOEventItem
        {
            get { return this.selectedDIOEventItem; }
            set { this.RaiseAndSetIfChanged(ref this.selectedDIOEventItem, value); }
        }

        public ObservableCollection<AlarmEventPTZItem> VAEventItems
        {
            get { return this.vaEventItems; }
        }

        public AlarmEventPTZItem? SelectedVAEventItem
        {
            get { return this.selectedVAEventItem; }
            set { this.RaiseAndSetIfChanged(ref this.selectedVAEventItem, value); }
        }

        public ObservableCollection<AlarmEventPTZItem> MAEventItems
        {
            get { return this.maEventItems; }
        }

        public AlarmEventPTZItem? SelectedMAEventItem
        {
            get { return this.selectedMAEventItem; }
            set { this.RaiseAndSetIfChanged(ref this.selectedMAEventItem, value); }
        }

        /// <summary>
        /// Set once in Initialize from the capabilities and PTZ type.
        /// </summary>
        public bool IsControlInterfaceAvailable { get; private set; }
        public bool IsPushButtonPTZAvailable { get; private set; }
        public bool IsThreeDPTZAvailable { get; private set; }

        /// <summary>
        /// Backed by the clone; Initialize may force it on or off when the camera leaves no choice.
        /// </summary>
        public bool PushButtonPTZEnabled
        {
            get { return Settings.PushButtonPTZ; }
            set { Settings.PushButtonPTZ = value; }
        }

        public bool ThreeDPTZEnabled
        {
            get { return Settings.ThreeDPTZ; }
            set { Settings.ThreeDPTZ = value; }
        }

        /// <summary>
        /// Grid edits reach Settings only here, so UpdateSettings runs before OK is set and the
        /// window closes.
        /// </summary>
        public void OnOK()
        {
            UpdateSettings();
            OK = true;
            Close();
        }

        /// <summary>
        /// Closes without UpdateSettings and without setting OK, so grid edits are discarded;
        /// values already written to the clone by the auto-restart and PTZ switch setters remain in
        /// Settings.
        /// </summary>
        public void OnCancel()
        {
            Close();
        }

        public class AutoRestartPTZModeItem
        {
            public EnumAutoRestartPTZMode Mode { get; set; } = EnumAutoRestartPTZMode.DISABLED;
            public string Name { get; set; } = "";

            /// <summary>
            /// Controls that show the item by its string form display the localized Name.
            /// </summary>
            public override string ToString()
            {
                return this.Name;
            }
        }

        /// <summary>
        /// One grid row for a digital input, analytic rule or motion alarm, holding the PTZ action
        /// on the event and the restart action after it.
        /// </summary>
        public class AlarmEventPTZItem
        {
            public enum EnumItemType
            {
                DIO,
                VA,
                MA
            };
            /// <summary>
            /// Position of the row in its own collection; EditGridItem replaces the row at this
            /// position and UpdateSettings encodes it into DI or Enable.
            /// </summary>
            public int Index { get; set; }
            public EnumItemType ItemType { get; set; }
            public event EventHandler? OnEnable;
            private bool enabled = false;
            public bool Enabled
            {
                get { return this.enabled; }
                // Raises OnEnable on every assignment, even when the value is unchanged or false.
                set { this.enabled = value; OnEnable?.Invoke(this, new EventArgs()); }
            }
            public string Name { get; set; } = "";
            /// <summary>
            /// Channel plus one for VA and MA rows; DIO rows leave it 0, and RuleID and RuleName
            /// are set only on VA rows.
            /// </summary>
            public int CameraID { get; set; }
            public string RuleID { get; set; } = "";
            public string RuleName { get; set; } = "";
            public EnumAutoRestartPTZMode Mode { get; set; } = EnumAutoRestartPTZMode.DISABLED;
            /// <summary>
            /// Display labels that the view model refreshes with GetModeName wherever Mode or
            /// RestartMode changes.
            /// </summary>
            public string ModeName { get; set; } = "";
            public string Preset { get; set; } = "";
            public EnumAutoRestartPTZMode RestartMode { get; set; } = EnumAutoRestartPTZMode.DISABLED;
            public string RestartModeName { get; set; } = "";
            public string RestartPreset { get; set; } = "";
            public int RestartDwell { get; set; }

            /// <summary>
            /// Copies values only; the copy starts with no OnEnable subscribers, so a handler must
            /// be attached afterwards, as EditGridItem does.
            /// </summary>
            public AlarmEventPTZItem Clone()
            {
                return new AlarmEventPTZItem
                {
                    Index = this.Index,
                    ItemType = this.ItemType,
                    Enabled = this.Enabled,
                    Name = this.Name,
                    CameraID = this.CameraID,
                    RuleID = this.RuleID,
                    RuleName = this.RuleName,
                    Mode = this.Mode,
                    ModeName = this.ModeName,
                    Preset = this.Preset,
                    RestartMode = this.RestartMode,
                    RestartModeName = this.RestartModeName,
                    RestartPreset = this.RestartPreset,
                    RestartDwell = this.RestartDwell
                };
            }
        }
    }
}
