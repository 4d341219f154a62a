namespace ZentaDex.Settings.Capabilities;

/// <summary>
/// A PTZ protocol
/// </summary>
public class VigilCameraControlCaps
{
    /// <summary>
    /// eg vigil_generic_pelco_d
    /// </summary>
    public string Name { get; set; } = "";
    /// <summary>
    /// Eg Pelco D
    /// </summary>
    public string DisplayName { get; set; } = "";

    /// <summary>
    /// Lists and combo boxes show DisplayName.
    /// </summary>
    public override string ToString() => DisplayName;

    /// <summary>
    /// The protocol index; VigilCameraControlSettings.Type holds this as its "caps index".
    /// </summary>
    public int TypeID { get; set; }

    /// <summary>
    /// Highest serial address allowed for this protocol, 32 by default.
    /// </summary>
    public int MaxAddress { get; set; } = 32;

    /// <summary>
    /// Whether this control is ip (true) or serial(false).
    /// </summary>
    public bool IsIP { get; set; }


    /// <summary>
    /// Protocol that controls a dewarped view.
    /// </summary>
    public bool IsDewarp { get; set; }
    /// <summary>
    /// Does this PTZ have support for Pan/Tilt, but no home button (eg, D3)
    /// </summary>
    public bool IsLegacyDewarp { get; set; }


    /// <summary>
    /// Protocol that drives a video matrix.
    /// </summary>
    public bool IsMatrix { get; set; }
    /// <summary>
    /// Should this control prompt for and allow login, such as for ONVIF?
    /// </summary>
    public bool RequiresLogin { get; set; }
    /// <summary>
    /// Does this camera control manage "Camera" *at all*. eg, probably not DIO (Alarm Panel/Sensor).
    /// </summary>
    public bool SupportsCamera { get; set; }
    public bool IsDigitalPTZ { get; set; }
}
