/*
 * Edits PTZ event settings: a main mode chosen from patterns, presets or tours, with its preset
 * text, and a restart mode that adds a disabled choice, with its own preset and a dwell. Mode and
 * RestartMode map enum values onto items in two fixed lists built at construction. Every selection
 * change goes through the SelectedModeItem or SelectedRestartModeItem setter, which clears preset
 * text the chosen mode does not use and turns dwell off when restart is disabled. OnOK runs
 * Validate, which trims both presets and requires each one unless its mode is tours or disabled;
 * OK is set and the window closed only when that passes.
 */
using System;
using System.Collections.ObjectModel;
using Vigil.Avalonia.ViewModels;
using System.Threading.Tasks;
using Vigil.Avalonia;
using ReactiveUI;
using System.Reactive.Linq;
using System.Linq;
using ZentaDex.Settings.Support;
using ZentaDex.Settings.Configuration;
using Vigil.Localization;

namespace ZentaDex.Settings.UI.ViewModels
{
    public class PTZEventSettingsWindowViewModel : ViewModelBase
    {
        ModeItem? selectedModeItem;
        ModeItem? selectedRestartModeItem;

        public EnumAutoRestartPTZMode Mode
        {
            get
            {
                // With nothing selected this returns the enum's default value, and Initialize
                // looks up exactly that value while the selection is still null.
                return selectedModeItem?.Mode ?? default;
            }
            set
            {
                // Each mode appears once in the list, so SingleOrDefault cannot throw; an
                // unmatched value falls back to the first item, Patterns, and going through the
                // setter means a Tours value also empties Preset.
                SelectedModeItem = modeItems.SingleOrDefault(i => i.Mode == value) ?? modeItems[0];
            }
        }

        public EnumAutoRestartPTZMode RestartMode
        {
            get
            {
                // Unlike Mode, an empty selection reads as Disabled, so Initialize starts the
                // restart list on its Disabled item.
                return selectedRestartModeItem?.Mode ?? EnumAutoRestartPTZMode.Disabled;
            }
            set
            {
                // An unmatched value selects Disabled, the first item, and the setter then also
                // empties RestartPreset and turns dwell off.
                SelectedRestartModeItem = restartModeItems.SingleOrDefault(i => i.Mode == value) ?? restartModeItems[0];
            }
        }

        private readonly ObservableCollection<ModeItem> modeItems = new();
        private readonly ObservableCollection<ModeItem> restartModeItems = new();

        /// <summary>
        /// Assigning Mode to Tours after this has been set empties it, so a preset written before
        /// that assignment is lost.
        /// </summary>
        public string Preset { get; set; } = "";
        public string RestartPreset { get; set; } = "";

        public PTZEventSettingsWindowViewModel()
        {
            Initialize();
        }

        void Initialize()
        {
            modeItems.Clear();
            modeItems.Add(new ModeItem { Mode = EnumAutoRestartPTZMode.Patterns, Name = VigilLocalization.GetString("IDS_PATTERNS", "Patterns") });
            modeItems.Add(new ModeItem { Mode = EnumAutoRestartPTZMode.Presets, Name = VigilLocalization.GetString("IDS_PRESETS", "Presets") });
            modeItems.Add(new ModeItem { Mode = EnumAutoRestartPTZMode.Tours, Name = VigilLocalization.GetString("IDS_CC_TOURS", "Tours") });
            // The backing field is assigned directly so the preset-clearing setter does not run
            // during construction.
            selectedModeItem = modeItems.SingleOrDefault(i => i.Mode == Mode) ?? modeItems[0];

            restartModeItems.Clear();
            restartModeItems.Add(new ModeItem { Mode = EnumAutoRestartPTZMode.Disabled, Name = VigilLocalization.GetString("IDS_DISABLED", "Disabled") });
            restartModeItems.Add(new ModeItem { Mode = EnumAutoRestartPTZMode.Patterns, Name = VigilLocalization.GetString("IDS_PATTERNS", "Patterns") });
            restartModeItems.Add(new ModeItem { Mode = EnumAutoRestartPTZMode.Presets, Name = VigilLocalization.GetString("IDS_PRESETS", "Presets") });
            restartModeItems.Add(new ModeItem { Mode = EnumAutoRestartPTZMode.Tours, Name = VigilLocalization.GetString("IDS_CC_TOURS", "Tours") });
            selectedRestartModeItem = restartModeItems.SingleOrDefault(i => i.Mode == RestartMode) ?? restartModeItems[0];

            // restartDwell is still 0 at this point, so DwellEnabled starts false.
            DwellEnabled = RestartDwell > 0;
        }

