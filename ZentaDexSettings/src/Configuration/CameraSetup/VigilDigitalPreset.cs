using System.Xml.Serialization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ZentaDex.Settings.Configuration.CameraSetup;

/// <summary>
/// A digital PTZ preset, identified by Number and described by SourceInfo.
/// </summary>
public class VigilDigitalPreset : VigilSettingsBase<VigilDigitalPreset>
{
    public int Number { get; set; }
    public string Name { get; set; } = "";

    /// <summary>
    /// The Digital PTZ Preset target source.
    /// </summary>
    public string SourceInfo { get; set; } = "";
}
