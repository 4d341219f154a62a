using System.Xml.Serialization;
using System.Text.Json;
using System.Text.Json.Serialization;
using ZentaDex.Settings.Support;

namespace ZentaDex.Settings.Configuration.COMPorts;

/// <summary>
/// Serial port settings stored with both a Windows name and a Linux device name, so either platform
/// can open the same entry.
/// </summary>
public class VigilCOMPort : VigilSettingsBase<VigilCOMPort>
{
    /// <summary>
    /// Windows Display Name, Eg "Com1"
    /// </summary>
    public string Name { get; set; } = "";
    /// <summary>
    /// Linux Device Name, eg "/dev/ttyUSB0"
    /// </summary>
    public string LinuxName { get; set; } = "";
    /// <summary>
    /// Eg, 9600
    /// </summary>
    public int Baud { get; set; }
    /// <summary>
    /// The number of the port
    /// </summary>
    public int Number { get; set; }
    /// <summary>
    /// Generally 8
    /// </summary>
    public EnumCOMDataBits DataBits { get; set; }
    /// <summary>
    /// Generally None
    /// </summary>
    public EnumCOMParity Parity { get; set; }
    /// <summary>
    /// Generally 1, but some protocols (like some alarm panels) need 0 or 2
    /// </summary>
    public EnumCOMStopBits StopBits { get; set; }
    /// <summary>
    /// Used by protocols like Dynamix PLC DIO
    /// </summary>
    public int DIOType { get; set; }
}
