/*
 * Each speed is a string, and "-1" means off; VigilCameraSettings.IsRecording reads these values.
 */
namespace ZentaDex.Settings.Configuration.CameraSetup;

public class VigilRecordSpeeds : VigilSettingsBase<VigilRecordSpeeds>
{
    public string Max { get; set; } = "-1";
    public string Constant { get; set; } = "-1";
    public string Motion { get; set; } = "-1";
    public string Alarm { get; set; } = "-1";
}
