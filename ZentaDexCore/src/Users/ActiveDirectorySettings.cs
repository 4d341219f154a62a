/*
 * Holds the directory connection options and the map from local group names to directory DNs,
 * which ActiveDirectory.SetSettings sends to the service field by field.
 */
using System.Collections.Generic;

namespace ZentaDex.Core.Users
{
    internal class ActiveDirectorySettings
    {
        public bool Enabled { get; set; }
        public string Domain { get; set; }
        public bool UseSSL { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public bool UseVCMProxy { get; set; }
        public string VCMServerAddress { get; set; }
        public int RefreshIntervalSeconds { get; set; }
        /// <summary>
        /// Starts empty, so a new instance sends no group mappings.
        /// </summary>
        public Dictionary<string, string> VigilGroupToDN { get; set; } = new Dictionary<string, string>();
    }
}
