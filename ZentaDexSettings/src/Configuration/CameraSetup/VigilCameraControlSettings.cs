using System.Xml.Serialization;
using System.Text.Json;
using System.Text.Json.Serialization;
using ZentaDex.Settings.Support;

namespace ZentaDex.Settings.Configuration.CameraSetup;

/// <summary>
/// PTZ protocol, addressing, credentials and lens settings for one camera.
/// </summary>
public class VigilCameraControlSettings : VigilSettingsBase<VigilCameraControlSettings>
{

    #region PTZ

    /// <summary>
    /// PTZ Protocol Caps Index
    /// </summary>
    public int Type { get; set; }
    /// <summary>
    /// Which COM port is this protocol being sent via
    /// </summary>
    public int COMPort { get; set; }
    /// <summary>
    /// For serial, the address within the COM port
    /// </summary>
    public int Address { get; set; }
    /// <summary>
    /// For IP protocols, the channel of the device
    /// </summary>
    public int CameraNumber { get; set; }
    /// <summary>
    /// For IP protocols, the username
    /// </summary>
    public string Username { get; set; } = "";
    /// <summary>
    /// For IP protocols, the password
    /// </summary>
    public string Password { get; set; } = "";

  
    /// <summary>
    /// Third party POD controller
    /// </summary>
    public bool PushButtonPTZ { get; set; }
    /// <summary>
    /// Center on click of digital ptz image
    /// </summary>
    public bool CenterImage { get; set; } = true;

    /// <summary>
    /// Does the ptz camera support 3D Zoom, then ignore center of dig ptz image.
    /// </summary>
    public bool ThreeDPTZ { get; set; }

    /// <summary>
    /// Set when we automatically restart a PTZ protocol or PTZ commands.
    /// May be for the camera automatically restarting after power loss, or just for auto-resend of steady commands.
    /// </summary>
    public VigilAutoRestartPTZSettings AutoRestartPTZSettings { get; set; } = new();

    /// <summary>
    /// What to do when an alarm trigger activates.
    /// </summary>
    public VigilAlarmEventPTZSettings AlarmEventPTZSettings { get; set; } = new();
    /// <summary>
    /// What to do when a VA event triggers
    /// </summary>
    public VigilAlarmEventPTZSettings VAEventPTZSettings { get; set; } = new();

    /// <summary>
    /// What to do when a MA Trigger event occurs
    /// </summary>
    public VigilAlarmEventPTZSettings MAEventPTZSettings { get; set; } = new();
    #endregion

    #region Lens
    /// <summary>
    /// Lens Cap index
    /// </summary>
    public int LensType { get; set; }
    /// <summary>
    /// Camera's FOV value specification
    /// </summary>
    public int FOV { get; set; }
    #endregion
}
