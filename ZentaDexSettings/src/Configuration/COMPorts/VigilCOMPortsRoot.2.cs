using System.Xml.Serialization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ZentaDex.Settings.Configuration.COMPorts;

/// <summary>
/// Each entry carries its own Number; the list order is not what identifies a port.
/// </summary>
public class VigilCOMPortsRoot : VigilSettingsBase<VigilCOMPortsRoot>
{
    /// <summary>
    /// List of Com Ports on the system and their configs
    /// </summary>
    public List<VigilCOMPort> COMPorts { get; set; } = new();
}
