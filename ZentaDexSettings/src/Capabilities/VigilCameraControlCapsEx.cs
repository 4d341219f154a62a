namespace ZentaDex.Settings.Capabilities;

/// <summary>
/// Extra feature flags for a PTZ protocol that decide which controls are offered.
/// </summary>
public class VigilCameraControlCapsEx
{
    /// <summary>
    /// How to handle push to move or one-click control.
    /// </summary>
    public bool PushButtonMode { get; set; }
    /// <summary>
    /// Does this PTZ protocol support methods to enable/disable Auxillary outputs?
    /// </summary>
    public bool SupportAuxCmd { get; set; }
    /// <summary>
    /// Does this PTZ Protocol have DPTZ support?
    /// </summary>
    public bool IsDigitalPTZ { get; set; }
    /// <summary>
    /// Does the PTZ have Matrix cameras available?
    /// </summary>
    public bool HasMatrixCam { get; set; }
    /// <summary>
    /// Does the protocol support pattern methods?  eg, ip camera presets
    /// </summary>
    public bool SupportPattern { get; set; }
    /// <summary>
    /// Does the protocol support start/stop methods for preset tours?
    /// </summary>
    public bool SupportTours { get; set; }
    /// <summary>
    /// Does the protocol support fog/heater/brightness/degree of movement enhancements
    /// </summary>
    public bool SupportEnhancement { get; set; }
    /// <summary>
    /// Does the protocol support camera OSD menu display?
    /// </summary>
    public bool SupportMenu { get; set; }
    /// <summary>
    /// Does the protocol support Zoom?
    /// </summary>
    public bool SupportZoom { get; set; }
    /// <summary>
    /// Does the protocol support Focus?
    /// </summary>
    public bool SupportFocus { get; set; }
    /// <summary>
    /// Does the protocol support Iris?
    /// </summary>
    public bool SupportIris { get; set; }
    /// <summary>
    /// Does the protocol support Presets?
    /// </summary>
    public bool SupportPresets { get; set; }
    /// <summary>
    /// Does the protocol support pan and tilt?
    /// </summary>
    public bool SupportPanTilt { get; set; }
    /// <summary>
    /// Does the controller support absolute sliders, such as for Dynamics IP?
    /// </summary>
    public bool AbsoluteSliders { get; set; }
    /// <summary>
    /// Does the protocol support 3rd Party Control Pad protocols?
    /// </summary>
    public bool HasControlPad { get; set; }
    /// <summary>
    /// Support for 3D zoom; VigilCameraControlSettings.ThreeDPTZ is the per-camera setting.
    /// </summary>
    public bool ThreeDPTZ { get; set; }

    /// <summary>
    /// Placeholder flags that nothing shown here reads.
    /// </summary>
    public bool Reserve2 { get; set; }
    public bool Reserve3 { get; set; }
    public bool Reserve4 { get; set; }
    public bool Reserve5 { get; set; }
}
