/*
 * Validates a group name entered in a dialog and sets OK before closing only when it passes. The
 * checks run in order: empty name, forbidden characters, then a lone dash. The first failure shows
 * its warning and keeps the dialog open.
 */
using ReactiveUI;
using System.Threading.Tasks;
using Vigil.Avalonia;
using Vigil.Avalonia.ViewModels;
using Vigil.Localization;

namespace ZentaDex.Settings.UI.ViewModels
{
    public class GroupWindowViewModel : ViewModelBase
    {
        public string Name { get; set; } = "";

        private async Task<bool> Validate()
        {
            Name = Name.Trim();
            // Name is an auto-property, so the trimmed value has to be pushed to the view
            // explicitly.
            RefreshUI(nameof(Name));

            if (string.IsNullOrEmpty(Name))
            {
                await Prompt(VigilLocalization.GetString("IDS_ERRNONAME"), null, VigilMessageBox.Icon.Warning, VigilMessageBox.Buttons.Ok);
                return false;
            }

            // A fixed set, independent of the server platform; only the first forbidden character
            // found is reported.
            char[] invalidFileChars = { '?', '*', '|', ':', '"', '<', '>', '/', '\\' };
            foreach (char c in invalidFileChars)
            {
                if (Name.Contains(c))
                {
                    await Prompt(VigilLocalization.GetString("IDS_GROUP_NAME_NOT_CONTAIN_X").Replace("[XXX]", c.ToString()), null, VigilMessageBox.Icon.Warning, VigilMessageBox.Buttons.Ok);
                    return false;
                }
            }

            // Only a name that is exactly a dash is rejected; names that merely contain one pass.
            if (Name == "-")
            {
                await Prompt(VigilLocalization.GetString("IDS_GROUP_NAME_NOT_DASH"), null, VigilMessageBox.Icon.Warning, VigilMessageBox.Buttons.Ok);
                return false;
            }

            return true;
        }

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
