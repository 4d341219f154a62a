/*
 * Defines the row and list item classes that the settings window's grids, lists and combo boxes
 * bind to. Most items hold a settings or capability object and expose some of its fields as
 * properties. Items with an Updated event raise it when their Enabled checkbox is set, so the
 * owner can react to a row being toggled. ToString overrides give the text a list shows for an
 * item, and two enums name the settings tabs and the recording mode choices.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.IO;
using Avalonia.Input.Platform;
using ReactiveUI;
using DynamicData;
using DynamicData.Binding;
using Vigil.Avalonia.ViewModels;
using ZentaDex.Settings.Capabilities;
using ZentaDex.Settings.Configuration;
using ZentaDex.Settings.Configuration.MediaDrives;
using ZentaDex.Settings.Configuration.EmailOverview;
using ZentaDex.Settings.Configuration.VCACore;
using ZentaDex.Settings.Configuration.OS;
using ZentaDex.Settings.Configuration.ServerSettings;
using ZentaDex.Settings.Support;
using Vigil.Localization;

namespace ZentaDex.Settings.UI.ViewModels
{
    public partial class SettingsWindowViewModel : ViewModelBase
    {
        #region Properties

        public partial class POSAlarmRelayItem
        {
            public string Name { get; set; } = "";
        }

        public class POSLocalInterfaceItem
        {
            public string Name { get; set; } = "";
            public string Address { get; set; } = "";

            /// <summary>
            /// A combo box or list showing this item displays only Name; Address is carried along
            /// for the code that uses the chosen item.
            /// </summary>
            public override string ToString()
            {
                return Name;
            }
        }

        public class EmailMasterListGridItem
        {
            public string Address { get; set; } = "";
        }

        /// <summary>
        /// The text columns are plain strings filled in by whoever builds the row, while Enabled
        /// reads and writes Settings directly, so ticking the row changes the recipient object
        /// itself.
        /// </summary>
        public class EmailRecipientGridItem
        {
            public string NotificationType { get; set; } = "";
            public string RecipientType { get; set; } = "";
            public string Address { get; set; } = "";
            public string Camera { get; set; } = "";
            public string DigitalInput { get; set; } = "";
            public string VPOSException { get; set; } = "";
            public string VPOSEventFlag { get; set; } = "";
            public string AnalyticRule { get; set; } = "";
            public bool IsFeatureEnabled { get; set; } = true;
            public VigilEmailRecipient Settings { get; set; } = new VigilEmailRecipient();

            /// <summary>
            /// Raised only by the Enabled setter, and only when the value really changes.
            /// </summary>
            public event EventHandler Updated;
            public bool Enabled
            {
                get { return Settings.Enabled; }
                set
                {
                    // The equality check stops a set to the same value from firing Updated, so
                    // rebinding a grid does not report false edits.
                    if (Settings.Enabled != value)
                    {
                        Settings.Enabled = value;
                        Updated?.Invoke(this, new EventArgs());
                    }
                }
            }
            /// <summary>
            /// Unlike the other strings here, TipInfo has no default and is null until assigned.
            /// </summary>
            public string TipInfo { get; set; }
        }

        public class DestinationGridItem
        {
            /// <summary>
            /// DriveInfo can be null, for example for a destination with no drive data, and both
            /// FreeSpace and Icon allow for that.
            /// </summary>
            public VigilDiskDriveCaps DriveInfo { get; set; }
            public string FreeSpace
            {
                get
                {
                    // A null DriveInfo or a size of zero gives an empty string, which also rules
                    // out dividing by zero. Example: 250 GiB free of 1000 GiB gives "25.00% " plus
                    // the localized free label, then ": 250.0 / 1000.0 GB".
                    if (DriveInfo?.DiskSizeBytes > 0)
                    {
                        // The cast to double comes before the multiply, so the percentage keeps
                        // its fractional part instead of being truncated by whole-number division.
                        var freePercent = (double)DriveInfo.DiskFreeBytes * 100 / DriveInfo.DiskSizeBytes;
                        // Sizes are divided by 1024 three times, so the figures labelled GB are
                        // binary gigabytes.
                        var freeGB = DriveInfo.DiskFreeBytes / 1024d / 1024d / 1024d;
                        var totalGB = DriveInfo.DiskSizeBytes / 1024d / 1024d / 1024d;

                        return $"{freePercent:F2}% {VigilLocalization.GetString("IDS_FREE_LBL")}: {freeGB:F1} / {totalGB:F1} GB";
                    }

                    return "";
                }
            }
            public string Icon
            {
                get
                {
                    // A path starting with two backslashes is a UNC share. Without this check a
                    // missing DriveInfo would fall through to the default case and show a hard
                    // disk icon.
                    if (DriveInfo == null && Destination.Path.StartsWith(@"\\"))
                    {
                        return "drive_network";
                    }

                    // When DriveInfo is null the switched value is null, which matches no case and
                    // takes the default.
                    switch (DriveInfo?.DriveType)
                    {
                        case System.IO.DriveType.Network:
                            return "drive_network";
                        case System.IO.DriveType.CDRom:
                            return "drive_optical";
                        default:
                            return "drive_hdd";
                    }
                }
            }
            public VigilDestination Destination { get; set; } = new VigilDestination();
        }

        public class NetworkInterfaceItem
        {
            /// <summary>
            /// Holds the interface, and every property below reads it live, so the row shows
            /// whatever the interface object currently holds.
            /// </summary>
            public NetworkInterfaceItem(NetworkInterface iface)
            {
                Interface = iface;
            }
            public NetworkInterface Interface { get; private set; }
            public string Name { get { return Interface.Name;} }
            public string Description { get { return Interface.Description;} }
            public bool DHCP { get { return Interface.DHCP;} }
            public bool Unmanaged { get { return Interface.Unmanaged;} }
            public string IPAddress { get { return Interface.IPAddress;} }
            public string SubnetMask { get { return Interface.SubnetMask;} }
            public string Gateway { get { return Interface.Gateway;} }
            public string PrimaryDNS { get { return Interface.PrimaryDNS;} }
            public string SecondaryDNS { get { return Interface.SecondaryDNS;} }
            public bool IsUP { get { return Interface.IsUP;} }
        }

        public class VigilTimeZoneItem
        {
            public VigilTimeZone TimeZone { get; private set; }

            /// <summary>
            /// ToString reads TimeZone.DisplayName, so list text depends on the wrapped zone.
            /// </summary>
            public VigilTimeZoneItem(VigilTimeZone timeZone)
            {
                TimeZone = timeZone;
            }

            public override string ToString()
            {
                return TimeZone.DisplayName;
            }
        }

        public class DIOAlarmChannelItem
        {
            public event EventHandler Updated;
            private bool enabled = false;
            public int Channel { get; set; }
            /// <summary>
            /// Unlike the other items, this setter raises Updated on every assignment, even when
            /// the value is unchanged.
            /// </summary>
            public bool Enabled { get => enabled; set { enabled = value; Updated?.Invoke(this, new EventArgs());} }
            public string Name { get; set; } = "";

        }

        public class SequenceMonitorItem
        {
            public VigilSequenceSettings Settings { get; set; } = new VigilSequenceSettings();
            public string Name { get; set; } = "";

            public override string ToString()
            {
                return Name;
            }
        }

        public class SequenceCameraItem
        {
            public int SequenceNum { get; set; } = 0;
            /// <summary>
            /// Dwell is read-only here; changing it means changing SequenceCam.
            /// </summary>
            public int Dwell { get { return SequenceCam.Dwell;} }
            public string CameraName { get; set; } = "";
            public VigilSequenceCamera SequenceCam { get; set; } = new VigilSequenceCamera();
        }

        public class ForcePortItem
        {
            public int Port { get; set; }
            public override string ToString()
            {
                // A port of zero or less is shown as the localized automatic choice instead of a
                // number.
                if (Port <= 0)
                    return VigilLocalization.GetString("IDS_AUTO");
                return Port.ToString();
            }
        }

        public class UserDataGridItem
        {
            public string Username { get; set; } = "";
            public string Groupname { get; set; } = "";
        }

        public class PermissionDataGridItem
        {
            public event EventHandler Updated;
            public bool Enabled
            {
                get => enabled;

                set
                {
                    // Updated fires only on a real change. ReadOnly is a separate flag and is not
                    // checked here, so it does not stop this setter.
                    if (enabled != value) { enabled = value; Updated?.Invoke(this, new EventArgs()); }
                }
            }
            bool enabled = false;
            public bool ReadOnly { get; set; } = false;
            public string Name { get; set; } = "";
            public VigilPermissionCaps Permission { get; set; } = new VigilPermissionCaps();
        }

        public class GroupItem
        {
            public string Name { get; set; } = "";
        }

        public class VCAServerItem
        {
            public event EventHandler Updated;
            /// <summary>
            /// Enabled writes through to VCAServer and raises Updated only on change; the other
            /// properties are read-only views of the same object.
            /// </summary>
            public bool Enabled { get => VCAServer.Enabled ; set { if (VCAServer.Enabled != value) {VCAServer.Enabled = value; Updated?.Invoke(this, new EventArgs());} } }
            public string Name { get => VCAServer.Name; }
            public string DeviceType { get => VCAServer.DeviceType; }
            public string IPAddress { get => VCAServer.IPAddress; }
            public int HTTPPort { get => VCAServer.HTTPPort; }
            public int RTSPPort { get => VCAServer.RTSPPort; }
            public string Version { get => VCAServer.Version; }
            public VigilVCAServer VCAServer { get; set; } = new VigilVCAServer();
        }

        public class VCAServerChannelItem
        {
            public event EventHandler Updated;
            public bool Enabled { get => VCAServerChannel.Enabled ; set { if (VCAServerChannel.Enabled != value) {VCAServerChannel.Enabled = value; Updated?.Invoke(this, new EventArgs());} } }
            public string VCAServer { get; set; } = string.Empty;
            /// <summary>
            /// A negative channel number is shown as "-" rather than as a number.
            /// </summary>
            public string VCAChannel { get => VCAServerChannel.VCAChannel < 0 ? "-" : VCAServerChannel.VCAChannel.ToString(); }
            /// <summary>
            /// The grid shows the channel counted from one, so a stored 0 appears as 1.
            /// </summary>
            public int VigilChannel { get => VCAServerChannel.VigilChannel + 1; }
            public string CameraName { get; set; } = string.Empty;
            public string RTSPUrl { get; set; } = string.Empty;
            public string AssignedLicense { get => VCAServerChannel.LicenseName; }
            public VigilVCAServerChannel VCAServerChannel { get; set; } = new VigilVCAServerChannel();
        }

        public enum SettingsTab
        {
            CameraSetup,
            ServerSettings,
            MediaDrives,
            Users,
            RelaysAlarms,
            Data,
            Audio,
            EmailOverview,
            OSSettings,
            VCACore
        }

        /// <summary>
        /// Members take the values 0 to 3 in declaration order, so reordering them changes the
        /// numbers they stand for.
        /// </summary>
        private enum RecordingModeIndex
        {
            Constant,
            Motion,
            Schedule,
            MotionAlarmOnly
        }
        #endregion


        
    }
}
