using System;
using System.Collections.Generic;
namespace ZentaDex.Settings.Support.Onvif;
/// <summary>
/// Device focus settings. Each Flag tells whether its matching double carries a device value, since
/// a double cannot be null; when a flag is false the number is zero and should be ignored.
/// </summary>
public class OnvifFocus
{
    public bool DefaultSpeedFlag { get; set; } //this specifies whether DefaultSpeed have been set or maybe DefaultSpeed = null
    public bool NearLimitFlag { get; set; } //this specifies whether NearLimit have been set or maybe NearLimit = null
    public bool FarLimitFlag { get; set; } //this specifies whether FarLimit have been set or maybe FarLimit = null

    public OnvifAutoFocusMode AutoFocusMode { get; set; }
    public double DefaultSpeed { get; set; }
    public double NearLimit { get; set; }
    public double FarLimit { get; set; }
}
/// <summary>
/// Wide dynamic range setting. Level is meaningful only when LevelFlag is true.
/// </summary>
public class OnvifWideDynamicRange
{
    public bool LevelFlag { get; set; } //this specifies whether Level have been set or maybe Level = null
    public OnvifWideDynamicMode Mode { get; set; }
    public double Level { get; set; }
}
/// <summary>
/// White balance setting. CrGain and CbGain are meaningful only when their flags are true, which is
/// typical for manual mode.
/// </summary>
public class OnvifWhiteBalance
{
    public bool CrGainFlag { get; set; } //this specifies whether CrGain have been set or maybe CrGain = null
    public bool CbGainFlag { get; set; } //this specifies whether CbGain have been set or maybe CbGain = null

    public OnvifWhiteBalanceMode Mode { get; set; }
    public double CrGain { get; set; }
    public double CbGain { get; set; }
}
/// <summary>
/// Backlight compensation capabilities. Each Mode_ bool marks one supported mode, and Level holds a
/// range only when LevelFlag is true.
/// </summary>
public class OnvifBacklightCompensationOptions //BacklightCompensationOptions
{
    public bool Mode_ON { get; set; } //Mode supported
    public bool Mode_OFF { get; set; } //Mode supported
    public bool LevelFlag { get; set; } //this specifies whether Level is supported
    public OnvifFloatRange Level { get; set; } = new();
}
/// <summary>
/// Exposure capabilities. Each Flag tells whether the matching range holds device data; the ranges
/// always exist, so a false flag leaves Min and Max at zero.
/// </summary>
public class OnvifExposureOptions
{
    public bool Mode_AUTO { get; set; } //ExposureMode supported
    public bool Mode_MANUAL { get; set; } //ExposureMode supported

    public bool Priority_LowNoise { get; set; } //ExposurePriority supported
    public bool Priority_FrameRate { get; set; } //ExposurePriority supported

    public bool MinExposureTimeFlag { get; set; } //this specifies whether MinExposureTime is supported
    public bool MaxExposureTimeFlag { get; set; } //this specifies whether MaxExposureTime is supported
    public bool MinGainFlag { get; set; } //this specifies whether MinGain is supported
    public bool MaxGainFlag { get; set; } //this specifies whether MaxGain is supported
    public bool MinIrisFlag { get; set; } //this specifies whether MinIris is supported
    public bool MaxIrisFlag { get; set; } //this specifies whether MaxIris is supported
    public bool ExposureTimeFlag { get; set; } //this specifies whether ExposureTime is supported
    public bool GainFlag { get; set; } //this specifies whether Gain is supported
    public bool IrisFlag { get; set; } //this specifies whether Iris is supported

    public OnvifFloatRange MinExposureTime { get; set; } = new();
    public OnvifFloatRange MaxExposureTime { get; set; } = new();
    public OnvifFloatRange MinGain { get; set; } = new();
    public OnvifFloatRange MaxGain { get; set; } = new();
    public OnvifFloatRange MinIris { get; set; } = new();
    public OnvifFloatRange MaxIris { get; set; } = new();
    public OnvifFloatRange ExposureTime { get; set; } = new();
    public OnvifFloatRange Gain { get; set; } = new();
    public OnvifFloatRange Iris { get; set; } = new();
}
/// <summary>
/// Focus capabilities. The ranges are always allocated, so read them only where the matching Flag
/// is true.
/// </summary>
public class OnvifFocusOptions
{
    public bool AutoFocusModes_AUTO { get; set; } //Supported AutoFocusModes
    public bool AutoFocusModes_MANUAL { get; set; } //Supported AutoFocusModes

