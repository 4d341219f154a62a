namespace ZentaDex.Settings.Configuration.CameraSetup;

/// <summary>
/// The mask is a flat array of 330 cells, 30 × 11; every cell defaults to true, so the whole frame
/// is watched. Resizing it would break that layout.
/// </summary>
public class VigilMotionSettings : VigilSettingsBase<VigilMotionSettings>
{
    /// <summary>
    /// 30x11 Motion Mask
    /// </summary>
    public bool[] MotionMask { get; set; } = Enumerable.Repeat(true, 330).ToArray();
    /// <summary>
    /// How many blocks must trigger a motion
    /// </summary>
    public int MotionTriggerBlocks { get; set; } = 1;
    /// <summary>
    /// Motion Sensitivity 
    /// </summary>
    public int MotionSensitivity { get; set; } = 50;
}
