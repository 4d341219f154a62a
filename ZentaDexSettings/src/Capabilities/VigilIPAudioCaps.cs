namespace ZentaDex.Settings.Capabilities
{
    /// <summary>
    /// Defaults for one IP audio device type, keyed by TypeID in ZentaDexCaps.IPAudioCaps.
    /// </summary>
    public class VigilIPAudioCaps
    {
        public int TypeID { get; set; }
        public string Name { get; set; } = "";
        public string DisplayName { get; set; } = "";
        public string DefaultUserName { get; set; } = "";
        public string DefaultPassword { get; set; } = "";
        /// <summary>
        /// Defaults used when the type supplies none: a 30 timeout, a loopback address and port 80.
        /// </summary>
        public int DefaultTimeout { get; set; } = 30;
        public string DefaultURL { get; set; } = "127.0.0.1";
        public int Port { get; set; } = 80;
        public bool RTSPAudio { get; set; }
    }
}
