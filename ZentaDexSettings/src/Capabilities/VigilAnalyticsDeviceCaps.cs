/*
 * Describes one analytics device type as a plain settable record: its type ID, full and short
 * names, the IP camera type it maps to, and feature flags, with no logic of its own.
 */
namespace ZentaDex.Settings.Capabilities;

public class VigilAnalyticsDeviceCaps
{
    public int DeviceTypeID { get; set; }
    /// <summary>
    /// Both names start as empty strings rather than null.
    /// </summary>
    public string DeviceName { get; set; } = "";
    public string DeviceNameShort { get; set; } = "";
    /// <summary>
    /// Specifies which Vigil IP Camera Type corresponds to this device
    /// </summary>
    public int VigilIPCameraTypeID { get; set; }
    public bool SupportsCounters { get; set; }
    public bool SupportsIPAddress { get; set; }
    public bool SupportsDataURL { get; set; }
    public bool SupportsDelayFrame { get; set; }
    public bool SupportsHTTP { get; set; }
    public bool SupportsHTTPS { get; set; }
    public bool SupportsPassword { get; set; }
    public bool SupportsStatistics { get; set; }
    public bool SupportsObjects { get; set; }
    public bool SupportsUsername { get; set; }
    public bool SupportsVideo { get; set; }
    public bool SupportsManualRules { get; set; }

    public bool SupportsANPR { get; set; }
    public bool SupportsChannel { get; set; }
    /// <summary>
    /// Has no initializer, so it stays 0 unless the creator sets it.
    /// </summary>
    public int DefaultHTTPPort { get; set; }

    public bool NeedResetCredentional { get; set; }
}