    public bool DefaultSpeedFlag { get; set; } //this specifies whether DefaultSpeed supported and has data
    public bool NearLimitFlag { get; set; } //this specifies whether NearLimit supported and has data
    public bool FarLimitFlag { get; set; } //this specifies whether FarLimit supported and has data

    public OnvifFloatRange DefaultSpeed { get; set; } = new();
    public OnvifFloatRange NearLimit { get; set; } = new();
    public OnvifFloatRange FarLimit { get; set; } = new();
}
/// <summary>
/// Wide dynamic range capabilities, with one bool per supported mode.
/// </summary>
public class OnvifWideDynamicRangeOptions
{
    public bool Mode_ON { get; set; } //Supported Modes
    public bool Mode_OFF { get; set; } //Supported Modes

    public bool LevelFlag { get; set; } //this specifies whether Level supported and has data
    public OnvifFloatRange Level { get; set; } = new();
}
/// <summary>
/// White balance capabilities. The gain ranges are named YrGain and YbGain here, while the setting
/// uses CrGain and CbGain.
/// </summary>
public class OnvifWhiteBalanceOptions
{
    public bool Mode_AUTO { get; set; } //Supported Modes
    public bool Mode_MANUAL { get; set; } //Supported Modes

    public bool YrGainFlag { get; set; } //this specifies whether YrGain supported and has data
    public bool YbGainFlag { get; set; } //this specifies whether YbGain supported and has data

    public OnvifFloatRange YrGain { get; set; } = new();
    public OnvifFloatRange YbGain { get; set; } = new();
}
/// <summary>
/// Inclusive range with a zero default. It does not check that Min is not greater than Max.
/// </summary>
public class OnvifFloatRange //IntRange but float (double)
{
    public double Min { get; set; }
    public double Max { get; set; }
}
/// <summary>
/// Device clock. UTCDateTime and LocalDateTme are allocated even when their flags are false, so
/// check the flag before reading them.
/// </summary>
public class OnvifSystemDateAndTime
{
    public bool UTCDateTimeFlag { get; set; } //this specifies whether UTCDateTime is supported and has data
    public bool LocalDateTimeFlag { get; set; } //this specifies whether LocalDateTme is supported and has data

    public OnvifSystemDateTime SystemDateTime { get; set; } = new();
    public OnvifDateTime UTCDateTime { get; set; } = new();
    public OnvifDateTime LocalDateTme { get; set; } = new();
}
public class OnvifSystemDateTime
{
    public bool TimeZoneFlag { get; set; } //this specifies whether TimeZone is supported
    public bool DaylightSavings { get; set; }

    public OnvifSetDateTimeType DateTimeType { get; set; }
    public OnvifTimeZone TimeZone { get; set; } = new();  //TimeZone type
}
/// <summary>
/// Time zone kept as a plain string. An empty TZ means no value was given.
/// </summary>
public class OnvifTimeZone //TimeZone
{
    public string TZ { get; set; } = "";
}
public class OnvifDateTime
{
    public OnvifTime Time { get; set; } = new();  //type time
    public OnvifDate Date { get; set; } = new();  //type Date
}
public class OnvifTime
{
    public int Hour { get; set; }
    public int Minute { get; set; }
    public int Second { get; set; }
}
public class OnvifDate
{
    public int Year { get; set; }
    public int Month { get; set; }
    public int Day { get; set; }
}
/// <summary>
/// Encoder configuration with an enum codec. MPEG4 and H264 are always allocated, so pick the one
/// whose Flag is true rather than testing for null.
/// </summary>
public class OnvifVideoEncoderConfiguration //this is a VideoEncoderConfiguration only for MPEG/H264/JPEG
{
    public string Name { get; set; } = ""; //Friendly name of the configuration.
    public string Token { get; set; } = ""; //Token that uniquely references this configuration.
    public OnvifVideoEncoding Encoding { get; set; } //Used video codec, either Jpeg, Mpeg4 or H264.

    public OnvifVideoResolution Resolution { get; set; } = new(); //Configured video resolution.

    public int Quality { get; set; } //Relative value for the video quantizers and the quality of the video.
                                     //A high value within supported quality range means higher quality.

    public bool RateControlFlag { get; set; } //this specifies whether RateControl is supported and has data
    public OnvifVideoRateControl RateControl { get; set; } = new(); //Optional element to configure rate control related parameters.

    public bool MPEG4Flag { get; set; } //this specifies whether MPEG4 is supported and has data
    public OnvifMpeg4Configuration MPEG4 { get; set; } = new(); //Optional element to configure Mpeg4 related parameters.

