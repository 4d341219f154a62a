namespace ZentaDex.Settings.Configuration.OS
{
    /// <summary>
    /// One network interface of the server and its address settings.
    /// </summary>
    public class NetworkInterface : VigilSettingsBase<NetworkInterface>
    {
        /// <summary>
        /// ID is a string and defaults to empty, so interfaces never given an ID all share the same
        /// value.
        /// </summary>
        public string ID { get; set; } = "";
        public string Name { get; set; } = "";
        public string Description { get; set; } = "";
        public bool IsUP { get; set; }
        public bool Unmanaged { get; set; }
        public bool DHCP { get; set; }
        public string IPAddress { get; set; } = "";
        public string SubnetMask { get; set; } = "";
        public string Gateway { get; set; } = "";
        public bool UsingCustomDNS { get; set; }
        public string PrimaryDNS { get; set; } = "";
        public string SecondaryDNS { get; set; } = "";
    }
}
