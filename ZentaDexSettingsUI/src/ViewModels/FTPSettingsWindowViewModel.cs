/*
 * Holds FTP connection fields edited in a dialog, and closes the dialog with OK set only when the
 * address is non-empty after trimming. The other fields are plain properties with defaults of port
 * 21 and timeout 30, and none of them is checked here.
 */
using ReactiveUI;
using System.Threading.Tasks;
using Vigil.Avalonia;
using Vigil.Avalonia.ViewModels;
using Vigil.Localization;

namespace ZentaDex.Settings.UI.ViewModels
{
    public class FTPSettingsWindowViewModel : ViewModelBase
    {
        private string address = "";
        public int Port { get; set; } = 21;
        public string Username { get; set; } = "";
        public string Password { get; set; } = "";
        public string Path { get; set; } = "";
        public int Timeout { get; set; } = 30;

        public string Address
        {
            get
            {
                return address;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref address, value);
            }
        }

        public bool UseSSL { get; set; } = false;

        private async Task<bool> Validate()
        {
            // Assigning through Address rather than the field raises change notification, so the
            // bound box shows the trimmed text. An address made only of spaces becomes empty and
            // fails the check.
            Address = address.Trim();
            if (string.IsNullOrEmpty(address))
            {
                await Prompt(VigilLocalization.GetString("IDS_INPUT_IP_DNS"), null, VigilMessageBox.Icon.Warning, VigilMessageBox.Buttons.Ok);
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
