namespace ZentaDex.Settings.Configuration.CameraSetup;

/// <summary>
/// One camera in a multiple-camera row; Camera is one-based and the width is in the 320x240 space.
/// </summary>
public class VigilMultipleCameraChannel : VigilSettingsBase<VigilMultipleCameraChannel>
{
    public int Camera { get; set; }
    public int ColumnWidth { get; set; } = 320;
}
