using System.Xml.Serialization;
using System.Text.Json;
using System.Text.Json.Serialization;
using ZentaDex.Settings.Support;

namespace ZentaDex.Settings.Configuration.CameraSetup;

/// <summary>
/// How a channel records: the mode, motion-only or variable speed, post-motion time, heatmaps and
/// the motion settings.
/// </summary>
public class VigilRecordingModeSettings : VigilSettingsBase<VigilRecordingModeSettings>
{
    /// <summary>
    /// What kind of recording mode is this configured to be?
    /// </summary>
    public int RecordingMode { get; set; } = 1;

    /// <summary>
    /// True when we should _only_ store images on alarm only, and not for continuous motion.
    /// </summary>
    public bool MotionAlarmRecordOnly { get; set; }
    /// <summary>
    /// True when we want to lower the framerate if there is no motion.
    /// </summary>
    public bool VariableSpeed { get; set; }
    /// <summary>
    /// How many seconds to keep recording until we know the motion is really "over"
    /// </summary>
    public int PostMotionRecordSeconds { get; set; } = 3;
    /// <summary>
    /// True when we want the server to generate heatmaps out of the MPEG4 Motion Vectors
    /// </summary>
    public bool GenerateHeatmap { get; set; }

    /// <summary>
    /// General Motion Configuration
    /// </summary>
    public VigilMotionSettings MotionSettings { get; set; } = new();

    /// <summary>
    /// Motion Trigger configuration
    /// </summary>
    public VigilMotionAlarmSettings MotionAlarmSettings { get; set; } = new();
}