    public bool H264Flag { get; set; } //this specifies whether H264 is supported and has data
    public OnvifH264Configuration H264 { get; set; } = new(); //Optional element to configure H264 related parameters.

    public OnvifMulticastConfiguration Multicast { get; set; } = new(); //Defines the multicast settings that could be used for video streaming.

    public int SessionTimeout { get; set; } //The rtsp session timeout for the related video stream

    public int UseCount { get; set; } //this indicates the number of usage
}
/// <summary>
/// Encoder configuration of the second form. The codec is carried both as a string (Encoding) and
/// as an enum (VideoEncoding), and setting one does not update the other.
/// </summary>
public class OnvifVideoEncoderConfiguration2
{
    public string Name { get; set; } = ""; //Friendly name of the configuration.
    public string Token { get; set; } = ""; //Token that uniquely references this configuration.
    public string Encoding { get; set; } = ""; //Used video codec, either Jpeg, Mpeg4 or H264.
    public OnvifVideoResolution Resolution { get; set; } = new(); //Configured video resolution.
    /// <summary>
    /// A double here, where the first configuration form uses an int.
    /// </summary>
    public double Quality { get; set; } //Relative value for the video quantizers and the quality of the video.
                                        //A high value within supported quality range means higher quality.
    public bool RateControlFlag { get; set; } //this specifies whether RateControl is supported and has data
    public OnvifVideoRateControl2 RateControl { get; set; } = new(); //Optional element to configure rate control related parameters.
    public bool MulticastFlag { get; set; } //this specifies whether Multicast is supported and has data
    public OnvifMulticastConfiguration Multicast { get; set; } = new(); //Optional element to configure Multicast settings.
    public bool GovLengthFlag { get; set; } //this specifies whether GovLength is supported and has data
    public int GovLength { get; set; } //Optional element to configure group of Video frames (GOV) length. Determines the interval in which the I-Frames will be coded. The unit is defined as the number of frames.
    public bool ProfileFlag { get; set; } //this specifies whether Profile is supported and has data
    /// <summary>
    /// Empty means no profile is wanted, so an empty string must not be read as missing data when
    /// ProfileFlag is true.
    /// </summary>
    public string Profile { get; set; } = ""; //Optional element to configure h264 profile. An empty Profile means profile is unwanted
    public int SessionTimeout { get; set; } //The rtsp session timeout for the related video stream
    public int UseCount { get; set; } //this indicates the number of usage
    public OnvifVideoEncoding VideoEncoding { get; set; }
}
public class OnvifVideoResolution
{
    public int Width { get; set; }
    public int Height { get; set; }
}
/// <summary>
/// Frame rate FrameRateLimit with EncodingInterval 2 gives about half that rate, for example 30 fps
/// becomes 15.
/// </summary>
public class OnvifVideoRateControl2
{
    public double FrameRateLimit { get; set; } //Maximum output framerate in fps. If an EncodingInterval is provided the resulting encoded framerate will be reduced by the given factor.
    public int EncodingInterval { get; set; } //Interval at which images are encoded and transmitted
    public bool ConstantBitRateFlag { get; set; } //this specifies whether ConstantBitRate is supported and has data
    public int BitrateLimit { get; set; } //The maximum output bitrate in kbps
    public bool ConstantBitRate { get; set; }
}
public class OnvifMpeg4Configuration
{
    public int GovLength { get; set; } //Determines the interval in which the I-Frames will be coded.
    public OnvifMpeg4Profile Mpeg4Profile { get; set; } //the coder profile
}
public class OnvifH264Configuration
{
    public int GovLength { get; set; } //Determines the interval in which the I-Frames will be coded.
    public OnvifH264Profile H264Profile { get; set; } //the coder profile
}
public class OnvifMulticastConfiguration
{
    public string IPv4Address { get; set; } = ""; //IP address
    public int Port { get; set; } //RTP port
    public int TTL { get; set; } //Time To Live
    public bool AutoStart { get; set; } //If set the Stream will start automatically
}
/// <summary>
/// Encoder options per codec, each with a Flag that tells whether its block holds data.
/// </summary>
public class OnvifVideoEncoderConfigurationOptions
{
    public OnvifIntRange QualityRange { get; set; } = new();

    public bool JPEGFlag { get; set; } //this specifies whether JPEG is supported and has data
    public OnvifJpegOptions JPEG { get; set; } = new();

    public bool MPEG4Flag { get; set; } //this specifies whether MPEG4 is supported and has data
    public OnvifMpeg4Options MPEG4 { get; set; } = new();

