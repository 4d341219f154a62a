namespace ZentaDex.Analytics
{
    /// <summary>
    /// An entry for dialup vs non dialup ips
    /// </summary>
    class IPListEntry
    {
        /// <summary>
        /// All three properties start null rather than empty, so callers must check before using
        /// them.
        /// </summary>
        public string IP { get; set; } = null;

        /// <summary>
        /// ex. "DIALUP"
        /// </summary>
        public string DialupEntry { get; set; } = null;

        /// <summary>
        /// ex. "dialup"
        /// </summary>
        public string Name { get; set; } = null;
    }
}
