using System.Xml.Serialization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ZentaDex.Settings.Configuration.CameraSetup;

/// <summary>
/// Video-loss detection settings and the actions taken on loss: recording, a relay and email.
/// </summary>
public class VigilVideoLossSettings : VigilSettingsBase<VigilVideoLossSettings>
{
    /// <summary>
    /// This is a server-based method for detecting video loss, and thus should be disabled for DVR cards.
    /// </summary>
    public bool SoftwareDetectionEnabled { get; set; }
    /// <summary>
    /// Detection sensitivity, 0 by default.
    /// </summary>
    public int Sensitivity { get; set; }
    /// <summary>
    /// Whether to start/stop recording when a video loss event occurs or not.
    /// This should be disabled for any camera that has a "logic alarm", so use it with caution.
    /// </summary>
    public bool RecordingEnabled { get; set; }
    /// <summary>
    /// Whether to fire the DIO relay or not.
    /// </summary>
    public bool TriggerEnabled { get; set; }
    /// <summary>
    /// Which relay to fire if we fire the DIO
    /// </summary>
    public int TriggerRelay { get; set; }
    /// <summary>
    /// Is this "Pulsed" (Timed) or Latched?
    /// </summary>
    public bool TriggerPulsed { get; set; }

    /// <summary>
    /// The email settings are created new, so they are never null here.
    /// </summary>
    public VigilEmailSettings EmailSettings { get; set; } = new();
}
