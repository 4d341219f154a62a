/*
 * Backs a general dialog for entering one name or value. OnOK runs Validate, which trims Text and
 * calls RefreshUI for Text so the view shows the trimmed value. Validate then rejects empty text,
 * a value already in otherUniqueNames, or any character from invalidChars, each with an error
 * prompt. Only a value that passes every check sets OK and closes the window.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Vigil.Localization;

using Vigil.Avalonia;
using Vigil.Avalonia.ViewModels;

namespace ZentaDex.Settings.UI.ViewModels;
public class EditNameWindowViewModel: ViewModelBase
{
    public EditNameWindowViewModel(string text, int maxLength, string title, string label, bool editMode, List<string> otherUniqueNames, List<char>? invalidChars = null)
    {
        Text = text;
        MaxLength = maxLength;
        Title = title;
        // The colon is added here, so callers pass the label without one.
        Label = label + ":";
        EditMode = editMode;
        this.otherUniqueNames = otherUniqueNames;
        this.invalidChars = invalidChars;
    }

    private async Task<bool> Validate()
    {
        Text = Text.Trim();
        RefreshUI("Text");

        if (string.IsNullOrEmpty(Text))
        {
            await Prompt(VigilLocalization.GetString("IDS_PLEASE_ENTER_VALUE", "Please enter a value."), null, VigilMessageBox.Icon.Error, VigilMessageBox.Buttons.OK);
            return false;
        }

        // List.Contains is an exact, case-sensitive match, so "Cam" and "cam" count as different.
        // A null list skips this check.
        if (otherUniqueNames != null && otherUniqueNames.Contains(Text))
        {
            await Prompt(VigilLocalization.GetString("IDS_PLEASE_ENTER_UNIQUE_VALUE", "Please enter a unique value."), null, VigilMessageBox.Icon.Error, VigilMessageBox.Buttons.OK);
            return false;
        }

        if (invalidChars != null)
        {
            foreach (char c in invalidChars)
            {
                // Characters are checked in list order, and only the first one found is named in
                // the message.
                if (Text.Contains(c))
                {
                    await Prompt(VigilLocalization.GetString("IDS_VALUE_NOT_CONTAIN_X", "The value may not contain the character '[XXX]'.").Replace("[XXX]", c.ToString()), null, VigilMessageBox.Icon.Error, VigilMessageBox.Buttons.OK);
                    return false;
                }
            }
        }

        return true;
    }

    public bool EditMode { get; private set; }
    public string Text { get; set; }
    public int MaxLength { get; private set; }
    public string Title { get; private set; }
    public string Label { get; private set; }

    private readonly List<string> otherUniqueNames;
    private readonly List<char> invalidChars;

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