    public bool H264Flag { get; set; } //this specifies whether H264 is supported and has data
    public OnvifH264Options H264 { get; set; } = new();

    public bool ExtensionFlag { get; set; } //this specifies whether Extension is supported and has data
    public OnvifVideoEncoderOptionsExtension Extension { get; set; } = new();
}
/// <summary>
/// Encoder options of the second form. GovLengthRange, FrameRatesSupported and ProfilesSupported
/// are kept as raw strings and are not parsed here.
/// </summary>
public class OnvifVideoEncoderConfigurationOptions2
{
    public OnvifFloatRange QualityRange { get; set; } = new();
    public List<OnvifVideoResolution> ResolutionsAvailable { get; set; } = new();
    public OnvifIntRange BitrateRange { get; set; } = new(); // BitrateRange is in VideoEncoder2ConfigurationOptionsExtension from force struct
    public bool GovLengthRangeFlag { get; set; } //this specifies whether GovLengthRange is supported and has data
    /// <summary>
    /// Lists and ranges are mixed in one string, for example "1,4,5-10" means 1, 4 and 5 through
    /// 10.
    /// </summary>
    public string GovLengthRange { get; set; } = ""; //Full Range of the Encoder GovLength (interval in which the I-Frames will be coded) in number of frames as a string, i.e. ‘1,4,5-10’
    public bool FrameRatesSupportedFlag { get; set; } //this specifies whether FrameRatesSupported is supported and has data
    public string FrameRatesSupported { get; set; } = ""; //list of all supported framerates as a string
    public bool ProfilesSupportedFlag { get; set; } //this specifies whether ProfilesSupported is supported and has data
    public string ProfilesSupported { get; set; } = ""; //A list of Strings, each specifying a video encoder profile
    public bool ConstantBitRateSupportedFlag { get; set; } //this specifies whether ConstantBitRateSupported is supported and has data
    public bool ConstantBitRateSupported { get; set; }
    public string Encoding { get; set; } = "";
    public OnvifVideoEncoding VideoEncoding { get; set; }
}
public class OnvifIntRange
{
    public int Min { get; set; }
    public int Max { get; set; }
}
public class OnvifJpegOptions
{
    public List<OnvifVideoResolution> ResolutionsAvailable { get; set; } = new();
    public OnvifIntRange FrameRateRange { get; set; } = new();
    public OnvifIntRange EncodingIntervalRange { get; set; } = new();
}
public class OnvifMpeg4Options
{
    public bool Mpeg4Profile_SP { get; set; } //List of supported Mpeg SP
    public bool Mpeg4Profile_ASP { get; set; } //List of supported Mpeg ASP
    public List<OnvifVideoResolution> ResolutionsAvailable { get; set; } = new();
    public OnvifIntRange GovLengthRange { get; set; } = new();
    public OnvifIntRange FrameRateRange { get; set; } = new();
    public OnvifIntRange EncodingIntervalRange { get; set; } = new();
}
public class OnvifH264Options
{
    public bool H264Profile_Baseline { get; set; } //List of supported H264 Baseline
    public bool H264Profile_Main { get; set; } //List of supported H264 Main
    public bool H264Profile_Extended { get; set; } //List of supported H264 Extended
    public bool H264Profile_High { get; set; } //List of supported H264 High
    public List<OnvifVideoResolution> ResolutionsAvailable { get; set; } = new();
    public OnvifIntRange GovLengthRange { get; set; } = new();
    public OnvifIntRange FrameRateRange { get; set; } = new();
    public OnvifIntRange EncodingIntervalRange { get; set; } = new();
}
/// <summary>
/// Extended per-codec options, each adding a bitrate range around the basic options.
/// </summary>
public class OnvifVideoEncoderOptionsExtension //VideoEncoder2ConfigurationOptionsExtension from force struct
{
    public bool JPEGFlag { get; set; } //this specifies whether JPEG is supported and has data
    public OnvifJpegOptions2 JPEG { get; set; } = new();

    public bool MPEG4Flag { get; set; } //this specifies whether MPEG4 is supported and has data
    public OnvifMpeg4Options2 MPEG4 { get; set; } = new();

