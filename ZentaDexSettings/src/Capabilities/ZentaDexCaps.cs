/*
 * Collects system capability data into one object: version and hardware identifiers, platform
 * flags, license data, integer-keyed capability tables for cameras, audio, I/O and analytics
 * devices, drive lists, POS and VPOS option tables, and assorted limits. ToJson and FromJson
 * convert the whole graph to and from JSON with System.Text.Json, so every public get/set property
 * travels in the payload, including the nested caps objects. Collections start empty rather than
 * null, so lookups on a new or partly filled instance need no null checks unless the JSON itself
 * holds null.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Buffers.Text;
using System.Globalization;

using ZentaDex.Settings.Support;
using ZentaDex.Settings.Support.Onvif;


namespace ZentaDex.Settings.Capabilities
{
    public class ZentaDexCaps
    {
        public string VigilClientVersion { get; set; } = "";
        /// <summary>
        /// Starts as an empty array, so a character check against it matches nothing until the
        /// array is filled.
        /// </summary>
        public char[] InvalidFileChars { get; set; } = new char[] { };

        public string ServerVersion { get; set; } = "";
        public string HardwareID { get; set; } = "";
        public string BoardRevisionID { get; set; } = "";
        public string FPGARevisionID { get; set; } = "";
        public bool IsWindows { get; set; }
        public bool IsLinux { get; set; }
        /// <summary>
        /// Has no initializer, so it holds the null character '\0' until it is set or read from
        /// JSON.
        /// </summary>
        public char DirectorySeparator { get; set; }
        public int BoardTypeID { get; set; }
        public int HikHardwareCodec { get; set; }
        public int Hik43xxCardSlotNum { get; set; }
        public int Hik43xxCardChannelTotalNum { get; set; }
        public int HikSoftEncodeThreshold { get; set; } = 5;
        public bool HikSupportNonRealTime { get; set; }
        public int MaxMonitors { get; set; }
        public bool UsingAnalogSupportUtility { get; set; }
        public int MaxAnalogSupportUtilityChannels { get; set; }
        public int AnalogChannelCount { get; set; }
        public List<bool> ActiveAnalogChannels { get; set; } = new List<bool>();
        /// <summary>
        /// Created with empty dictionaries, so Licensing.GetLicenseCount works on a new instance
        /// and returns 0 for every module.
        /// </summary>
        public VigilLicensing Licensing { get; set; } = new VigilLicensing();
        public string ModelNo { get; set; } = "";
        public bool HasPoE { get; set; }
        public bool EmployeeExceptionsMailEnabled { get; set; }
        public string SerialNumber { get; set; } = "";
        public Dictionary<int, VigilIPCameraCaps> IPCameraCaps { get; set; } = new Dictionary<int, VigilIPCameraCaps>();
        public Dictionary<int, VigilCameraControlCaps> CameraControlCaps { get; set; } = new Dictionary<int, VigilCameraControlCaps>();
        public Dictionary<int, VigilCameraLensCaps> CameraLensCaps { get; set; } = new Dictionary<int, VigilCameraLensCaps>();
        public Dictionary<int, VigilAnalyticsDeviceCaps> AnalyticsDeviceCaps { get; set; } = new Dictionary<int, VigilAnalyticsDeviceCaps>();
        public Dictionary<int, int> IPCameraTypeToAnalyticsDeviceType { get; set; } = new Dictionary<int, int>();

        public Dictionary<int, string> POSParserTypesSerial { get; set; } = new Dictionary<int, string>();
        public Dictionary<int, string> POSParserTypesTCPServer { get; set; } = new Dictionary<int, string>();
        public Dictionary<int, string> POSParserTypesUDPListener { get; set; } = new Dictionary<int, string>();

        public List<VigilPermissionCaps> UserPermissions { get; set; } = new List<VigilPermissionCaps>();
        public List<VigilDiskDriveCaps> DiskDrives { get; set; } = new List<VigilDiskDriveCaps>();
        public List<VigilDiskDriveCaps> MediaDrives { get; set; } = new List<VigilDiskDriveCaps>();
        public Dictionary<int, string> VPOSExceptions { get; set; } = new Dictionary<int, string>();
        public Dictionary<int, bool> VPOSExceptionsEmailEnabled { get; set; } = new Dictionary<int, bool>();
        public Dictionary<int, string> VPOSAlarmFlags { get; set; } = new Dictionary<int, string>();
        public Dictionary<int, bool> VPOSAlarmFlagsEmailEnabled { get; set; } = new Dictionary<int, bool>();

        public string DVPlayerFile { get; set; } = "";
        public string AutoRunFiles { get; set; } = "";

        public Dictionary<int, VigilIPAudioCaps> IPAudioCaps { get; set; } = new Dictionary<int, VigilIPAudioCaps>();
        public List<VigilAudioChannelCaps> AllAudioChannels { get; set; } = new List<VigilAudioChannelCaps>();

        public int AudioSourceIP { get; set; }
        public int AudioSourceSoundcard { get; set; }
        public Dictionary<int, string> AudioSourceNames { get; set; } = new Dictionary<int, string>();

        public Dictionary<int, VigilAudioTalkCaps> AudioTalkDeviceCaps { get; set; } = new Dictionary<int, VigilAudioTalkCaps>();

        public string VigilFolderPathX86 { get; set; } = "";
        public string AnalogCaptureBoardName { get; set; } = "";
        public string AnalogCaptureBoardSerial { get; set; } = "";

        public Dictionary<int, VigilDIOCaps> DIODeviceCaps { get; set; } = new Dictionary<int, VigilDIOCaps>();
        public Dictionary<int, string> InputDeviceNames { get; set; } = new Dictionary<int, string>();

        /// <summary>
        /// This is a public field, not a property, so the default options used by ToJson and
        /// FromJson neither write nor read it. Every instance, including one built by FromJson,
        /// therefore holds this fixed list of 19 rates, from 110 to 921600.
        /// </summary>
        public List<int> COMBaudRateOptions = new List<int>() {
                                                                110,300,600,1200,2400,4800,9600,14400,19200,28800,56000,57600,
                                                                115200,128000,153600,230400,256000,460800,921600
                                                              };

        public bool HasWatchDog { get; set; }

        public List<string> NewDriverCandidates { get; set; } = new List<string>();
        public List<VigilTimeZone> AvailableTimeZones { get; set; } = new List<VigilTimeZone>();
        /// <summary>
        /// Taken from the current culture when the object is constructed, so a fresh instance shows
        /// the local symbol ("$" under en-US). A deserialized instance takes the JSON value when
        /// one is present.
        /// </summary>
        public string SystemCurrencySymbol { get; set; } = CultureInfo.CurrentCulture.NumberFormat.CurrencySymbol;

        public bool SupportsMultiplexer { get; set; }
        public bool SupportsSequence { get; set; }
        public bool SupportsLiveChannelImageLevels { get; set; }
        public bool SupportSequenceVGA { get; set; }
        public List<string> LocalNetworkAdapterIPAddresses { get; set; } = new List<string>();
        public int MediaDriveLicenseCount { get; set; }

        /// <summary>
        /// Serializes the whole object graph, nested caps included; pretty only adds indentation
        /// and line breaks.
        /// </summary>
        public string ToJson(bool pretty = false)
        {
            return (JsonSerializer.Serialize(this, new JsonSerializerOptions { WriteIndented = pretty }));
        }
        /// <summary>
        /// Returns null instead of throwing: any exception is caught, such as one from malformed
        /// JSON or a null argument, and the literal "null" also yields null. Properties missing
        /// from the JSON keep their initializer values, so "{}" yields empty collections and
        /// HikSoftEncodeThreshold 5.
        /// </summary>
        public static ZentaDexCaps FromJson(string json)
        {
            try
            {
                return (JsonSerializer.Deserialize<ZentaDexCaps>(json));
            }
            catch { }
            return (null);
        }
    }
}
