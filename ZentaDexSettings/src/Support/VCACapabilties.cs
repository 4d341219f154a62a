using System.Collections.Generic;

namespace ZentaDex.Settings.Support
{
    /// <summary>
    /// Whole VCA state; the snake_case member names follow the JSON field names.
    /// </summary>
    public class VCACapabilties
    {
        public VCASettings settings { get; set; } = new VCASettings();
        /// <summary>
        /// A bare object, so deserialized data comes back as a JsonElement, not a typed model.
        /// </summary>
        public object user_data { get; set; } = new object();
        public VCAHardware hardware { get; set; } = new VCAHardware();
        public VCALicenses licenses { get; set; } = new VCALicenses();
        /// <summary>
        /// Dictionaries with int keys are written with the numbers as JSON property-name strings.
        /// </summary>
        public Dictionary<int, VCAElement> elements { get; set; } = new Dictionary<int, VCAElement>();
        public Dictionary<int, VCAChannel> channels { get; set; } = new Dictionary<int, VCAChannel>();
        /// <summary>
        /// Zones and observables use long keys, unlike elements and channels.
        /// </summary>
        public Dictionary<long, VCAZone> zones { get; set; } = new Dictionary<long, VCAZone>();
        public Dictionary<long, VCAObservable> observables { get; set; } = new Dictionary<long, VCAObservable>();
        public VCAEngineConfig engineConfig { get; set; } = new VCAEngineConfig();
    }

    public class VCASettings
    {
        public string display_units { get; set; } = "";
        public int rtsp_port { get; set; } // So we don't need to check both entries
        public VCANetwork network { get; set; } = new VCANetwork();
    }
    public class VCAHardware
    {
        public string guid { get; set; } = ""; // GUID unique CSD identifier... (Checks CSD license key hardware match)
    }
    public class VCALicenses
    {
        /// <summary>
        /// Licences keyed by a string name.
        /// </summary>
        public Dictionary<string, VCALicense> vca { get; set; } = new Dictionary<string, VCALicense>();
        public VCADaemonLicense daemon { get; set; } = new VCADaemonLicense();
    }

    public class VCALicense
    {
        public int code { get; set; }
        public string license { get; set; } = "";
        public string token { get; set; } = ""; // Generated Trial key
        public string name { get; set; } = "";
        /// <summary>
        /// channels is the allowed total and used_channels the current count, so the free count is
        /// channels minus used_channels.
        /// </summary>
        public int channels { get; set; } // How many channels this license allows
        public int used_channels { get; set; } // How many channels are currently in use by VCA
        public int zones { get; set; } // Max zones
        public int rules { get; set; } // Max rules
        public int counters { get; set; } // Max counters
        public string[] features { get; set; } = new string[] { };
        public bool evaluation { get; set; }
        public bool expired { get; set; }
        public int days_remaining { get; set; }
        public bool suspended { get; set; }
        public int priority { get; set; }
    }

    public class VCADaemonLicense
    {
        public string address { get; set; } = "";
        public string status { get; set; } = "";
    }
    public class VCAElement
    {
        public int host_id { get; set; } // CSD specific ID
        public string typename { get; set; } = ""; // Raw CPP classname
        public string name { get; set; } = ""; // Human readable name (customized in our settings)
    }
}