    public bool H264Flag { get; set; } //this specifies whether H264 is supported and has data
    public OnvifH264Options2 H264 { get; set; } = new();
}
public class OnvifJpegOptions2 //JpegOptions2
{
    public OnvifJpegOptions JpegOptions { get; set; } = new();
    public OnvifIntRange BitrateRange { get; set; } = new();
}
public class OnvifMpeg4Options2 //Mpeg4Options2
{
    public OnvifMpeg4Options Mpeg4Options { get; set; } = new();
    public OnvifIntRange BitrateRange { get; set; } = new();
}
public class OnvifH264Options2 //H264Options2
{
    public OnvifH264Options H264Options { get; set; } = new();
    public OnvifIntRange BitrateRange { get; set; } = new();
}
public class OnvifVideoSourceConfiguration
{
    public string Name { get; set; } = ""; //User readable name. Length up to 64 characters.
    public string Token { get; set; } = ""; //A unique identifier that is used to reference this VideoSource Configuration 
    public int UseCount { get; set; } //this indicates the number of usage
    public string SourceToken { get; set; } = ""; //Reference to the physical input.
    public OnvifIntRectangle Bounds { get; set; } = new(); //Rectangle specifying the Video capturing area.
    public bool ExtensionFlag { get; set; } //this specifies whether Extension is supported and has data
    public OnvifVideoSourceConfigurationExtension Extension { get; set; } = new();
}
public class OnvifVideoSourceConfigurationOptions
{
    public OnvifIntRectangleRange BoundsRange { get; set; } = new(); //Range of the Bounds.
    /// <summary>
    /// Its count is stored separately in SizeVideoSourceTokensAvailable and is not derived from the
    /// list, so keep both in step.
    /// </summary>
    public List<string> VideoSourceTokensAvailable { get; set; } = new();
    public int SizeVideoSourceTokensAvailable { get; set; } //VideoSourceTokensAvailable count in VideoSourceTokensAvailable
    public bool ExtensionFlag { get; set; } //this specifies whether Extension is supported and has data
    public OnvifVideoSourceConfigurationOptionsExtension Extension { get; set; } = new();
}
public class OnvifIntRectangleRange
{
    public OnvifIntRange XRange { get; set; } = new();
    public OnvifIntRange YRange { get; set; } = new();
    public OnvifIntRange WidthRange { get; set; } = new();
    public OnvifIntRange HeightRange { get; set; } = new();
}
public class OnvifVideoSourceConfigurationOptionsExtension //VideoSourceConfigurationOptionsExtension20
{
    public bool RotateFlag { get; set; } //this specifies whether Rotate is supported and has data
    public OnvifRotateOptions Rotate { get; set; } = new();
}
public class OnvifRotateOptions
{
    public bool RotateMode_OFF { get; set; } //Supported rotation mode
    public bool RotateMode_ON { get; set; } //Supported rotation mode
    public bool RotateMode_AUTO { get; set; } //Supported rotation mode
    public bool DegreeListFlag { get; set; } //this specifies whether DegreeList is supported and has list
    public List<int> DegreeList { get; set; } = new(); //Supported rotation degrees in list
    /// <summary>
    /// Must equal DegreeList.Count, since it sizes a native array. Nothing here enforces that.
    /// </summary>
    public int SizeDegreeList { get; set; } //DegreeList count for proper native int array creation 
}
public class OnvifVideoSourceConfigurationExtension //VideoSourceConfigurationExtension
{
    public bool RotateFlag { get; set; } //this specifies whether Rotate is supported and has data
    public OnvifRotate Rotate { get; set; } = new();
}
/// <summary>
/// Degree is meaningful only when DegreeFlag is true.
/// </summary>
public class OnvifRotate
{
    public bool DegreeFlag { get; set; } //this specifies whether Degree is supported and has data
    public OnvifRotateMode Mode { get; set; }
    public int Degree { get; set; }
}
public class OnvifDigitalInput //DigitalInput
{
    public string Token { get; set; } = "";
    public bool IdleStateFlag { get; set; } //this specifies whether the idle state is supported and has data
    public OnvifDigitalIdleState IdleState { get; set; } //Represents the idle state of a digital input. If not specified, the default idle state of the port should be assumed.
}
public class OnvifRelayOutput //RelayOutput
{
    public string Token { get; set; } = ""; //Token that uniquely references a relay output. The token is used as a reference in various operations on the relay output.
    public OnvifRelayOutputSettings Properties { get; set; } = new();
}
public class OnvifRelayOutputSettings
{
    public OnvifRelayMode Mode { get; set; }
    public int DelayTime { get; set; } //The time after which the relay returns to its idle state. 
    public OnvifRelayIdleState IdleState { get; set; } // Defines the idle state of the relay. If not included in a SetRelayOutputSettings request, the device shall leave the idle state unchanged.
}
