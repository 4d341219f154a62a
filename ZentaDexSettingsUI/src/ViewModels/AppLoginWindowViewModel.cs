/*
 * Backs a login dialog that collects either a direct IP address and port or a VIGIL Connect alias,
 * plus a user name and password. OnOK runs Validate, which trims the inputs, checks the required
 * fields, resolves the alias to a host, then checks the login, the server version and the settings
 * permission. At the first failure it shows a prompt and returns false. On success the resolved
 * host and port are written back and the dialog closes with OK set.
 */
using ReactiveUI;
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Threading.Tasks;
using Vigil.Avalonia;
using Vigil.Avalonia.ViewModels;
using Vigil.Localization;
using ZentaDex.Net;
using ZentaDex.Settings.Support;

namespace ZentaDex.Settings.UI.ViewModels
{
    public class AppLoginWindowViewModel : ViewModelBase
    {
        private string ipAddress = "127.0.0.1";
        private int port = 22801;
        private string username = "";
        private string password = "";
        private bool useVigilConnect = false;
        private string vigilConnectAlias = "";

        /// <summary>
        /// Each await Prompt blocks until the message is dismissed before false is returned. The
        /// password is checked for emptiness but not trimmed.
        /// </summary>
        private async Task<bool> Validate()
        {
            // Trims through the properties, so the bound fields show the trimmed text and later
            // checks see it.
            VigilConnectAlias = VigilConnectAlias.Trim();
            IPAddress = IPAddress.Trim();
            Username = Username.Trim();

            if (UseVigilConnect && string.IsNullOrEmpty(VigilConnectAlias))
            {
                await Prompt(VigilLocalization.GetString("IDS_ENTER_VIGIL_CONNECT_ALIAS", "Please enter a VIGIL Connect Alias.", false, false, false, false));
                return false;
            }
            else if (!UseVigilConnect && string.IsNullOrEmpty(IPAddress))
            {
                await Prompt(VigilLocalization.GetString("IDS_ENTER_IP_ADDRESS", "Please enter an IP address.", false, false, false, false));
                return false;
            }
            if (string.IsNullOrEmpty(Username))
            {
                await Prompt(VigilLocalization.GetString("IDS_ENTER_USER_NAME", "Please enter a user name.", false, false, false, false));
                return false;
            }
            if (string.IsNullOrEmpty(Password))
            {
                await Prompt(VigilLocalization.GetString("IDS_ENTER_PASSWORD", "Please enter a password.", false, false, false, false));
                return false;
            }

            ZentaDexService server;
            if (UseVigilConnect)
            {
                ShowBusy(VigilLocalization.GetString("IDS_CHECKING_VIGIL_CONNECT_ALIAS", "Checking VIGIL Connect Alias", false, true, false, false));
                ZentaDex.Net.VigilConnect.GetVigilConnectInfoResult info = new ZentaDex.Net.VigilConnect.GetVigilConnectInfoResult();
                // Any exception from the lookup is swallowed; info keeps its default values, so
                // the empty-IP check below reports the alias as not found.
                try
                {
                    info = await ZentaDex.Net.VigilConnect.GetVigilConnectInfo(VigilConnectAlias, Username, "VSMU");
                }
                catch { }
                CloseBusy();
                if (string.IsNullOrEmpty(info.IP))
                {
                    await Prompt(VigilLocalization.GetString("IDS_FAIL_FIND_ZENTADEX_WITH_ALIAS", "Failed to find a ZentaDex with the specified VIGIL Connect Alias.", false, false, false, false), null, VigilMessageBox.Icon.Hand, VigilMessageBox.Buttons.OK);
                    return false;
                }

                server = new ZentaDexService { Host = info.IP, Port = info.DataPort };
            }
            else
            {
                server = new ZentaDexService { Host = IPAddress, Port = Port };
            }

            ShowBusy(VigilLocalization.GetString("IDS_CONNECTINGTOREMOTE", "Connecting", false, true, false, false));
            // LoggedOn is three-valued: null means the server could not be reached, false means
            // rejected credentials or a locked user, and true goes on to the version and
            // permission checks.
            ZentaDexService.CheckLoginResult result = await server.CheckLogin(username, password);
            CloseBusy();

            // An empty key after the checks below means success. Otherwise it selects the
            // localized message, its default text and the icon for the single failure prompt.
            String strString = "";
            String defaultString = "";
            VigilMessageBox.Icon icon = VigilMessageBox.Icon.Hand;
            if (result.LoggedOn == null)
            {
                strString = "IDS_FAIL_CONNECT_VIGIL_TRY_AGAIN";
                defaultString = "Failed to connect to ZentaDex. Please check connection details and try again.";
                icon = VigilMessageBox.Icon.Hand;
            }
            else if (result.LoggedOn == false) 
            {
                strString = result.UserLocked ? "IDS_USER_LOCKED" : "IDS_LOGIN_FAILED_TRY_AGAIN";
                defaultString = result.UserLocked ? "Maximum login attempts exceeded. Please wait 1 hour before attempting to login again." : "Login failed. The User Name or Password is incorrect.";
                icon = VigilMessageBox.Icon.Stop;
            }
            else if (new VigilVersion(result.ServerVersion).CompareTo(Global.MINIMUM_SUPPORTED_SERVER_VERSION) < 0)
            {
                strString = "IDS_ZENTADEX_NOT_SUPPORT_APP";
                defaultString = "This ZentaDex does not support this application.";
                icon = VigilMessageBox.Icon.Hand;
            }
            else
            {
                // Logging in is not enough: the user's group, admin flag and permissions must
                // allow changing settings.
                SettingsUser user = new SettingsUser(username, result.GroupName, result.IsAdmin, result.Perms);
                if (!user.CanChangeSettings)
                {
                    strString = "IDS_USER_NO_PERM_CHANGE_SETTINGS";
                    defaultString = "This user does not have permission to change settings.";
                    icon = VigilMessageBox.Icon.Stop;
                }
            }

            if (!string.IsNullOrEmpty(strString))
            {
                await Prompt(VigilLocalization.GetString(strString, defaultString, false, false, false, false), null, icon, VigilMessageBox.Buttons.OK);
                return false;
            }

            // In alias mode this replaces the entered address and port with the ones the alias
            // resolved to, so callers read the actual endpoint.
            IPAddress = server.Host;
            Port = server.Port;
            return true;
        }

