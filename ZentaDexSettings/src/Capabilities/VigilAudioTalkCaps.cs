namespace ZentaDex.Settings.Capabilities
{
    /// <summary>
    /// One audio talk device type, keyed by TypeID in ZentaDexCaps.AudioTalkDeviceCaps.
    /// </summary>
    public class VigilAudioTalkCaps
    {
        public int TypeID { get; set; }
        public string Name { get; set; } = "";
        public string DisplayName { get; set; } = "";
        public bool SupportsSIP { get; set; }
        public bool SupportsHTTP { get; set; }
        public bool SupportsRTSP { get; set; }
        public bool SupportsHTTPAuth { get; set; }
    }
}
