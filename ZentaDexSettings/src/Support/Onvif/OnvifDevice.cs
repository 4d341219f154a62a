namespace ZentaDex.Settings.Support.Onvif
{
	public class OnvifDeviceInformation
	{
		public string Manufacturer { get; set; } = "";
		public string Model { get; set; } = "";
		public string FirmwareVersion { get; set; } = "";
		public string SerialNumber { get; set; } = "";
		public string HardwareId { get; set; } = "";
	}

	public class OnvifCameraNetworkInfo
	{
		public string MAC { get; set; } = "";
		public string IP { get; set; } = "";
		public string SubnetMask { get; set; } = "";
		public string Gateway { get; set; } = "";
		public string DNS { get; set; } = "";
		public bool DHCP { get; set; }
	}

	/// <summary>
	/// Video encoder of a media profile.
	/// </summary>
	public class OnvifVideoEncoder
	{
		public string Token { get; set; } = "";
		public string Encoding { get; set; } = "";
		public OnvifResolution Resolution { get; set; } = new OnvifResolution();
		public OnvifBitrateControl BitrateControl { get; set; } = new OnvifBitrateControl();
	}

	public class OnvifVideoRateControl
	{
		public int FrameRateLimit { get; set; }
		public int BitrateLimit { get; set; }
		public bool ConstantBitRate { get; set; }
	}

	/// <summary>
	/// Exposure window; no member of it is read here.
	/// </summary>
	public class OnvifWindow
	{
	}

	/// <summary>
	/// Video capturing area of a source configuration; no member of it is read here.
	/// </summary>
	public class OnvifIntRectangle
	{
	}
}
