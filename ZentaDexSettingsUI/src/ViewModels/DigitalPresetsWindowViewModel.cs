/*
 * Edits the list of digital presets for one camera, working on clones so the caller's presets are
 * untouched until it reads Presets after OK. Adding and editing go through
 * EditDigitalPresetWindowViewModel, and live video is switched off while that dialog is open and
 * again when this window closes. Deleting renumbers the remaining presets from 1 in list order.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Vigil.Localization;
using ZentaDex.Settings.Configuration.CameraSetup;

namespace ZentaDex.Settings.UI.ViewModels
{
    public class DigitalPresetsWindowViewModel : Vigil.Avalonia.ViewModels.ViewModelBase
    {
        private readonly ObservableCollection<VigilDigitalPreset> items = new ObservableCollection<VigilDigitalPreset>();
        private VigilDigitalPreset? selectedItem;

        private readonly int camera;
        private readonly ZentaDexService serverService;
        private readonly int videoMaxFPS;

        private bool videoEnabled = true;

        /// <summary>
        /// Returns a new list each call, so changing it does not change the items shown.
        /// </summary>
        public List<VigilDigitalPreset> Presets => items.ToList();

        public DigitalPresetsWindowViewModel(string camName, List<VigilDigitalPreset> presets, int camera, ZentaDexService serverService, int videoMaxFPS)
        {
            this.camera = camera;
            this.serverService = serverService;
            this.videoMaxFPS = videoMaxFPS;
            Title = VigilLocalization.GetString("IDS_DIGITAL_PRESET_CONFIG") + " - " + camName;

            foreach (VigilDigitalPreset p in presets)
            {
                items.Add(p.Clone());
            }

            if (items.Count > 0)
            {
                SelectedItem = items[0];
            }

            // Turns video off when the window closes, whether by OK or Cancel.
            Closing += (s, e) => 
            {
                VideoEnabled = false;
            };
        }

        /// <summary>
        /// A null preset means adding a new one. The names of all current presets, including the
        /// one being edited, are passed to the edit dialog.
        /// </summary>
        private async void EditPreset(VigilDigitalPreset? preset)
        {
            List<string> presetNames = new List<string>();
            foreach (VigilDigitalPreset p in items)
            {
                presetNames.Add(p.Name);
            }

            VideoEnabled = false;
            var context = new EditDigitalPresetWindowViewModel(preset, presetNames, camera, serverService, videoMaxFPS);
            await ShowDialog(context);
            VideoEnabled = true;

            if (context.OK)
            {
                if (preset == null)
                {
                    // A new preset is numbered one past the current count and appended. For
                    // example, with 3 presets it becomes number 4.
                    context.Preset.Number = items.Count + 1;
                    items.Add(context.Preset);
                }
                else
                {
                    items.Remove(preset);
                    // The edited preset is reinserted at Number minus 1, so the number from the
                    // dialog decides its position. The other presets' numbers are not changed
                    // here.
                    items.Insert(context.Preset.Number - 1, context.Preset);
                }
                SelectedItem = context.Preset;
            }
        }

        public void EditSelectedPreset()
        {
            if (selectedItem != null)
            {
                EditPreset(selectedItem);
            }
        }

        public async void DeleteSelectedPreset()
        {
            bool result = selectedItem != null;

            if (result)
            {
                string message = VigilLocalization.GetString("IDS_SURE_TO_DELETE_DIGITAL_PRESET");

                result = await Prompt(message, null, Vigil.Avalonia.VigilMessageBox.Icon.Question, Vigil.Avalonia.VigilMessageBox.Buttons.YesNo) == Vigil.Avalonia.VigilMessageBox.Result.Yes;
            }

            if (result)
            {
                // Works on a copy because items is cleared before it is refilled.
                List<VigilDigitalPreset> presets = new List<VigilDigitalPreset>(items);
                presets.Remove(selectedItem!);

                int index = 1;
                items.Clear();
                foreach (VigilDigitalPreset p in presets)
                {
                    // Renumbers in order. Deleting preset 2 of 3 turns the old preset 3 into
                    // preset 2.
                    p.Number = index++;
                    items.Add(p);
                }

                SelectedItem = items.FirstOrDefault();
            }
        }

        public string Title { get; private set; }
        public ZentaDexService ServerService => serverService;

        public int Camera => camera;

        public bool VideoEnabled
        {
            get => videoEnabled;
            set => RaiseAndSetIfChanged(ref videoEnabled, value);
        }

        public int VideoMaxFPS => videoMaxFPS;

        public ObservableCollection<VigilDigitalPreset> Items => items;

        public VigilDigitalPreset? SelectedItem 
        {
            get => selectedItem;
            set
            {
                // CanEdit and PresetInfo derive from the selection, so their changes are raised
                // explicitly.
                RaiseAndSetIfChanged(ref selectedItem, value);
                RefreshUI(nameof(CanEdit));
                RefreshUI(nameof(PresetInfo));
            }
        }

        public bool CanEdit => selectedItem != null;

        public string? PresetInfo => selectedItem?.SourceInfo;

        public void OnAdd()
        {
            EditPreset(null);
        }

        public void OnEdit()
        {
            EditSelectedPreset();
        }

        public void OnDelete()
        {
            DeleteSelectedPreset();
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
