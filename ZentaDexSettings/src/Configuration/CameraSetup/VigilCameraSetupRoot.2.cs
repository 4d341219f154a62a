using System.Xml.Serialization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ZentaDex.Settings.Configuration.CameraSetup;

/// <summary>
/// Holds every channel's settings and one still-shot push setting shared by all channels.
/// </summary>
public class VigilCameraSetupRoot : VigilSettingsBase<VigilCameraSetupRoot>
{
    /// <summary>
    /// List of Channel Settings
    /// </summary>
    public List<VigilCameraSettings> CameraSettings { get; set; } = new();
    /// <summary>
    /// A General setting used for instantaneous pushes of a still image to DIO or PTZ
    /// </summary>
    public VigilPushStillShotSettings PushStillShotSettings { get; set; } = new();

}
