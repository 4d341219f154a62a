/*
 * Plain settings data for external analytics devices. The root keeps a list of devices. Each
 * device carries its connection details (address, credentials, HTTP and HTTPS ports), the camera
 * and channel it maps to, which kinds of data to collect, and a list of rule maps. A rule map
 * links a named rule to a numeric rule ID, with display, priority, privacy and plate-reading
 * options.
 */
using System;
using System.Collections.Generic;
using ZentaDex.Settings.Support;

namespace ZentaDex.Settings.Configuration.ExternalAnalytics
{
    public class VigilAnalyticsDevice : VigilSettingsBase<VigilAnalyticsDevice>
    {
        public int DeviceTypeID { get; set; } = -1;
        public int VigilCameraNumber { get; set; } = -1;
        public int VigilCameraChannel { get; set; } = -1;
        /// <summary>
        /// Both port values are kept side by side with the UseHTTPS flag, so switching the flag
        /// leaves either port's stored value untouched.
        /// </summary>
        public bool UseHTTPS { get; set; } = false;
        public int HTTPPort { get; set; } = 80;
        public int HTTPSPort { get; set; } = 443;
        public string IpAddress { get; set; } = "";
        public string Username { get; set; } = "";
        public string Password { get; set; } = "";
        public int VigilFrameDelay { get; set; } = 1;
        /// <summary>
        /// Of the collection switches, only CollectCounters starts enabled.
        /// </summary>
        public bool CollectStatistics { get; set; } = false;
        public bool CollectObjects { get; set; } = false;
        public bool CollectObjectColors { get; set; } = false;
        public bool CollectObjectDemographics { get; set; } = false;
        public bool CollectObjectFaces { get; set; } = false;
        public bool CollectCounters { get; set; } = true;
        public bool CollectedDataIsPrivate { get; set; } = false;
        public string DataURL { get; set; } = "";
        public bool DisplayCountersInVigil { get; set; } = true;
        public bool ANPREnabled { get; set; }
        public int AlarmEventSendDelay { get; set; }
        /// <summary>
        /// The initializer runs on every construction, so each new device gets a different GUID
        /// string until a stored value is assigned over it.
        /// </summary>
        public string Key { get; set; } = Guid.NewGuid().ToString();
        public List<VigilAnalyticRuleMap> Rules { get; set; } = new List<VigilAnalyticRuleMap>();
        public bool Enabled { get; set; }
        public int DataChannel { get; set; }
    }
    public class VigilAnalyticRuleMap : VigilSettingsBase<VigilAnalyticRuleMap>
    {
        public string Name { get; set; } = "";
        public string ExclusiveName { get; set; } = "";
        public int VigilRuleID { get; set; } = -1;
        public bool Enabled { get; set; } = true;
        public bool IsPrivate { get; set; } = false;
        public bool Silent { get; set; } = true;
        /// <summary>
        /// A new rule map starts enabled, not private and silent, with display option Always and
        /// priority 1. ANPREventPlates is a single string rather than a list.
        /// </summary>
        public EnumAnalyticsDisplayType DisplayOption { get; set; } = EnumAnalyticsDisplayType.Always;
        public int Priority { get; set; } = 1;
        public string ANPREventPlates { get; set; } = "";
        public double ANPREventMinConfidence { get; set; } = 0.5;
        public bool IsANPRRule { get; set; } = false;
    }
    public class VigilExternalAnalyticsRoot : VigilSettingsBase<VigilExternalAnalyticsRoot>
    {
        public List<VigilAnalyticsDevice> Devices { get; set; } = new List<VigilAnalyticsDevice>();
    }
}
