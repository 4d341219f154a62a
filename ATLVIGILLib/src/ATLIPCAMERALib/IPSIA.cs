/*
 * Plain value structs carry IP camera settings, and the IPSIA interface reads and writes them per
 * channel or per device ID. The structs hold data only. Each Options struct pairs Min/Max fields
 * that mirror a config struct's field names. Because every type here is a struct, assignment
 * copies all fields, so a Set call receives its own copy.
 */
namespace ATLIPCAMERALib
{
	public struct SetDigitalInput
	{
		public string sDigitalInputToken;
		public string sDigitalInputMode;
	}

	public struct ProfileSettings
	{
		public string sProfileName;
		public string sProfileToken;
		/// <summary>
		/// ProfileSettings embeds both configs by value, so copying a ProfileSettings also copies
		/// its source and encoder config, and editing the copy's stVideoEncConfig leaves the
		/// original unchanged.
		/// </summary>
		public VideoSourceConfig stVideoSrcConfig;
		public VideoEncoderConfig stVideoEncConfig;
	}

	public struct RelayOutputInfo
	{
		/// <summary>
		/// nRelayOutputCount is the one field beyond SetRelayOutput's four, and nothing here ties
		/// that count to the single token this struct holds.
		/// </summary>
		public int nRelayOutputCount;
		public string sRelayOutputToken;
		public string sRelayOutputMode;
		public string sRelayOutputDelayTime;
		public string sRelayOutputIdleState;
	}

	public struct SetRelayOutput
	{
		public string sRelayOutputToken;
		public string sRelayOutputMode;
		public string sRelayOutputDelayTime;
		public string sRelayOutputIdleState;
	}

	public struct StreamInfo
	{
		/// <summary>
		/// Every stream value is a string, including bit rate, frame rate and both resolution
		/// parts, so the implementation decides how to parse and format them.
		/// </summary>
		public string sConstantBitRate;
		public string sFixedQuality;
		public string sKeyFrameInterval;
		public string sMaxFrameRate;
		public string sVideoResolutionHeight;
		public string sVideoResolutionWidth;
		public string sVideoCodecType;
		public string sVideoQualityControlType;
	}

	public struct VideoInputInfo
	{
		public string sPowerLineFrequencyMode;
		public string sWhiteBalanceMode;
		public string sWhiteBalanceLevel;
		public string sExposureMode;
		public string sBrightnessLevel;
		public string sGainLevel;
		public string sContrastLevel;
		public string sSharpnessLevel;
		public string sSaturationLevel;
		public string sHueLevel;
		public string sCrGainLevel;
		public string sCbGainLevel;
	}

	public struct ProfileInfo
	{
		public string sProfileName;
		public string sProfileToken;
	}

	public struct VideoEncOptions
	{
		/// <summary>
		/// Each Min/Max pair gives a range for one encoder parameter, and nothing in these structs
		/// checks that Min is at most Max.
		/// </summary>
		public string sEncoderType;
		public int nMinBitRate;
		public int nMaxBitRate;
		public int nMinQuality;
		public int nMaxQuality;
		public int nMinFrameRate;
		public int nMaxFrameRate;
		public int nMinKeyFrameInterval;
		public int nMaxKeyFrameInterval;
		public int nMinGovLength;
		public int nMaxGovLength;
		public string sResolution;
	}

	public struct VideoEncoderConfig
	{
		public string sName;
		public string sVideoEncoderToken;
		public string sEncodeType;
		public string sResolution;
		public int nQuality;
		public int nFrameRate;
		public int nBitRate;
		public int nKeyFrameInterval;
	}

	public struct VideoEncoderOptions
	{
		/// <summary>
		/// Each codec gets its own VideoEncOptions, with separate ranges and its own sResolution.
		/// </summary>
		public VideoEncOptions stH264Options;
		public VideoEncOptions stMPEG4Options;
		public VideoEncOptions stJPEGOptions;
	}

	public struct VideoSourceConfig
	{
		public string sVideoSourceToken;
		public int nBrightness;
		public int nSaturation;
		public int nContrast;
		public int nSharpness;
		public string sBacklightCompensationMode;
		public int nBacklightCompensationLevel;
		public string sWhitBanlanceMode;
		public int nWhiteBalanceCb;
		public int nWhiteBalanceCr;
	}

	public struct VideoSourceOptions
	{
		/// <summary>
		/// These bounds match VideoSourceConfig's numeric fields by name, but no code here clamps a
		/// config to them.
		/// </summary>
		public int nMinBrightness;
		public int nMaxBrightness;
		public int nMinSaturation;
		public int nMaxSaturation;
		public int nMinContrast;
		public int nMaxContrast;
		public int nMinSharpness;
		public int nMaxSharpness;
		public string sBacklightCompensationMode;
		public int nMinBacklightCompensationLevel;
		public int nMaxBacklightCompensationLevel;
		public string sWhitBanlanceMode;
		public int nMinWhiteBalanceCb;
		public int nMaxWhiteBalanceCb;
		public int nMinWhiteBalanceCr;
		public int nMaxWhiteBalanceCr;
	}
	/// <summary>
	/// Per-device settings contract; InitSettings is meant to come before the channel or ID based
	/// getters and setters, since it supplies address and credentials.
	/// </summary>
	public interface IPSIA
	{
		bool InitSettings(string strIPAddress, string strUserName, string strPassWord, long Port, long ID);
		/// <summary>
		/// The Get methods fill in the caller's settings struct, passed by reference.
		/// </summary>
		void GetStreamInfo(long Channel, ref StreamInfo pSettings);
		/// <summary>
		/// Set methods take the struct by value, so the implementation works on a copy and cannot
		/// alter the caller's struct; the bool result is the only success signal.
		/// </summary>
		bool SetStreamInfo(long Channel, StreamInfo pSettings);
		void GetVideoInfo(long Channel, ref VideoInputInfo pSettings);
		bool SetVideoInfo(long Channel, VideoInputInfo pSettings);
		bool SetAudioSourceInfo(long Channel, AudioSourceInfo pSettings);
		void GetAudioSourceInfo(long Channel, ref AudioSourceInfo pSettings);
		bool SetAudioCodecInfo(long Channel, AudioCodecInfo pSettings);
		void GetAudioCodecInfo(long Channel, ref AudioCodecInfo pSettings);
		/// <summary>
		/// Relay and digital input calls take a device ID rather than a channel; the getters take
		/// no ID at all.
		/// </summary>
		void GetRelayOutputSettings(ref RelayOutputInfo pSettings);
		bool SetRelayOutputSettings(long ID, RelayOutputInfo pSettings);
		/// <summary>
		/// LogicState is passed as text, not a bool, so its accepted values depend on the
		/// implementation.
		/// </summary>
		bool TestRelayOutput(long ID, string LogicState);
		void GetDigitalInputSettings(ref DigitalInputInfo pSettings);
		bool SetDigitalInputSettings(long ID, DigitalInputInfo pSettings);
		/// <summary>
		/// TestDigitalInput takes only the device ID, whereas TestRelayOutput also takes a logic
		/// state.
		/// </summary>
		bool TestDigitalInput(long ID);
	}
}
