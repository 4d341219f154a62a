using System.Xml.Serialization;
using System.Text.Json;
using System.Text.Json.Serialization;
using ZentaDex.Settings.Support;

namespace ZentaDex.Settings.Configuration.CameraSetup;

/// <summary>
/// Network source for a channel: address, credentials, ports, streams and the local analog-support
/// preset.
/// </summary>
public class NetworkCameraSettings : VigilSettingsBase<NetworkCameraSettings>
{
    #region IP

    /// <summary>
    /// Is this an IP Camera? If not, this entire settings set is null
    /// </summary>
    public bool Enable { get; set; }

    /// <summary>
    /// Network Camera Type, caps index
    /// </summary>
    public int Type { get; set; } = 3;

    /// <summary>
    /// Host or IP address of the camera; URL overrides the path where needed.
    /// </summary>
    public string Address { get; set; } = "";

    /// <summary>
    /// Full URL path if the camera does not obey RFC 1808
    /// </summary>
    public string URL { get; set; } = "";

    public string UserName { get; set; } = "";
    public bool IsMultipleCameras { get; set; }
    public bool IsZentaDex { get; set; }

    public string Password { get; set; } = "";
    public int RTSPPort { get; set; } = 554;
    /// <summary>
    /// 0 by default; the analog-support preset sets 22788.
    /// </summary>
    public int IPPort { get; set; } = 0;

    public bool HTTPS { get; set; }

    public bool RemoteWebInterface { get; set; }

    /// <summary>
    /// Timeout value, 5000 by default; the analog preset also sets 5000.
    /// </summary>
    public int Timeout { get; set; } = 5000;
    public bool RTSPOverTCP { get; set; }


    #endregion

    #region Public Channel Config
    public bool FastDecompress { get; set; }

    /// <summary>
    /// Recompress network captured feed.
    /// Required for software detection if you don't want to leave the camera's compression on their full resolution streams.
    /// </summary>
    public bool ReCompress { get; set; }

    public int Channel { get; set; }

    /// <summary>
    /// Desired Live Resolution
    /// </summary>
    public int Resolution { get; set; }
    public int StreamType { get; set; }


    public bool AudioTalk { get; set; }

    /// <summary>
    /// If the camera has a Low Res preview substream
    /// </summary>
    public bool SubStream { get; set; }

    public string SubstreamURL { get; set; } = "";
    public int SubStreamType { get; set; }

    public List<VigilMultipleCameraRow> MultipleCameraSettings { get; set; } = new();
    #endregion

    #region Computed Properties
    /// <summary>
    /// True only when all four values match what SetAnalogSupportConfigParamters writes; changing
    /// any one of them there breaks this check.
    /// </summary>
    public bool IsAnalogSupportConfig => Enable && Type == 19 && Address == "127.0.0.1" && IPPort == 22788;

    public void SetAnalogSupportConfigParamters(int channel)
    {
        Enable = true;
        Type = 19;
        Address = "127.0.0.1";
        IPPort = 22788;
        Timeout = 5000;
        Channel = channel;
    }
    #endregion
}
