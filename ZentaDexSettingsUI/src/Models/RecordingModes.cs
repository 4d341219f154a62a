namespace ZentaDex.Settings.UI;

/// <summary>Values of VigilRecordingModeSettings.RecordingMode (the engine's channel record modes).</summary>
public static class VigilRecordingModes
{
    public const int VRM_CONSTANT = 0;
    public const int VRM_MOTION = 1;
}

/// <summary>The recording modes offered for a camera outside an alarm.</summary>
public static class VigilCameraRecordingModeSettings
{
    public enum RecordMode
    {
        NonAlarm = VigilRecordingModes.VRM_CONSTANT,
        NonAlarmMotionRecording = VigilRecordingModes.VRM_MOTION,
        UnalarmInactive = 2,
    }
}

/// <summary>VigilCameraControlSettings.Type is the PTZ protocol's caps index; 0 is none (digital PTZ only).</summary>
public static class VigilCameraControlTypes
{
    public const int None = 0;
}

public static class EnumCameraControlType
{
    public const int Default = VigilCameraControlTypes.None;
}
