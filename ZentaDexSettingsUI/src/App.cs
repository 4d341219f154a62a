/*
 * Starts the desktop app by reading connection details from command-line option/value pairs. If
 * the IP, username or password is still missing, it falls back to saved settings and a login
 * window. When all three are given, or once the login window closes with OK, LoadSettings shows a
 * busy window, checks the login and fetches settings, capabilities and the last change time. On
 * success the settings window becomes the main window; otherwise a localized message box names the
 * first check that failed. The desktop MainWindow is reassigned at each stage, and the login path
 * writes the chosen server back to AppSettings.
 */
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using Vigil.Avalonia;
using Vigil.Localization;
using ZentaDex.Settings.Capabilities;
using ZentaDex.Settings.Configuration;
using ZentaDex.Settings.Support;
using ZentaDex.Settings.UI.Crypto;
using ZentaDex.Settings.UI.ViewModels;
using ZentaDex.Settings.UI.Views;

namespace ZentaDex.Settings.UI;

public class App : Application
{
    public override void Initialize()
    {
        AvaloniaXamlLoader.Load(this);
    }

    public override void OnFrameworkInitializationCompleted()
    {
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            // Parse command line arguments
            var queue = desktop.Args != null ? new Queue<string>(desktop.Args) : new Queue<string>();
            // Empty strings and port 0 mean "not given"; later checks replace them with saved
            // settings or the default port.
            var ip = "";
            var port = 0;
            var username = "";
            var password = "";
            var langLoaded = false;
            var localLogin = false;

            while (queue.Count > 0)
            {
                // Option names are matched without regard to case, but values keep their case.
                var currentArg = queue.Dequeue().ToLower();

                // Arguments are read in pairs, so a final option with no value is dropped. An
                // unknown option still takes the next token as its value, so "--foo --ip x" reads
                // "--ip" as the value of "--foo" and never sets ip.
                if (!queue.TryDequeue(out var nextArg))
                    break;

                switch (currentArg)
                {
                    case "--ip":
                        // Every "[U]" in the value is replaced with "[T]".
                        ip = (nextArg ?? "").Replace("[U]", "[T]") ?? "";
                        // Only these two exact strings count as local, and a local login is never
                        // given the saved username below.
                        localLogin = ip == "127.0.0.1" || ip == "localhost";
                        break;
                    case "--port":
                        // A non-numeric value leaves port at 0, because TryParse writes 0 on
                        // failure, and the range check below then changes it to 22801.
                        int.TryParse(nextArg, out port);
                        break;
                    case "--username":
                        username = nextArg;
                        break;
                    case "--password":
                        password = nextArg;
                        break;
                    case "--encryptedpassword":
                        // Whichever of --password and --encryptedpassword comes last sets the
                        // password.
                        password = VigilCrypto.CSIDecrypt(nextArg);
                        break;
                    case "--language":
                        VigilLocalization.LoadLanguage(nextArg);
                        // Marks the language as set so the saved language is not loaded over it.
                        langLoaded = true;
                        break;
                }
            }

            if (!langLoaded)
                VigilLocalization.LoadSavedLanguage();

            // Out-of-range ports become 22801, the same value as the AppSettings default, for
            // example --port 70000 or a missing --port.
            if (port <= 0 || port > 65535)
                port = 22801;

            // Any missing credential opens the login window, prefilled with what is known; only a
            // full set of ip, username and password logs in directly.
            if (string.IsNullOrEmpty(ip) || string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
            {
                var settings = AppSettings.Load();
                if (string.IsNullOrEmpty(ip))
                {
                    ip = settings.LastServerIPAddress;
                    // The saved port comes with the saved IP and overwrites any --port given on
                    // the command line.
                    port = settings.LastServerPort;
                }
                if (string.IsNullOrEmpty(username) && !localLogin)
                    username = settings.LastServerUsername;

                var loginVM = new AppLoginWindowViewModel()
                {
                    LocalLogin = localLogin,
                    UseVigilConnect = !string.IsNullOrEmpty(settings.LastServerVigilConnectAlias),
                    VigilConnectAlias = settings.LastServerVigilConnectAlias,
                    IPAddress = ip,
                    Port = port,
                    Username = username,
                    Password = password,
                };

                var loginWindow = new AppLoginWindowView()
                {
                    WindowStartupLocation = Avalonia.Controls.WindowStartupLocation.CenterScreen,
                    DataContext = loginVM
                };
                // The view model gets the window as its UIService, and the Closing handler
                // continues the flow once the window shuts.
                loginVM.UIService = loginWindow;
                desktop.MainWindow = loginWindow;
                // Runs for both confirm and cancel; LoginWindow_Closing acts only when the view
                // model's OK flag is set.
                loginWindow.Closing += LoginWindow_Closing;
            }
            else
            {
                // The direct path passes an empty alias, so it never uses VigilConnect.
                LoadSettings("", ip, port, username, password);
            }
        }

        base.OnFrameworkInitializationCompleted();
    }

