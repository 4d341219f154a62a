using System.Xml.Serialization;
using System.Text.Json;
using System.Text.Json.Serialization;
using ZentaDex.Settings.Support;

namespace ZentaDex.Settings.Configuration.CameraSetup;

/// <summary>
/// Codec choice and tuning for one channel; many fields only apply to a particular codec family, as
/// noted on each.
/// </summary>
public class VigilCodecSettings : VigilSettingsBase<VigilCodecSettings>
{
    /// <summary>
    /// Which codec is used to compress this channel's data
    /// </summary>
    public EnumVideoCodecType Codec { get; set; } = EnumVideoCodecType.MLJPEG;
    /// <summary>
    /// MLJPEG Compress Ratio, used to determine size of the compressed frame by Motion JPEG
    /// </summary>
    public int CompressRatio { get; set; } = 80;
    /// <summary>
    /// Noise Reduction used to control brightness and amount of cells compressed when there is no motion.
    /// 0 to 5, respectively. Speeds up capture framerate in low light, but lowers picture quality
    /// </summary>
    public int NoiseReduction { get; set; }
    /// <summary>
    /// MLJPEG Detect Color setting.
    /// Intelligently sets decompression rate to 1:1 on color detection
    /// </summary>
    public bool DetectColor { get; set; } = true;
    /// <summary>
    /// Motion JPEG setting for Avaliable Memory Mode
    /// </summary>
    public bool MLJPEGEnabled { get; set; } = true;
    /// <summary>
    /// MLJPEG setting for Sensitivity when compressing with motion energy
    /// </summary>
    public int Sensitivity { get; set; } = 5;

    /// <summary>
    /// MLJPEG setting for noise level, similar to Sensitivity but opposite function
    /// </summary>
    public int NoiseLevel { get; set; } = 12;
    /// <summary>
    /// How often does the stream contain a full keyframe ?
    /// </summary>
    public int KeyFrameRates { get; set; } = 30;
    /// <summary>
    /// MPEG4 Use BFrame
    /// </summary>
    public bool UseBFrame { get; set; } = true;
    /// <summary>
    /// MPEG4 VBR Mode
    /// </summary>
    public bool VBR { get; set; } = true;
    /// <summary>
    /// MPEG4 Maximum Bitrate
    /// </summary>
    public bool RestrictMaxBitrate { get; set; } = true;
    /// <summary>
    /// MPEG4 Search Distance between frames. (UI = 8 -<see cref="SearchDist"/>)
    /// </summary>
    public int SearchDist { get; set; } = 7;
    /// <summary>
    /// MPEG4 Two settings, Quantization H263 or MPEG
    /// </summary>
    public int QuantType { get; set; } = 1;
    /// <summary>
    /// MPEG4 two modes exist. 0=>Zero, 1=>One
    /// </summary>
    public int MEAlgorithm { get; set; } = 1;
    /// <summary>
    /// Hikvision setting, max is 8
    /// </summary>
    public int MEAccuracy { get; set; }
    /// <summary>
    /// Hikvision setting, max is 0xFF
    /// </summary>
    public int MEMV { get; set; }
    /// <summary>
    /// Hikvision setting, unlisted kbits per second, max is 4096
    /// </summary>
    public int Bitrate { get; set; } = 2;
    /// <summary>
    /// Turn on if Frame rate if so slow that decoder not able to decompress in real time
    /// </summary>
    public bool ShowPreview { get; set; }
    /// <summary>
    /// Toggle on screen performance stats
    /// </summary>
    public bool ShowStat { get; set; }
    /// <summary>
    /// Hikvision setting, control MPEG bit rate
    /// </summary>
    public int HikBitrate { get; set; }
}
