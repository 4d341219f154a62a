/*
 * Describes one digital I/O device type: its names, input and output counts, connection parameters
 * and default credentials, plus flags for the connection kind.
 */
namespace ZentaDex.Settings.Capabilities;

public class VigilDIOCaps
{
    public string Name { get; set; } = "";

    public string DisplayName { get; set; } = "";

    /// <summary>
    /// Lists and combo boxes show the device by DisplayName. If only Name is set, the entry appears
    /// blank.
    /// </summary>
    public override string ToString() => DisplayName;

    public int TypeID { get; set; }

    public int InputCount { get; set; }

    public int OutputCount { get; set; }

    public int IPPort { get; set; }

    public int COMType { get; set; }

    public int COMAddress { get; set; }

    public string DefaultUsername { get; set; } = "";

    public string DefaultPassword { get; set; } = "";
    public bool SupportsAuth { get; set; }
    public bool IsSerialDIO { get; set; }

    public bool IsNetworkDIO { get; set; }

    public bool IsLanlanexDIO { get; set; }

    public bool IsLanlanexUSBDIO { get; set; }

    public bool IsLanlanexMaster { get; set; }

    public bool SupportsVariableChannels { get; set; }

    public bool IsPortLocked { get; set; }

}
