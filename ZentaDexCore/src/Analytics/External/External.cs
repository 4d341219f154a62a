/*
 * Holds the settings of an external analytics device, plus a table of capability flags for a
 * device type, and turns them into Request parameters or reads them back from a Parser.
 * AnalyticsDevice owns a dictionary of RuleMap objects keyed by rule name. When it is serialized,
 * every rule is written into a separate Request whose data is Base64-encoded into a single Rules
 * parameter. FromParser reverses this by decoding that parameter into a fresh Parser and reading
 * one rule per record. Enums travel as their integer values and booleans as their ToString text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ATLEXTERNALANALYTICSLib;
using ATLIPCAMERALib;
using ATLPARSERLib;
using ATLREQUESTLib;
using Vigil.Utils;

namespace ZentaDex.Core.Analytics.External
{
    internal class AnalyticsDevice
    {
        #region Variables, Getter & Setter

        public int VigilCameraNumber { get; set; }
        public eAnalyticsDeviceType DeviceType { get; set; }
        public int HTTPPort { get; set; }
        public int HTTPSPort { get; set; }
        public bool UseHTTPS { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public int VigilFrameDelay { get; set; }
        public bool CollectCounters { get; set; }
        public bool CollectStatistics { get; set; }
        public bool CollectedDataIsPrivate { get; set; }
        public string DataURL { get; set; }
        public bool DisplayCountersInVigil { get; set; }
        public int AlarmEventSendDelay { get; set; }
        public bool Enabled { get; set; }
        public string Key { get; set; }
        public Dictionary<string, RuleMap> Rules { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Each new instance gets a fresh GUID as Key, so two new devices never share a key until
        /// FromParser overwrites it. Properties not set here keep type defaults, so UseHTTPS,
        /// CollectStatistics, CollectedDataIsPrivate and Enabled start false and
        /// AlarmEventSendDelay starts at 0.
        /// </summary>
        public AnalyticsDevice()
        {
            Key = Guid.NewGuid().ToString();
            HTTPPort = 80;
            HTTPSPort = 443;
            VigilFrameDelay = 1;
            CollectCounters = true;
            DisplayCountersInVigil = true;
            Rules = new Dictionary<string, RuleMap>();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The first rule stored under a name wins: a later RuleMap with the same Name is ignored
        /// rather than replacing it. A null Name makes the dictionary throw ArgumentNullException.
        /// </summary>
        public void AddRule(RuleMap oRuleMap)
        {
            if (!Rules.ContainsKey(oRuleMap.Name))
            {
                Rules[oRuleMap.Name] = oRuleMap;
            }
        }

        public void ClearRules()
        {
            Rules.Clear();
        }

        public bool RuleExists(string sRuleName)
        {
            return Rules.ContainsKey(sRuleName);
        }

        public void ToRequest(Request request)
        {
            request.AddParam("VigilCameraNumber", VigilCameraNumber.ToString());
            request.AddParam("DeviceType", ((int)DeviceType).ToString());
            request.AddParam("HTTPPort", HTTPPort.ToString());
            request.AddParam("HTTPSPort", HTTPSPort.ToString());
            request.AddParam("UseHTTPS", UseHTTPS.ToString());
            request.AddParam("Username", Username);
            request.AddParam("Password", Password);
            request.AddParam("VigilFrameDelay", VigilFrameDelay.ToString());
            request.AddParam("CollectCounters", CollectCounters.ToString());
            request.AddParam("CollectStatistics", CollectStatistics.ToString());
            request.AddParam("CollectedDataIsPrivate", CollectedDataIsPrivate.ToString());
            request.AddParam("DataURL", DataURL);
            request.AddParam("DisplayCountersInVigil", DisplayCountersInVigil.ToString());
            request.AddParam("AlarmEventSendDelay", AlarmEventSendDelay.ToString());
            request.AddParam("Enabled", Enabled.ToString());
            request.AddParam("Key", Key);

            // Rules are written into their own Request so their fields cannot collide with device
            // parameter names such as Key or Enabled. Base64 then carries the whole nested block
            // as one value.
            var reqRuleList = new Request();
            foreach (var oRuleMap in Rules.Values)
            {
                oRuleMap.ToRequest(reqRuleList);
            }

            // With zero rules the nested data is empty and no Rules parameter is written at all,
            // which FromParser reads back as no rules.
            if (reqRuleList.Data().Length > 0)
            {
                // The bytes come from Encoding.Default, the same encoding FromParser uses to
                // decode them. If the two sides used different encodings, non-ASCII text in rule
                // fields would not survive the round trip.
                request.AddParam("Rules", Convert.ToBase64String(Encoding.Default.GetBytes(reqRuleList.Data())));
            }
        }

        /// <summary>
        /// Each field is read with the property's current value as its fallback, so a field missing
        /// from the data keeps what the object already held, for example HTTPPort 80 from the
        /// constructor.
        /// </summary>
        public void FromParser(Parser pars)
        {
            VigilCameraNumber = pars.Field("VigilCameraNumber", "").ToInt32WithDefault(VigilCameraNumber);
            DeviceType = (eAnalyticsDeviceType)pars.Field("DeviceType", "").ToInt32WithDefault((int)DeviceType);
            HTTPPort = pars.Field("HTTPPort", "").ToInt32WithDefault(HTTPPort);
            HTTPSPort = pars.Field("HTTPSPort", "").ToInt32WithDefault(HTTPSPort);

            UseHTTPS = pars.Field("UseHTTPS", "").ToBooleanVerboseWithDefault(UseHTTPS);
            Username = pars.Field("Username", Username);
            Password = pars.Field("Password", Password);
            VigilFrameDelay = pars.Field("VigilFrameDelay", "").ToInt32WithDefault(VigilFrameDelay);
            CollectCounters = pars.Field("CollectCounters", "").ToBooleanVerboseWithDefault(CollectCounters);
            CollectStatistics = pars.Field("CollectStatistics", "").ToBooleanVerboseWithDefault(CollectStatistics);
            CollectedDataIsPrivate = pars.Field("CollectedDataIsPrivate", "").ToBooleanVerboseWithDefault(CollectedDataIsPrivate);
            DataURL = pars.Field("DataURL", DataURL);
            DisplayCountersInVigil = pars.Field("DisplayCountersInVigil", "").ToBooleanVerboseWithDefault(DisplayCountersInVigil);
            AlarmEventSendDelay = pars.Field("AlarmEventSendDelay", "").ToInt32WithDefault(AlarmEventSendDelay);
            Enabled = pars.Field("Enabled", "").ToBooleanVerboseWithDefault(Enabled);
            Key = pars.Field("Key", Key);

            var rulesBuilder = new StringBuilder();
            // An absent or empty Rules field leaves the builder empty, so the nested Parser below
            // starts with no data.
            if (pars.Field("Rules", "").Length > 0)
            {
                rulesBuilder.Append(Encoding.Default.GetString(Convert.FromBase64String(pars.Field("Rules", ""))));
            }

            var rules = new Parser { Data = rulesBuilder.ToString() };

            rules.DataEnd();
            // Records are read until one has an empty Name. Each pass loads one RuleMap, and
            // MoveNext then advances to the next record. Rules are added to the existing
            // dictionary without clearing it, so call ClearRules first to replace the set rather
            // than merge into it. Names already present are skipped by AddRule.
            while (rules.Field("Name", "").Length > 0)
            {
                var rule = new RuleMap();
                rule.FromParser(rules);
                AddRule(rule);
                rules.MoveNext();
            }
        }

        #endregion
    }

    /// <summary>
    /// Capability flags describing what one device type supports, together with its display names
    /// and the matching Vigil IP camera type. They are written out in the same parameter style as
    /// AnalyticsDevice.
    /// </summary>
    internal class DeviceProperties
    {
        #region Variables, Getter & Setter

        public eAnalyticsDeviceType DeviceType { get; set; }
        public string DeviceName { get; set; }
        public string DeviceNameShort { get; set; }
        public EnumIPCameraType VigilIPCameraType { get; set; }
        public bool SupportsCounters { get; set; }
        public bool SupportsDataURL { get; set; }
        public bool SupportsDelayFrame { get; set; }
        public bool SupportsHTTP { get; set; }
        public bool SupportsHTTPS { get; set; }
        public bool SupportsPassword { get; set; }
        public bool SupportsStatistics { get; set; }
        public bool SupportsUsername { get; set; }
        public bool SupportsVideo { get; set; }
        public bool SupportsManualRules { get; set; }

        #endregion

        public void ToRequest(Request req)
        {
            // Both enums are sent as their integer values rather than their names, matching how
            // AnalyticsDevice writes DeviceType.
            req.AddParam("DeviceType", ((int)DeviceType).ToString());
            req.AddParam("DeviceName", DeviceName);
            req.AddParam("DeviceNameShort", DeviceNameShort);
            req.AddParam("VigilIPCameraType", ((int)VigilIPCameraType).ToString());
            req.AddParam("SupportsCounters", SupportsCounters.ToString());
            req.AddParam("SupportsDataURL", SupportsDataURL.ToString());
            req.AddParam("SupportsDelayFrame", SupportsDelayFrame.ToString());
            req.AddParam("SupportsHTTP", SupportsHTTP.ToString());
            req.AddParam("SupportsHTTPS", SupportsHTTPS.ToString());
            req.AddParam("SupportsPassword", SupportsPassword.ToString());
            req.AddParam("SupportsStatistics", SupportsStatistics.ToString());
            req.AddParam("SupportsUsername", SupportsUsername.ToString());
            req.AddParam("SupportsVideo", SupportsVideo.ToString());
            req.AddParam("SupportsManualRules", SupportsManualRules.ToString());
        }
    }
}
