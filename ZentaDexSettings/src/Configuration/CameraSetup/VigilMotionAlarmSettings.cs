using System.Xml.Serialization;
using System.Text.Json;
using System.Text.Json.Serialization;
using ZentaDex.Settings.Support;

namespace ZentaDex.Settings.Configuration.CameraSetup;

/// <summary>
/// Motion alarm setup: post-motion hold time, detection settings, direction vector and alarm
/// actions.
/// </summary>
public class VigilMotionAlarmSettings : VigilSettingsBase<VigilMotionAlarmSettings>
{
    /// <summary>
    /// How long until motion alarm settles on.
    /// This effectively "extends" motion by that many seconds after the last motion.
    /// </summary>
    public int PostMotionTimer { get; set; } = 3;

    /// <summary>
    /// Sensitivity, motion masking, motion block percentage
    /// </summary>
    public VigilMotionSettings MotionSettings { get; set; } = new();

    /// <summary>
    /// Motion Alarm based on direction of motion
    /// settings for setting which direction the alarm line should be drawn
    /// </summary>
    public VigilMotionVectorSettings MotionAlarmVectorSettings { get; set; } = new();

    /// <summary>
    /// Enable / Disable the alarm, or when to use it, as well as when needed, Actions to take to stop it.
    /// </summary>
    public VigilAlarmAlertSettings AlarmAlertSettings { get; set; } = new();
}