        public AppLoginWindowViewModel()
        {
        }

        public bool LocalLogin { get; set; } = false;

        /// <summary>
        /// Derived from UseVigilConnect and LocalLogin, so the UseVigilConnect setter raises its
        /// change notification by hand.
        /// </summary>
        public bool IPAddressAvailable => !UseVigilConnect && !LocalLogin;

        public bool UseVigilConnect {
            // Local login forces direct mode whatever the stored flag, which also hides the alias
            // field.
            get => useVigilConnect && !LocalLogin;
            set
            {
                this.RaiseAndSetIfChanged(ref useVigilConnect, value);
                RefreshUI(nameof(IPAddressAvailable));
            }
        }

        public string VigilConnectAlias {
            get => vigilConnectAlias;
            set => this.RaiseAndSetIfChanged(ref vigilConnectAlias, value);
        }

        public string IPAddress {
            get => ipAddress;
            set => this.RaiseAndSetIfChanged(ref ipAddress, value);
        }

        public int Port {
            get => port;
            set => this.RaiseAndSetIfChanged(ref port, value);
        }

        public string Username {
            get => username;
            set => this.RaiseAndSetIfChanged(ref username, value);
        }

        public string Password {
            get => password;
            set => this.RaiseAndSetIfChanged(ref password, value);
        }

        /// <summary>
        /// OK is set only when every check in Validate passes; on failure the dialog stays open for
        /// another attempt.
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
