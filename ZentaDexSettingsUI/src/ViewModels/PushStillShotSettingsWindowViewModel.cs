using Vigil.Avalonia.ViewModels;
using Vigil.Avalonia;
using ReactiveUI;
using System.Reactive.Linq;
using ZentaDex.Settings.Support;
using ZentaDex.Settings.Configuration;
using System.Collections.Generic;
using System;
using System.Threading;
using ZentaDex.Net;
using Vigil.Localization;

namespace ZentaDex.Settings.UI.ViewModels
{
    public class PushStillShotSettingsWindowViewModel : ViewModelBase
    {        
        /// <summary>
        /// AppendTimestamp reads and writes only this field, so this flag is kept apart from
        /// Settings.
        /// </summary>
        bool appendTimestamp;        
        readonly ZentaDexService serverService;
        public VigilPushStillShotSettings Settings { get; private set; }
        readonly List<ComboItem> ftpTypeItems = new();
        public bool IsNotLinux = true;

        public PushStillShotSettingsWindowViewModel(VigilPushStillShotSettings settings, bool appendTimestamp, bool updateFrequencyAvailable, bool appendTimestampAvailable, ZentaDexService serverService)
        {
            Settings = settings.Clone();
            if (string.IsNullOrWhiteSpace(Settings.Path))
                Settings.Path = "ftp://";
            this.appendTimestamp = appendTimestamp;
            UpdateFrequencyAvailable = updateFrequencyAvailable;
            AppendTimestampAvailable = appendTimestampAvailable;
            this.serverService = serverService;
            IsNotLinux = !this.serverService.IsLinux;
            // The ID values 0, 1 and 2 match the codes TypeIndex returns and accepts.
            ftpTypeItems.Add(new ComboItem { Name = VigilLocalization.GetString("IDS_FTP_LOCATION", "FTP Location (ftp://)"), ID = 0 });
            ftpTypeItems.Add(new ComboItem { Name = VigilLocalization.GetString("IDS_LOCAL_DRIVE", "Local Drive"), ID = 1 });
            if (IsNotLinux)
            {
                ftpTypeItems.Add(new ComboItem { Name = VigilLocalization.GetString("IDS_WINDOWS_NETWORK_SHARE", "Windows Network Share (\\\\)"),  ID = 2 });
            }
        }
        public List<ComboItem> FtpTypeItems => ftpTypeItems;
        public int TypeIndex
        {
            get
            {
                if (Settings.Path.ToLower().StartsWith("ftp://")) return 0;
                else if (Settings.Path.StartsWith(@"\\")) return 2;
                else return 1;
            }
            set
            {
                string tmp;
                if (Settings.Path.ToLower().StartsWith("ftp://"))
                    tmp = (string)Settings.Path.Substring("ftp://".Length).Clone();
                else if (Settings.Path.StartsWith(@"\\"))
                    tmp = (string)Settings.Path.Substring(@"\\".Length).Clone();
                else
                    tmp = (string)Settings.Path.Clone();

                var trim_characters = new char[] { '/' };
                if (value == 0)
                {
                    tmp = tmp.TrimStart(trim_characters);
                    Settings.Path = @"ftp://" + tmp;
                }
                else if (value == 1)
                {
                    Settings.Path = tmp;
                }
                else
                {
                    tmp = tmp.TrimStart(trim_characters);
                    Settings.Path = @"\\" + tmp;
                }
                RefreshUI(nameof(Path));
                RefreshUI(nameof(FTPEnabled));
                RefreshUI(nameof(IsAuthAvailable));
            }
        }
        public string Path
        {
            get => Settings.Path;
            set
            {
                // Path changes can switch the type, so the type index, the FTP flag and the auth
                // flag are refreshed.
                Settings.Path = value.Trim();
                RefreshUI(nameof(TypeIndex));
                RefreshUI(nameof(FTPEnabled));
                RefreshUI(nameof(IsAuthAvailable));
            }
        }
        public bool FTPEnabled => Settings.Path.ToLower().StartsWith("ftp://");
        /// <summary>
        /// Credentials apply to FTP and share paths, not to local drives.
        /// </summary>
        public bool IsAuthAvailable => FTPEnabled || Path.StartsWith(@"\\");
        public string Username
        {
            get => Settings.Username;
            // The username is trimmed while the password is stored exactly, so its leading or
            // trailing spaces stay part of it.
            set => Settings.Username = value.Trim();
        }
        public string Password
        {
            get => Settings.Password;
            set => Settings.Password = value;
        }
        public int FTPTimeout
        {
            get => Settings.FTPTimeout;
            set => Settings.FTPTimeout = value;
        }
        public int UpdateFrequency
        {
            // Interval is kept in milliseconds and shown in whole seconds; integer division drops
            // the rest, so 2500 shows as 2 and setting 2 writes 2000.
            get => Settings.Interval / 1000;
            set => Settings.Interval = value * 1000;
        }
        public bool OverlayText
        {
            get => Settings.OverlayText;
            set => Settings.OverlayText = value;
        }
        public bool AppendTimestamp
        {
            get => appendTimestamp;
            set => appendTimestamp = value;
        }
        public bool UpdateFrequencyAvailable
        {
            get;
            set;
        }
        public bool AppendTimestampAvailable
        {
            get;
            set;
        }
        public async void OnTest()
        {
            ShowBusy(VigilLocalization.GetString("IDS_TESTING_CONNECTION", "Testing Connection", false, true), null);
            // The test uses the values currently being edited, so it can run before OK is pressed.
            var result = await serverService.TestServerPushSettings(
                Path,
                Username,
                Password,
                FTPTimeout);
            CloseBusy();
            if (result.Success)
            {
                await Prompt(VigilLocalization.GetString("IDS_MSG_DVR_CONNECT_SUCCESS", "The connection has been successfully tested."));
            }
            else
            {
                // An "interrupted" error, in any letter case, gets the timeout message; any other
                // non-blank error is appended after the generic text and a blank line.
                if (result.Error.ToLower() == "interrupted")
                    await Prompt(VigilLocalization.GetString("IDS_SERVER_PUSH_FTP_FAIL_TIMEOUT", "Connection Failed. Check your Path and FTP Timeout settings and also ensure that the FTP Server is online and is not blocked by a firewall."), icon: VigilMessageBox.Icon.Error);
                else if (!string.IsNullOrWhiteSpace(result.Error))
                    await Prompt(VigilLocalization.GetString("IDS_CONNECTION_FAILED", "Connection Failed", true) + Environment.NewLine + Environment.NewLine + result.Error, icon: VigilMessageBox.Icon.Error);
                else
                    await Prompt(VigilLocalization.GetString("IDS_CONNECTION_FAILED", "Connection Failed") + ".", icon: VigilMessageBox.Icon.Error);
            }
        }
        /// <summary>
        /// Path and the other values are accepted as entered; nothing is checked here.
        /// </summary>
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

    /// <summary>
    /// ID carries the type code used by TypeIndex, and ToString returns Name for list display.
    /// </summary>
    public class ComboItem
    {
        public int ID { get; set; }
        public string Name { get; set; } = "";
        public override string ToString() => Name;

    }
}
