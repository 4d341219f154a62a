/*
 * Collects a name in a dialog and checks it only when OK is pressed. The name is trimmed, must not
 * be empty, may contain none of nine path-like characters, and must differ from every entry of the
 * supplied list, ignoring case. Label and MaxLength are only stored for the view to read.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using ReactiveUI;
using Vigil.Avalonia.ViewModels;
using Vigil.Localization;

namespace ZentaDex.Settings.UI.ViewModels;

public class AudioChannelNameWindowViewModel : ViewModelBase
{
    public string Label { get; private set; }
    public int MaxLength { get; private set; }

    readonly List<string> existingNames;

    string name = "";
    public string Name { get => name; set => this.RaiseAndSetIfChanged(ref name, value); }

    public AudioChannelNameWindowViewModel(string label, int maxLength, List<string> existingNames)
    {
        Label = label;
        MaxLength = maxLength;
        this.existingNames = existingNames;
    }

    private async Task<bool> Validate()
    {
        // Trimming writes back through the property, so the view shows the trimmed text and the
        // checks below see it; a name made only of spaces becomes empty and fails.
        Name = Name.Trim();

        if (string.IsNullOrEmpty(Name))
        {
            await Prompt(VigilLocalization.GetString("IDS_ERRNONAME", "Please enter a name."));
            return false;
        }

        char[] invalidChars = ['?', '*', '|', ':', '"', '<', '>', '/', '\\'];
        foreach (char c in invalidChars)
        {
            if (Name.Contains(c))
            {
                await Prompt(VigilLocalization.GetString("IDS_NAME_NOT_CONTAIN_X", "The name may not contain the character '[XXX]'.")
                    .Replace("[XXX]", c.ToString()));
                return false;
            }
        }

        // Both sides are lowered, so "Mic 1" is rejected when the list holds "MIC 1".
        if (existingNames.Any(n => n.ToLower() == Name.ToLower()))
        {
            string message =
                $"{VigilLocalization.GetString("IDS_CHANNELNAMEINVALID", "You have specified a duplicate channel name:")} " +
                $"[{Name}]. " +
                $"{VigilLocalization.GetString("IDS_REEDITCHANNELNAME", "Please edit the channel name and ensure it is unique.")}";

            await Prompt(message);
            return false;
        }

        return true;
    }

    public async void OnOK()
    {
        // OK is set only after every check passes; a failed check leaves the dialog open after its
        // prompt.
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
