/*
 * Plain settings data at operating-system level: remote access and DHCP server switches, a list of
 * network interface settings, two time sources (NTP and a network time server), time zone and
 * daylight saving.
 */
using System.Collections.Generic;

namespace ZentaDex.Settings.Configuration.OS
{
    public class VigilOSSettingsRoot : VigilSettingsBase<VigilOSSettingsRoot>
    {
        public bool IsRDPServerEnabled { get; set; }
        public bool IsSSHServerEnabled { get; set; }
        public bool IsDHCPServerEnabled { get; set; }
        public bool IsDHCPServerEnabledByDefault { get; set; }
        public bool DHCPFactoryConfig { get; set; }
        public bool DHCPClearLeases { get; set; }
        public List<NetworkInterface> NetworkInterfaceSettings { get; set; } = new List<NetworkInterface>();
        public bool NTPTimeSyncEnabled { get; set; }
        /// <summary>
        /// ZentaDexSettingsRoot declares time sync properties with the same names but different
        /// defaults (an empty server and an interval of 0). Which class is read therefore matters.
        /// Here the server defaults to time.nist.gov and the interval to 24.
        /// </summary>
        public string NTPServer { get; set; } = "time.nist.gov";
        public int NTPSyncInterval { get; set; } = 24;
        public int NTPSyncHour { get; set; }
        public int NTPSyncMinute { get; set; } = 0;
        public bool NetTimeSyncEnabled { get; set; }
        public string NetTimeServer { get; set; } = "";
        public int NetTimeSyncTime { get; set; }
        public string TimeZoneID { get; set; } = "";
        public bool AutoDaylightSavingEnabled { get; set; }
    }
}
