/*
 * Collects an output notification's URL, optional credentials, timeout and interval for a dialog.
 * OnOK runs Validate first, and the dialog closes as accepted only when validation passes;
 * OnCancel closes without setting OK.
 */
using System.Threading.Tasks;
using ReactiveUI;
using Vigil.Avalonia;
using Vigil.Avalonia.ViewModels;
using Vigil.Localization;

namespace ZentaDex.Settings.UI.ViewModels
{
    public class OutputNotifySettingsWindowViewModel : ViewModelBase
    {
        #region Properties

        public string URL { get; set; } = "";
        public string Username { get; set; } = "";
        public string Password { get; set; } = "";
        /// <summary>
        /// Both Timeout and Interval start at 5 and are not checked by Validate.
        /// </summary>
        public int Timeout { get; set; } = 5;
        public int Interval { get; set; } = 5;

        private bool requiresAuth = false;
        public bool RequiresAuth
        {
            get => requiresAuth;
            set
            {
                this.RaiseAndSetIfChanged(ref requiresAuth, value);
            }
        }

        #endregion

        #region Methods

        private async Task<bool> Validate()
        {
            // The URL and username are trimmed before the checks, so input of only spaces counts
            // as empty. The password is kept exactly as typed.
            URL = URL.Trim();
            Username = Username.Trim();

            // Refreshes the view so that it shows the trimmed text.
            RefreshUI();

            if (string.IsNullOrEmpty(URL))
            {
                await Prompt(VigilLocalization.GetString("IDS_PLEASE_ENTER_URL", "Please enter a URL."));
                return false;
            }

            // A username is needed only when authentication is on; the password is never required.
            if (requiresAuth && string.IsNullOrEmpty(Username))
            {
                await Prompt(VigilLocalization.GetString("IDS_ENTER_USERNAME", "Please enter a username."));
                return false;
            }

            return true;
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Async void, because it is an event handler; a failed check shows its prompt and leaves
        /// the dialog open.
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
        #endregion
    }
}
