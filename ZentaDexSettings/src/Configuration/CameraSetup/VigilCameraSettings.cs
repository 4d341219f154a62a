using System.Xml.Serialization;
using System.Text.Json;
using System.Text.Json.Serialization;
using ZentaDex.Settings.Support;

namespace ZentaDex.Settings.Configuration.CameraSetup;

/// <summary>
/// Full settings for one channel: image, capture, storage, codec, network source, recording mode,
/// PTZ and analytics.
/// </summary>
public class VigilCameraSettings : VigilSettingsBase<VigilCameraSettings>
{
    #region Public Channel Config
    /// <summary>
    /// Channel number; DisplayOrder sorts channels separately from it.
    /// </summary>
    public int Channel { get; set; }
    public string Name { get; set; } = "";
    public int DisplayOrder { get; set; }

    #region General
    /// <summary>
    /// Image adjustment defaults; their valid ranges depend on the capture device, not on this
    /// class.
    /// </summary>
    public int Brightness { get; set; } = 0;
    public int Contrast { get; set; } = 100;
    public int Sharpness { get; set; } = 0;
    public int Hue { get; set; } = 0;
    /// <summary>
    /// U and V saturation are stored separately and have different defaults, 127 and 90.
    /// </summary>
    public int SaturationU { get; set; } = 127;
    public int SaturationV { get; set; } = 90;
    #endregion

    #region Capture / Storage Settings

    /// <summary>
    /// The capture resolution of the cameras
    /// </summary>
    public EnumChannelResolution Resolution { get; set; }
    /// <summary>
    /// Specifies the record speed for each trigger level for this recording
    /// </summary>
    public VigilRecordSpeeds RecordSpeeds { get; set; } = new();
    /// <summary>
    /// List of Record Time / Event Per day to record for
    /// </summary>
    public List<VigilScheduleSpan> RecordSchedule { get; set; } = new();
    /// <summary>
    /// How much of the previous recordings to keep, in Seconds.
    /// </summary>
    public int PreBufferSeconds { get; set; } = 1;

    /// <summary>
    /// Whether we want to put a limit on how many days of storage this channel should have
    /// </summary>
    public bool LimitMaximumStorage { get; set; }
    /// <summary>
    /// If enabled, how many days do we limit this channels storage to?
    /// If < 0 then use DefaultChannelDaysOfStorage setting
    /// </summary>
    public int LimitMaximumStorageDays { get; set; } = 90;

    /// <summary>
    /// Whether we want to put a minimum on how many days of storage this channel should have.
    /// </summary>
    public bool MinimumStorageEnabled { get; set; }
    /// <summary>
    /// if enabled, how many days minimum should we preserve for this channel
    /// </summary>
    public int MinimumStorageDays { get; set; } = 90;

    #endregion

    #region Push Still Shot

    /// <summary>
    /// Indicates whether push still shots are enabled for this channel
    /// </summary>
    public bool PushStillShotSettingsEnabled { get; set; }

    /// <summary>
    /// Whether to append the timestamp of the captured still shot to the image
    /// </summary>
    public bool PushStillShotAppendTimestamp { get; set; }

    #endregion

    /// <summary>
    /// How the camera should manage video losses (generally only for network cameras)
    /// </summary>
    public VigilVideoLossSettings VideoLossSettings { get; set; } = new();

    /// <summary>
    /// Settings related to recording audio for this camera
    /// In 3.3 this was  (PriorityAudioChannel PriorityAudioTalkDevice)
    /// </summary>
    public VigilAudioSettings AudioSettings { get; set; } = new();

    /// <summary>
    /// The codec used to record this camera
    /// </summary>
    public VigilCodecSettings CodecSettings { get; set; } = new();

    /// <summary>
    /// Network Camera Configuration
    /// </summary>
    public NetworkCameraSettings NetworkCameraSettings { get; set; } = new();
    /// <summary>
    /// How settings related to how the camera should actually be recorded
    /// </summary>
    public VigilRecordingModeSettings RecordingModeSettings { get; set; } = new();
    /// <summary>
    /// Camera control configuration
    /// </summary>
    public VigilCameraControlSettings CameraControlSettings { get; set; } = new();

    /// <summary>
    /// List of Offline Analytic Configurations for all the supported rule types
    /// </summary>
    public List<VigilAnalyticRule> AnalyticRules { get; set; } = new();

    /// <summary>
    /// List of digital ptz presets for use by the DSP.
    /// </summary>
    public List<VigilDigitalPreset> DigitalPresets { get; set; } = new();
    #endregion

    #region Actions / Live- Determined State (Not saved)
    /// <summary>
    /// Always returned dynamically based on <see cref="RecordSpeeds"/>
    /// </summary>
    public bool IsRecording => RecordSpeeds.Max != "-1" && (RecordSpeeds.Constant != "-1" || RecordSpeeds.Motion != "-1" || RecordSpeeds.Alarm != "-1");
    #endregion
}
