/*
 * Defines integer codes for ONVIF camera settings (profiles, exposure, white balance, focus,
 * rotation, IR cut filter, encoding, relay and digital idle states, date-time mode) and the
 * OnvifRet result codes.
 */
namespace ZentaDex.Settings.Support.Onvif
{
    public enum OnvifH264Profile
    {
        Baseline,
        Main,
        Extended,
        High
    }
    public enum OnvifMpeg4Profile
    {
        SP,
        ASP
    }
    public enum OnvifExposurePriority
    {
        LowNoise,
        FrameRate
    }
    public enum OnvifExposureMode
    {
        AUTO,
        MANUAL,
        Auto = AUTO,
        Manual = MANUAL,
    }
    public enum OnvifWhiteBalanceMode
    {
        AUTO,
        MANUAL,
    }
    public enum OnvifBacklightCompensationMode
    {
        OFF,
        ON
    }
    public enum OnvifAutoFocusMode
    {
        AUTO,
        MANUAL
    }
    public enum OnvifWideDynamicMode
    {
        OFF,
        ON
    }
    public enum OnvifRotateMode
    {
        OFF,
        ON,
        AUTO,
        Unknown = -1,
    }
    /// <summary>
    /// Unlike the OFF-first enums above, ON is 0 and OFF is 1 here, so a value cannot be passed
    /// between these enums by number. Unknown is -1.
    /// </summary>
    public enum OnvifIrCutFilterMode
    {
        ON,
        OFF,
        AUTO,
        Unknown = -1,
    }
    /// <summary>
    /// Unknown is -1, so implicit numbering gives JPEG 0, MPEG4 1 and H264 2.
    /// </summary>
    public enum OnvifVideoEncoding
    {
        Unknown = -1,
        JPEG,
        MPEG4,
        H264
    }
    public enum OnvifDigitalIdleState
    {
        Closed,
        Open
    }
    public enum OnvifRelayIdleState
    {
        Closed,
        Open
    }
    public enum OnvifRelayMode
    {
        Monostable,
        Bistable
    }
    public enum OnvifSetDateTimeType
    {
        Manual,
        NTP
    }
    /// <summary>
    /// Success is 0 and every failure code is negative, so a test for a result below 0 catches any
    /// error.
    /// </summary>
    public enum OnvifRet
    {
        OK = 0,                      // ok
        ERR_ConnFailure = -1,        // connection failed
        ERR_MallocFailure = -2,      // no memory
        ERR_NotSupportHttps = -3,	 // do not support https
        ERR_RecvTimeout = -4,        // received time out
        ERR_InvalidContentType = -5, // invalid received content type,
        ERR_NullContent = -6,        // received null content
        ERR_ParseFailed = -7,        // received content could not be parsed
        ERR_HandleFailed = -8,       // received content was not what we expected
        ERR_HttpResponseError = -9,  // http response error
    }
}
