namespace Vigil.Common.Definitions
{
    /// <summary>
    /// Camera type codes (tagIPCameraSettings.nType) of the SIP intercom devices; past the
    /// camera types of ATLIPCAMERALib.EnumIPCameraType.
    /// </summary>
    public enum VigilIpVideoServerModels
    {
        IPCAM_DAHUA_SIP = 79,
        IPCAM_GENERIC_SIP = 80,
    }
}