    /// <summary>
    /// Starts LoadSettings with the entered details when OK is set, then saves them as the
    /// last-used server. The close is never cancelled, so the login window goes away either way.
    /// </summary>
    private void LoginWindow_Closing(object? sender, System.ComponentModel.CancelEventArgs e)
    {
        var window = sender as AppLoginWindowView;
        if (window == null)
            return;

        var loginVM = window.DataContext as AppLoginWindowViewModel;
        if (loginVM != null && loginVM.OK)
        {
            var alias = loginVM.UseVigilConnect ? loginVM.VigilConnectAlias : "";
            LoadSettings(alias, loginVM.IPAddress, loginVM.Port, loginVM.Username, loginVM.Password);

            // Settings are reloaded from disk so the other stored fields keep their saved values
            // when written back; the password is never saved.
            var settings = AppSettings.Load();
            settings.LastServerVigilConnectAlias = loginVM.UseVigilConnect ? loginVM.VigilConnectAlias : "";
            // With VigilConnect only the alias is kept: the IP is cleared and the port reset to
            // the default 22801. Without it the alias is cleared and the IP and port are kept.
            settings.LastServerIPAddress = loginVM.UseVigilConnect ? "" : loginVM.IPAddress;
            settings.LastServerPort = loginVM.UseVigilConnect ? new AppSettings().LastServerPort : loginVM.Port;
            settings.LastServerUsername = loginVM.Username;
            settings.Save();
        }
    }

