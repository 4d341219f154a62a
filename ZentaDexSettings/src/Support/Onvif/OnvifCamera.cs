/*
 * Plain data classes describing ONVIF cameras: a discovered camera's address, credentials, ports
 * and authentication state, and a fuller per-camera record of media profiles, video sources,
 * capabilities and an error code. Imaging options and imaging settings are kept as separate
 * classes that share most field names, and OnvifExposure pairs each value with a boolean of the
 * same name plus Flag. Strings and lists start empty and most nested objects start as fresh
 * instances, so a newly built object can be read several levels deep without null checks. The
 * classes hold no logic; filling and reading them is done by callers.
 */
namespace ZentaDex.Settings.Support.Onvif
{
	/// <summary>
	/// Holds cameras in a list that starts empty, so it can be appended to without being created
	/// first.
	/// </summary>
	public class OnvifCameraList
	{
		public List<OnvifCamera> CameraList { get; set; } = new();
	}

	// Onvif Camera Controls
	public class OnvifCamera
	{
		public string Name { get; set; } = "";
		public string DiscoveryIP { get; set; } = "";
		public string UserName { get; set; } = "";
		/// <summary>
		/// Kept as a plain string next to UserName on the same object.
		/// </summary>
		public string Password { get; set; } = "";
		public bool HTTPS { get; set; }
		/// <summary>
		/// Two separate port fields are kept, and the HTTPS boolean sits beside them.
		/// </summary>
		public int WebPort { get; set; }
		public int WebPortHTTPS { get; set; }
		/// <summary>
		/// Three separate booleans that all start false, one for the given credentials and two for
		/// the default-credential attempt.
		/// </summary>
		public bool AuthFailed { get; set; }
		public bool DefaultAuthAttempted { get; set; }
		public bool DefaultAuthFailed { get; set; }
		public OnvifCameraNetworkInfo NetworkInfo { get; set; } = new OnvifCameraNetworkInfo();
		public OnvifDeviceInformation DeviceInfo { get; set; } = new OnvifDeviceInformation();
		/// <summary>
		/// Starts at -1 rather than the int default of 0, so an unset type can be told apart from
		/// type 0.
		/// </summary>
		public int VigilIPCamType { get; set; } = -1;
	}

	/// <summary>
	/// Repeats the connection and authentication fields of OnvifCamera without name or credentials,
	/// and adds profiles, video sources, capabilities and an error code.
	/// </summary>
	public class OnvifCameraInfo
	{
		public bool HTTPS { get; set; }
		public int WebPort { get; set; }
		public int WebPortHTTPS { get; set; }
		public bool AuthFailed { get; set; }
		public OnvifCameraNetworkInfo NetworkInfo { get; set; } = new OnvifCameraNetworkInfo();
		public OnvifDeviceInformation DeviceInfo { get; set; } = new OnvifDeviceInformation();
		public List<OnvifProfile> MediaProfiles { get; set; } = new();
		public List<OnvifVideoSource> VideoSources { get; set; } = new();
		public OnvifCapabilities Capabilities { get; set; } = new OnvifCapabilities();
		public OnvifRet ErrCode { get; set; }
	};

	public class OnvifCapabilities
	{
		public OnvifImagingCapabilities Image { get; set; } = new OnvifImagingCapabilities();
		public OnvifMediaCapabilities2 Media2 { get; set; } = new OnvifMediaCapabilities2();
		public OnvifDevicesCapabilities Device { get; set; } = new OnvifDevicesCapabilities();
	}

	public class OnvifDevicesCapabilities
	{
		public bool HttpFirmwareUpgrade { get; set; }
		public OnvifVersion Version { get; set; } = new OnvifVersion();
	}

	public class OnvifImagingCapabilities
	{
		public bool Support { get; set; } = false;
	}

	public class OnvifMediaCapabilities2
	{
		public bool Support { get; set; } = false;
	}

	public class OnvifVersion
	{
		public int Major { get; set; }
		public int Minor { get; set; }
	}

	public class OnvifProfile
	{
		public string Name { get; set; } = "";
		public string Token { get; set; } = "";
		/// <summary>
		/// Starts as an empty string until a caller fills it in.
		/// </summary>
		public string StreamURI { get; set; } = "";
		public List<OnvifVideoEncoder> VideoEncoders { get; set; } = new();
		public List<OnvifVideoSourceConfiguration> VideoSourceConfigs { get; set; } = new();
	}

	public class OnvifResolution
	{
		public int Width { get; set; }
		public int Height { get; set; }
	}

	public class OnvifBitrateControl
	{
		public int BitrateLimit { get; set; }
		public int ConstantBitRate { get; set; }
		public int FrameRateLimit { get; set; }
		public int EncodingInterval { get; set; }
		/// <summary>
		/// Empty parameterless constructor, so all four limits start at zero.
		/// </summary>
		public OnvifBitrateControl()
		{
		}
	}

