namespace ZentaDex.Settings.Capabilities;

/// <summary>
/// A Lens, for use with 3D PTZ control.
/// </summary>
public class VigilCameraLensCaps
{
    /// <summary>
    /// A lens type, with a default field of view of 185.
    /// </summary>
    public string Name { get; set; } = "";

    public int TypeID { get; set; }

    /// <summary>
    /// Default field of view; VigilCameraControlSettings.FOV stores the value for each camera.
    /// </summary>
    public int FOV { get; set; } = 185;

    public int DisplaySortOrder { get; set; }
}