    /// <summary>
    /// As async void it cannot be awaited, so callers go on at once. It shows a busy window, logs
    /// in, and replaces the main window with the settings window or an error box.
    /// </summary>
    private async void LoadSettings(string alias, string ip, int port, string username, string password)
    {
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            var busyWindow = new Vigil.Avalonia.Views.BusyWindowView()
            {
                WindowStartupLocation = Avalonia.Controls.WindowStartupLocation.CenterScreen,
                DataContext = new Vigil.Avalonia.ViewModels.BusyWindowViewModel()
                {
                    Text = VigilLocalization.GetString("IDS_LOADING", "Loading", false, true, false, false) ?? ""
                }
            };
            busyWindow.Show();
            // The busy window is made MainWindow before any network call, and it is closed at the
            // end only after a result window has replaced it.
            desktop.MainWindow = busyWindow;

            var server = new ZentaDexService() { VigilConnectAlias = alias, Host = ip, Port = port, Username = username, Password = password };
            var checkLogin = await server.CheckLogin(username, password);
            var settingsLoaded = false;

            VigilConfigurationRoot? settings = null;
            ZentaDexCaps? caps = null;
            var changeTime = "";

            var settingsUser = new SettingsUser(username, checkLogin.GroupName, checkLogin.IsAdmin, checkLogin.Perms);
            // The server version must be at least Global.MINIMUM_SUPPORTED_SERVER_VERSION under
            // VigilVersion ordering.
            var vsmuSupported = new VigilVersion(checkLogin.ServerVersion).CompareTo(Global.MINIMUM_SUPPORTED_SERVER_VERSION) >= 0;
            // LoggedOn is a nullable bool: null means no connection, false a rejected login and
            // true success. Settings are fetched only when the login succeeded, the version is
            // supported and the user may change settings.
            if (checkLogin.LoggedOn == true && vsmuSupported && settingsUser.CanChangeSettings)
            {
                var r = await server.GetSettings();
                settings = r.Settings;
                caps = r.Caps;
                changeTime = (await server.GetSettingsChangeTime()).ChangeTime;
                // All three results are needed; a null settings or caps, or an empty change time,
                // falls through to the generic load-failure message below.
                if (settings != null && caps != null && !string.IsNullOrEmpty(changeTime))
                {
                    server.IsLinux = checkLogin.IsLinux;
                    // IsLocal is true when any local network interface's physical address string,
                    // lowercased, equals the capability serial number lowercased.
                    server.IsLocal = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces().Any(i => i.GetPhysicalAddress().ToString().ToLower() == caps.SerialNumber.ToLower());
                    var settingsWindow = new SettingsWindowView();
                    var settingsVM = new SettingsWindowViewModel(server, settings, caps, settingsUser)
                    {
                        UIService = settingsWindow,
                        LastSettingsChangeTime = changeTime
                    };
                    settingsWindow.DataContext = settingsVM;
                    // Loaded is set only after the view model is bound to the window.
                    settingsVM.Loaded = true;
                    settingsWindow.Show();
                    desktop.MainWindow = settingsWindow;
                    settingsLoaded = true;
                }
            }
            // Conditions are tested in the same order as the gate above, so the first failure
            // picks the message: no connection, bad or locked login, unsupported server, missing
            // permission, then failed fetch.
            if (!settingsLoaded)
            {
                string message, caption;
                Vigil.Avalonia.VigilMessageBox.Icon icon;
                if (!checkLogin.LoggedOn.HasValue)
                {
                    // message is the localization key and caption its fallback text; both go to
                    // GetString below as the box's body, and IDS_ERRORCAPTION supplies the title.
                    message = "IDS_FAIL_CONNECT_VIGIL_TRY_AGAIN";
                    caption = "Failed to connect to ZentaDex. Please check connection details and try again.";
                    icon = Vigil.Avalonia.VigilMessageBox.Icon.Error;
                }
                else if (!checkLogin.LoggedOn.Value)
                {
                    message = checkLogin.UserLocked ? "IDS_USER_LOCKED" : "IDS_LOGIN_FAILED_TRY_AGAIN";
                    caption = checkLogin.UserLocked ? "Maximum login attempts exceeded. Please wait 1 hour before attempting to login again." : "Login failed. The User Name or Password is incorrect.";
                    icon = Vigil.Avalonia.VigilMessageBox.Icon.Warning;
                }
                else if (!vsmuSupported)
                {
                    message = "IDS_ZENTADEX_NOT_SUPPORT_APP";
                    caption = "This ZentaDex does not support this application.";
                    icon = Vigil.Avalonia.VigilMessageBox.Icon.Error;
                }
                else if (!settingsUser.CanChangeSettings)
                {
                    message = "IDS_USER_NO_PERM_CHANGE_SETTINGS";
                    caption = "This user does not have permission to change settings.";
                    icon = Vigil.Avalonia.VigilMessageBox.Icon.Warning;
                }
                else
                {
                    message = "IDS_FAIL_LOAD_SETTINGS_FROM_SERVER";
                    caption = "Failed to load settings from server.";
                    icon = Vigil.Avalonia.VigilMessageBox.Icon.Error;
                }
                var msgbox = new Vigil.Avalonia.ViewModels.MessageBoxWindowViewModel(VigilLocalization.GetString(message, caption), VigilLocalization.GetString("IDS_ERRORCAPTION", "Error"), icon, Vigil.Avalonia.VigilMessageBox.Buttons.OK);
                var msgboxView = new Vigil.Avalonia.Views.MessageBoxWindowView() { DataContext = msgbox, WindowStartupLocation = Avalonia.Controls.WindowStartupLocation.CenterScreen };
                msgbox.UIService = msgboxView;
                msgboxView.Show();
                desktop.MainWindow = msgboxView;
            }

            // Closed last, after the settings window or the message box has been shown and made
            // MainWindow.
            busyWindow.Close();
        }
    }
}