	public class OnvifVideoSource
	{
		public string Token { get; set; } = "";
		public OnvifResolution Resolution { get; set; } = new OnvifResolution();
		/// <summary>
		/// Stored as a double, while the frame rate limit in OnvifBitrateControl is an int.
		/// </summary>
		public double FrameRate { get; set; } // For internal use
	}

	/// <summary>
	/// The empty primary constructor acts as a plain parameterless constructor.
	/// </summary>
	public class OnvifImagingOptions()
	{
		public OnvifBacklightCompensationOptions BacklightCompensation { get; set; } = new OnvifBacklightCompensationOptions();
		/// <summary>
		/// Three independent booleans, so more than one mode can be true at once;
		/// OnvifImagingSettings holds a single IrCutFilter value instead.
		/// </summary>
		public bool IrCutFilterMode_ON { get; set; }
		public bool IrCutFilterMode_OFF { get; set; }
		public bool IrCutFilterMode_AUTO { get; set; }
		public bool BacklightCompensationFlag { get; set; }
		public bool BrightnessFlag { get; set; }
		public bool ColorSaturationFlag { get; set; }
		public bool ContrastFlag { get; set; }
		public bool ExposureFlag { get; set; }
		public bool FocusFlag { get; set; }
		public bool SharpnessFlag { get; set; }
		public bool WideDynamicRangeFlag { get; set; }
		public bool WhiteBalanceFlag { get; set; }
		/// <summary>
		/// Options hold a range for each of these values, while OnvifImagingSettings holds one
		/// double for each.
		/// </summary>
		public OnvifFloatRange Brightness { get; set; } = new OnvifFloatRange();
		public OnvifFloatRange ColorSaturation { get; set; } = new OnvifFloatRange();
		public OnvifFloatRange Contrast { get; set; } = new OnvifFloatRange();
		public OnvifExposureOptions Exposure { get; set; } = new OnvifExposureOptions();
		public OnvifFocusOptions Focus { get; set; } = new OnvifFocusOptions();
		public OnvifFloatRange Sharpness { get; set; } = new OnvifFloatRange();
		public OnvifWideDynamicRangeOptions WideDynamicRange { get; set; } = new OnvifWideDynamicRangeOptions();
		public OnvifWhiteBalanceOptions WhiteBalance { get; set; } = new OnvifWhiteBalanceOptions();
	}

	public class OnvifImagingSettings
	{
		public OnvifBacklightCompensation BacklightCompensation { get; set; } = new OnvifBacklightCompensation();
		public bool BacklightCompensationFlag { get; set; }
		public bool BrightnessFlag { get; set; }
		public bool ColorSaturationFlag { get; set; }
		public bool ContrastFlag { get; set; }
		public bool ExposureFlag { get; set; }
		public bool FocusFlag { get; set; }
		/// <summary>
		/// Has no matching Flag in OnvifImagingOptions, which uses the three IrCutFilterMode
		/// booleans instead.
		/// </summary>
		public bool IrCutFilterFlag { get; set; }
		public bool SharpnessFlag { get; set; }
		public bool WideDynamicRangeFlag { get; set; }
		public bool WhiteBalanceFlag { get; set; }
		public double Brightness { get; set; }
		public double ColorSaturation { get; set; }
		public double Contrast { get; set; }
		public OnvifExposure Exposure { get; set; } = new OnvifExposure();
		public OnvifFocus Focus { get; set; } = new OnvifFocus();
		public OnvifIrCutFilterMode IrCutFilter { get; set; }
		public double Sharpness { get; set; }
		public OnvifWideDynamicRange WideDynamicRange { get; set; } = new OnvifWideDynamicRange();
		public OnvifWhiteBalance WhiteBalance { get; set; } = new OnvifWhiteBalance();
	}

	public class OnvifBacklightCompensation
	{
		public bool LevelFlag { get; set; }
		public OnvifBacklightCompensationMode Mode { get; set; }
		public double Level { get; set; }
	}

	public class OnvifExposure
	{
		public bool PriorityFlag { get; set; }
		public bool MinExposureTimeFlag { get; set; }
		public bool MaxExposureTimeFlag { get; set; }
		public bool MinGainFlag { get; set; }
		public bool MaxGainFlag { get; set; }
		public bool MinIrisFlag { get; set; }
		public bool MaxIrisFlag { get; set; }
		public bool ExposureTimeFlag { get; set; }
		public bool GainFlag { get; set; }
		public bool IrisFlag { get; set; }
		public OnvifExposureMode Mode { get; set; }
		public OnvifExposurePriority Priority { get; set; }
		/// <summary>
		/// Minimum and maximum pairs sit beside the single ExposureTime, Gain and Iris values, and
		/// each has its own Flag above.
		/// </summary>
		public double MinExposureTime { get; set; }
		public double MaxExposureTime { get; set; }
		public double MinGain { get; set; }
		public double MaxGain { get; set; }
		public double MinIris { get; set; }
		public double MaxIris { get; set; }
		public double ExposureTime { get; set; }
		public double Gain { get; set; }
		public double Iris { get; set; }
		public OnvifWindow Window { get; set; } = new OnvifWindow();
	}
}
