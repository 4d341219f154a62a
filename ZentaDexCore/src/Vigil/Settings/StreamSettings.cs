namespace Vigil.Settings.CameraSettings.StreamSettings
{
    /// <summary>
    /// One capability object of the camera's capability.cgi JSON answer.
    /// </summary>
    public class StreamCapability
    {
        public List<StreamCapabilityItem> basic { get; set; } = new List<StreamCapabilityItem>();
    }

    public class StreamCapabilityItem
    {
        public string name { get; set; }
        public string presentation { get; set; }
        public StreamCapabilityValue value { get; set; }
    }

    /// <summary>
    /// A range (min, max) or a list of options, each [value, label].
    /// </summary>
    public class StreamCapabilityValue
    {
        public int min { get; set; }
        public int max { get; set; }
        public List<List<string>> option { get; set; } = new List<List<string>>();
    }

    public class CodecOptions
    {
        public List<string> Profile { get; set; }
        public List<string> BitrateMode { get; set; }
        public int MinGOP { get; set; }
        public int MaxGOP { get; set; }
        public int MinTargetBitrate { get; set; }
        public int MaxTargetBitrate { get; set; }
        public List<string> SmartStream { get; set; }
        public List<string> ExtensionOption { get; set; }
    }

    public class StreamOptions
    {
        public int DescriptionMaxLength { get; set; }
        public List<string> FrameRate { get; set; }
        public List<string> Resolution { get; set; }
        public int MinQuality { get; set; }
        public int MaxQuality { get; set; }
        public Dictionary<string, CodecOptions> Codec { get; set; }
    }

    /// <summary>
    /// One stream's settings as the client shows them (keys), with the options the camera offers.
    /// </summary>
    public class StreamConfig
    {
        public StreamOptions AvailableStreamOptions { get; set; }
        public string Codec { get; set; }
        public string Description { get; set; }
        public string Resolution { get; set; }
        public string FrameRate { get; set; }
        public int GOP { get; set; }
        public string Profile { get; set; }
        public string BitrateMode { get; set; }
        public int TargetBitrate { get; set; }
        public int Quality { get; set; }
        public string SmartStream { get; set; }
        public string ExtensionOption { get; set; }
    }

    /// <summary>
    /// Converts between the camera's basic.cgi values and the keys the client sees (the option
    /// labels of the capability list). Values without a known key pass through unchanged.
    /// </summary>
    public class StreamConfigConvert
    {
        private static readonly Dictionary<string, string> codecs = new(StringComparer.OrdinalIgnoreCase)
        {
            ["h264"] = "H.264",
            ["h265"] = "H.265",
            ["mjpeg"] = "MJPEG",
        };

        private static string ToKey(Dictionary<string, string> map, string value) =>
            value != null && map.TryGetValue(value, out string key) ? key : value;

        private static string ToValue(Dictionary<string, string> map, string key) =>
            map.FirstOrDefault(p => string.Equals(p.Value, key, StringComparison.OrdinalIgnoreCase)).Key ?? key;

        public string CodecToKey(string value) => ToKey(codecs, value);
        public string CodecToValue(string key) => ToValue(codecs, key);
        public string ProfileToKey(string value) => value;
        public string ProfileToValue(string key) => key;
        public string BitrateModeToKey(string value) => value;
        public string BitrateModeToValue(string key) => key;
        public string SmartStreamToKey(string value) => value;
        public string SmartStreamToValue(string key) => key;
        public string ExtensionOptionToKey(string value) => value;
        public string ExtensionOptionToValue(string key) => key;
    }
}
