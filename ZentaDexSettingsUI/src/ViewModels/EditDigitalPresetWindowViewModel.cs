/*
 * Backs the add/edit digital preset dialog. The constructor works on the Clone() of the given
 * preset, or on a new preset, builds a private list of names the preset may not reuse, and picks
 * the window title. OnOK runs ValidateSettings, which trims the name and rejects an empty or
 * duplicate name with an error prompt. Only a passing name sets OK and closes the window, while
 * OnCancel closes without setting OK. Name and PresetInfo write straight through to Preset and
 * call RefreshUI, and VideoEnabled is set to false once the window starts closing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using ReactiveUI;

using ZentaDex.Settings.Configuration.CameraSetup;

using Vigil.Avalonia;
using Vigil.Avalonia.ViewModels;

using Vigil.Localization;

namespace ZentaDex.Settings.UI.ViewModels;

public class EditDigitalPresetWindowViewModel: ViewModelBase
{
    public EditDigitalPresetWindowViewModel(VigilDigitalPreset preset, List<string> existingNames, int camera, ZentaDexService serverService, int videoMaxFPS)
    {
        // A null preset means "add": the new preset starts with the SourceInfo string shown, so
        // PresetInfo does not begin as null.
        Preset = preset?.Clone() ?? new VigilDigitalPreset
        {
            SourceInfo = "0,0,0,0,0,0,0,0"
        };

        // Copying into a new list lets the Remove below drop an entry without changing the
        // caller's list.
        this.existingNames = new List<string>(existingNames);
        this.camera = camera;
        this.serverService = serverService;
        this.videoMaxFPS = videoMaxFPS;

        if (preset == null)
        {
            Title = VigilLocalization.GetString("IDS_ADD_DIGITAL_PRESET", "Add Digital Preset");
        }
        else
        {
            Title = VigilLocalization.GetString("IDS_EDIT_DIGITAL_PRESET", "Edit Digital Preset");
            // The preset being edited may keep its own name, so that name is taken out of the
            // duplicates list; List.Remove drops only the first exact, case-sensitive match.
            this.existingNames.Remove(preset.Name);
        }

        Closing += (s, e) => {
            VideoEnabled = false;
        };
    }

    public VigilDigitalPreset Preset { get; private set; }
    public string Title { get; private set; }

    private readonly int camera;
    private readonly ZentaDexService serverService;
    private readonly int videoMaxFPS;
    private readonly List<string> existingNames;

    private bool videoEnabled = true;

    /// <summary>
    /// The method is async void, so the caller cannot await it. If validation fails, OK stays false
    /// and the window stays open.
    /// </summary>
    public async void OnOK()
    {
        if (await ValidateSettings())
        {
            OK = true;
            Close();
        }
    }

    public void OnCancel()
    {
        Close();
    }

    private async Task<bool> ValidateSettings()
    {
        // Trimming writes back through Name into Preset, so "  Lobby " is stored as "Lobby".
        Name = Name.Trim();

        if (Name.Length == 0)
        {
            await Prompt(VigilLocalization.GetString("IDS_ERRNONAME", "Please enter a name."), null, VigilMessageBox.Icon.Error, VigilMessageBox.Buttons.OK);
            return false;
        }

        foreach (string n in existingNames)
        {
            // The comparison ignores case, so "LOBBY" is rejected when "lobby" already exists.
            if (n.ToLower() == Name.ToLower())
            {
                await Prompt(VigilLocalization.GetString("IDS_ENETER_A_UNIQUE_NAME", "Please enter a unique name."), null, VigilMessageBox.Icon.Error, VigilMessageBox.Buttons.OK);
                return false;
            }
        }

        return true;
    }

    public ZentaDexService ServerService => serverService;
    public int Camera => camera;

    public bool VideoEnabled
    {
        get => videoEnabled;
        set => this.RaiseAndSetIfChanged(ref videoEnabled, value);
    }

    public int VideoMaxFPS => videoMaxFPS;

    public string PresetInfo
    {
        get => Preset.SourceInfo;
        set
        {
            Preset.SourceInfo = value;
            RefreshUI();
        }
    }

    public string Name
    {
        get => Preset.Name;
        set
        {
            Preset.Name = value;
            RefreshUI();
        }
    }
}
