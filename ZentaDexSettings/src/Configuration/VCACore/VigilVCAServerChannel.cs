/*
 * One mapping from a channel on a VCA server to a channel here, with its license details and
 * stream choice. The ID gets a fresh GUID string on each construction, while both channel numbers
 * start at -1 rather than 0.
 */
using System;
using ZentaDex.Settings.Support;

namespace ZentaDex.Settings.Configuration.VCACore
{
    public class VigilVCAServerChannel : VigilSettingsBase<VigilVCAServerChannel>
    {
        public string ID { get; set; } = Guid.NewGuid().ToString();
        public bool Enabled { get; set; } = true;
        public string VCAServerID { get; set; } = string.Empty;
        public int VCAChannel { get; set; } = -1;
        public int VigilChannel { get; set; } = -1;
        public bool UseMainStream { get; set; } = false;
        public int LicenseCode { get; set; } = 0;
        public string LicenseName { get; set; } = string.Empty;
    }
}
