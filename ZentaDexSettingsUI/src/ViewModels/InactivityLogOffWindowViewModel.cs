/*
 * A dialog view model that copies the inactivity log off settings when it is built and lets bound
 * controls edit that copy through pass-through properties. On OK it checks that re-log on has a
 * user name, then sets OK and closes. The caller reads Settings only after OK is true, and Cancel
 * closes without touching the original.
 */
using System.Threading.Tasks;
using ReactiveUI;
using Vigil.Avalonia;
using Vigil.Avalonia.ViewModels;
using Vigil.Localization;
using ZentaDex.Settings.Configuration.ServerSettings;

namespace ZentaDex.Settings.UI.ViewModels
{
    /// <summary>
    /// Edits the inactivity log off settings on a clone, so Cancel leaves the caller's settings
    /// untouched; the caller reads Settings after OK.
    /// </summary>
    public class InactivityLogOffWindowViewModel : ViewModelBase
    {
        public VigilInactivityLogOffSettings Settings { get; private set; }

        public InactivityLogOffWindowViewModel(VigilInactivityLogOffSettings settings)
        {
            Settings = settings.Clone();
        }

        public int Timeout
        {
            get => Settings.Timeout;
            set => Settings.Timeout = value;
        }

        public bool RelogonEnabled
        {
            get => Settings.RelogonEnabled;
            set
            {
                Settings.RelogonEnabled = value;
                // Raised so bindings that depend on this check box refresh; the other setters here
                // raise no change.
                this.RaisePropertyChanged(nameof(RelogonEnabled));
            }
        }

        public string Username
        {
            get => Settings.RelogonUsername;
            // Null from a cleared text box is stored as empty, so Validate can call Trim without a
            // null check.
            set => Settings.RelogonUsername = value ?? "";
        }

        public string Password
        {
            get => Settings.RelogonPassword;
            set => Settings.RelogonPassword = value ?? "";
        }

        /// <summary>Re-log on needs a user name to log on with.</summary>
        private async Task<bool> Validate()
        {
            // The trim writes back through the setter, and RefreshUI shows the trimmed text even
            // when validation then fails.
            Username = Username.Trim();
            RefreshUI(nameof(Username));
            if (RelogonEnabled && Username.Length == 0)
            {
                await Prompt(VigilLocalization.GetString("IDS_ENTER_USERNAME", "Please enter a username."), null, VigilMessageBox.Icon.Warning, VigilMessageBox.Buttons.OK);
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