        async Task<bool> Validate()
        {
            // Trimming before the checks makes a preset of only spaces count as empty; the refresh
            // pushes the trimmed text back to the view.
            Preset = Preset.Trim();
            RefreshUI(nameof(Preset));
            RestartPreset = RestartPreset.Trim();
            RefreshUI(nameof(RestartPreset));

            // A null selection also demands a preset, because a null mode is not equal to Tours.
            if (selectedModeItem?.Mode != EnumAutoRestartPTZMode.Tours
                    && (string.IsNullOrEmpty(Preset)))
            {
                await Prompt(VigilLocalization.GetString("IDS_MEDIA_INPUT_ERR", "Please ensure all necessary information has been entered correctly."), icon: VigilMessageBox.Icon.Warning);
                return false;
            }

            // The restart preset is required for Patterns and Presets, and also when nothing is
            // selected.
            if (selectedRestartModeItem?.Mode != EnumAutoRestartPTZMode.Disabled
                    && selectedRestartModeItem?.Mode != EnumAutoRestartPTZMode.Tours
                    && (string.IsNullOrEmpty(RestartPreset)))
            {
                await Prompt(VigilLocalization.GetString("IDS_MEDIA_INPUT_ERR", "Please ensure all necessary information has been entered correctly."), icon: VigilMessageBox.Icon.Warning);
                return false;
            }
            return true;
        }

        public class ModeItem
        {
            public EnumAutoRestartPTZMode Mode { get; set; }
            public string Name { get; set; } = "";
            /// <summary>
            /// Lists bound directly to these items show the localized Name.
            /// </summary>
            public override string ToString() => Name;
        }

        public ObservableCollection<ModeItem> ModeItems => modeItems;
        public ObservableCollection<ModeItem> RestartModeItems => restartModeItems;
        public ModeItem? SelectedModeItem
        {
            get => selectedModeItem;
            set
            {
                this.RaiseAndSetIfChanged(ref selectedModeItem, value);
                // IsPresetOrPattern is computed from the field, so its change is announced only
                // after the field has been assigned.
                RefreshUI(nameof(IsPresetOrPattern));
                if (!IsPresetOrPattern)
                {
                    Preset = "";
                    RefreshUI(nameof(Preset));
                }
            }
        }
        public bool IsPresetOrPattern => selectedModeItem != null
                    && selectedModeItem.Mode != EnumAutoRestartPTZMode.Tours;
        public ModeItem? SelectedRestartModeItem
        {
            get => selectedRestartModeItem;
            set
            {
                this.RaiseAndSetIfChanged(ref selectedRestartModeItem, value);
                RefreshUI(nameof(IsRestartPresetOrPattern));
                RefreshUI(nameof(RestartEnabled));
                if (!IsRestartPresetOrPattern)
                {
                    RestartPreset = "";
                    RefreshUI(nameof(RestartPreset));
                }
                // Disabling restart forces dwell off; enabling restart again leaves DwellEnabled
                // false until dwell or DwellEnabled is set.
                if (!RestartEnabled)
                    DwellEnabled = false;
            }
        }
        public bool IsRestartPresetOrPattern => selectedRestartModeItem != null
                    && selectedRestartModeItem.Mode != EnumAutoRestartPTZMode.Disabled
                    && selectedRestartModeItem.Mode != EnumAutoRestartPTZMode.Tours;
        int restartDwell;
        public int RestartDwell
        {
            get => restartDwell;
            set
            {
                this.RaiseAndSetIfChanged(ref restartDwell, value);
                // Any positive dwell turns DwellEnabled on and 0 or less turns it off, overriding
                // a value set directly on DwellEnabled.
                DwellEnabled = value > 0;
            }
        }
        public bool RestartEnabled => selectedRestartModeItem != null
                    && selectedRestartModeItem.Mode != EnumAutoRestartPTZMode.Disabled;
        bool dwellEnabled;
        public bool DwellEnabled
        {
            get => dwellEnabled;
            set { this.RaiseAndSetIfChanged(ref dwellEnabled, value); }
        }

        /// <summary>
        /// When validation fails the window stays open and OK stays unset; Validate has already
        /// shown the warning.
        /// </summary>
        public async void OnOK()
        {
            if (await Validate())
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
