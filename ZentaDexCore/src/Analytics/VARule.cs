/*
 * Holds the settings of one video analytics rule and persists them under HKEY_LOCAL_MACHINE in the
 * registry. The constructor builds empty region, alarm-size and client containers, then calls
 * Initialize to fill defaults for rule type 1 with a random ID. LoadSettings overwrites those
 * values from a registry key, and SaveSetting writes them back under the same value names. Region
 * objects, the alarm size, the alert settings and the remote client list each load and save
 * through their own helpers. The remote client list is stored in an AlarmClients subkey as
 * numbered values plus a Count.
 */
using ATLVIGILLib;
using System;
using System.Collections.Generic;
using Vigil.PInvoke;
using ZentaDex.Analytics;
using ZentaDex.Core.Utils;
using static ZentaDex.Core.Analytics.VideoAnalytics;

namespace ZentaDex.Core.Analytics
{
    /// <summary>
    /// One configurable analytics rule. Its scalar settings are plain properties, and its region,
    /// alarm-size and client containers are created once in the constructor and then filled in
    /// place by LoadSettings.
    /// </summary>
    class VARule
    {
        /// <summary>
        /// Rule type value that IsExternalRule tests for and writes into RuleType.
        /// </summary>
        const int VA_RULE_TYPE_EXTERNAL = 12;

        public string GUID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int ID { get; set; }
        public int RuleType { get; set; }
        /// <summary>
        /// The setter acts only on true, which forces RuleType to 12. Assigning false leaves
        /// RuleType unchanged, so this property cannot clear the external type; assign RuleType
        /// directly for that.
        /// </summary>
        public bool IsExternalRule { get { return RuleType == VA_RULE_TYPE_EXTERNAL;} set { if (value) RuleType = VA_RULE_TYPE_EXTERNAL; } }
        public bool DBCounterUpdate { get; set; }
        public bool DBPOSUpdate { get; set; }
        public int DBInsertInterval { get; set; }
        public int POSInsertInterval { get; set; }
        /// <summary>
        /// LoadSettings sets AllowOverlap to true on this region before loading it from the
        /// AlarmSize subkey.
        /// </summary>
        public VARegion AlarmSize { get; set; }
        public bool Enabled { get; set; }
        public int Display { get; set; }
        public AlarmAlertSettings AlarmAlertSettings { get; set; }
        /// <summary>
        /// The list instance is created only in the constructor. LoadAlarmClients clears and
        /// refills that same instance, so any reference held elsewhere sees the reloaded entries.
        /// </summary>
        public List<IPListEntry> AlarmRemoteClients { get; private set; }
        public int AlarmDwell { get; set; }
        public int ObjectThreshold { get; set; }
        public int LoiteringDensity { get; set; }
        public int LoiteringPeriod { get; set; }
        public bool ResetOnDetection { get; set; }
        public int TripwireEnterThreshold { get; set; }
        public int TripwireEnterDwell { get; set; }
        public int TripwireExitThreshold { get; set; }
        public int TripwireExitDwell { get; set; }
        public bool RuleDwellAlarm { get; set; }
        public int RuleDwellSecond { get; set; }
        public int OccupancyThreshold { get; set; }
        public int OccupancyDwell { get; set; }
        public int DetectionType { get; set; }
        public int ObjectDwell { get; set; }
        public int ObjectMethod { get; set; }
        public int ObjectSensitivity { get; set; }
        public int CrowdFactor { get; set; }
        public int TripwireDirection { get; set; }
        /// <summary>
        /// Loaded and saved with the rule's own type under the rule key. Initialize also keeps its
        /// RuleType in step with the rule.
        /// </summary>
        public VARuleRegions RuleRegions { get; private set; }
        public VASkeletonRegions SkeletonRegions { get; private set; }
        /// <summary>
        /// Always loaded as occupancy regions, whatever RuleType is, and stored in the PosRegion
        /// subkey of the rule key.
        /// </summary>
        public VARuleRegions POSRegions { get; private set; }
        public bool IsPrivateRule { get; set; }
        public bool IsPOSPrivate { get; set; }
        public string DisplayName { get; set; }
        public bool IsEnableTripwireDistance { get; set; }
        public int TripwireDistance { get; set; }
        /// <summary>
        /// Persisted under the registry value name "TripwireDistanceThreshold".
        /// </summary>
        public int TripwireDistanceShreshold { get; set; }
        public int MaxFaceDetectEyesDistance { get; set; }
        public int MinFaceDetectEyesDistance { get; set; }
        public int PeopleNotPresentSimpleSensitivity { get; set; }
        public int PeopleNotPresentSimpleBlocks { get; set; }
        /// <summary>
        /// Initialize sets this to 396 'F' characters. LoadSettings passes the current value as the
        /// default, so a missing registry value keeps whatever was here before the load.
        /// </summary>
        public string PeopleNotPresentSimpleMasks { get; set; }
        public bool PeopleNotPresentAlarmEnabled { get; set; }
        public int PeopleNotPresentAlarmOccupancy { get; set; }
        public int PeopleNotPresentAlarmInterval { get; set; }

        /// <summary>
        /// Key built from the numeric ID, for example ID 42 gives "K42".
        /// </summary>
        public string Key { get => "K" + ID.ToString(); }

        /// <summary>
        /// The containers must exist before Initialize runs, because Initialize writes
        /// RuleRegions.RuleType.
        /// </summary>
        public VARule()
        {
            AlarmSize = new VARegion();
            RuleRegions = new VARuleRegions();
            POSRegions = new VARuleRegions();
            SkeletonRegions = new VASkeletonRegions();
            AlarmRemoteClients = new List<IPListEntry>();
            // NextDouble returns a value in [0,1), so the product lies in [0,32767). The cast
            // truncates it and the +1 gives an ID from 1 to 32767. For example, 0.5 becomes
            // 16383.5, which truncates to 16383, giving ID 16384.
            Initialize(1, (int)(32767.0 * new Random().NextDouble()) + 1);
            // Default alert settings are built in a local and assigned as a whole. Any later
            // change should likewise be made through a copy that is assigned back.
            AlarmAlertSettings sSet = new AlarmAlertSettings();
            sSet.nAutoAckTimeout = 10000;
            sSet.nRemoteRetryAttempts = 1;
            sSet.nRemoteRetryPeriod = 60000;
            sSet.nServerPushFTPTimeout = 3;
            sSet.bServerLocalAlarm = 0;
            AlarmAlertSettings = sSet;
        }
        /// <summary>
        /// Resets the rule to defaults for the given type and ID and gives it a new GUID and the
        /// name "Rule &lt;ID&gt;". Description, DisplayName, AlarmSize, the alert settings and the
        /// client list are left untouched.
        /// </summary>
        public void Initialize(int nRuleType, int nID)
        {
            RuleType = nRuleType;
            Enabled = true;
            ID = nID;
            GUID = Guid.NewGuid().ToString();
            Name = "Rule " + ID.ToString();
            // Types for which VAUsingRegion is true get an interval of 60, and all others get
            // 3600.
            DBInsertInterval = VideoAnalytics.VAUsingRegion((EnumVARuleType)nRuleType) ? 60 : 3600;
            DBCounterUpdate = true;
            DBPOSUpdate = true;
            POSInsertInterval = 1;
            Display = 1;
            AlarmDwell = 2;
            LoiteringDensity = 50;
            LoiteringPeriod = 60;
            ResetOnDetection = true;

            TripwireEnterThreshold = 0;
            TripwireEnterDwell = 60;
            TripwireExitThreshold = 0;
            TripwireExitDwell = 60;
            TripwireDirection = 2;

            RuleDwellAlarm = false;
            RuleDwellSecond = 30;
            OccupancyThreshold = 0;
            OccupancyDwell = 5;
            DetectionType = 1;
            ObjectDwell = 10;
            ObjectMethod = 0;
            ObjectSensitivity = 16;
            ObjectThreshold = 10;
            CrowdFactor = 50;
            // Keeps the region container's type equal to the rule type. Region behaviour depends
            // on the type it holds.
            RuleRegions.RuleType = (EnumVARuleType)nRuleType;
            IsEnableTripwireDistance = true;
            IsPrivateRule = true;
            IsPOSPrivate = true;
            MinFaceDetectEyesDistance = 2;
            MaxFaceDetectEyesDistance = 40;
            // Fresh-rule defaults. LoadSettings falls back to 200 and 20 instead when these
            // registry values are absent.
            TripwireDistance = 80000;
            TripwireDistanceShreshold = 8000;
            PeopleNotPresentSimpleSensitivity = 50;
            PeopleNotPresentSimpleBlocks = 1;
            PeopleNotPresentAlarmEnabled = false;
            PeopleNotPresentAlarmOccupancy = 1;
            PeopleNotPresentAlarmInterval = 5;

            PeopleNotPresentSimpleMasks = "";
            // Runs from 1 to 396 inclusive, appending one 'F' per pass, so the mask ends as
            // exactly 396 characters.
            for (int i = 1; i <= 396; i++)
            {
                PeopleNotPresentSimpleMasks = PeopleNotPresentSimpleMasks + "F";
            }
        }
        /// <summary>
        /// Reads every setting from the given key beneath HKEY_LOCAL_MACHINE. Each read supplies
        /// its own default for a missing value. Some of these defaults match Initialize and some do
        /// not: ID, Type and DBUpdateInterval fall back to 0, and Description and Name fall back to
        /// "".
        /// </summary>
        public void LoadSettings(string sKey)
        {
            GUID = RegistryUtil.ReadStringValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "GUID", "", RegistryView.Default);
            ID = RegistryUtil.ReadIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "ID", 0, RegistryView.Default);
            // RuleType has to be read before the DisplayName fallback and the region loads below,
            // because both take it as input.
            RuleType = RegistryUtil.ReadIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "Type", 0, RegistryView.Default);
            DetectionType = RegistryUtil.ReadIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "DetectionType", 0, RegistryView.Default);
            DBInsertInterval = RegistryUtil.ReadIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "DBUpdateInterval", 0, RegistryView.Default);
            // ReadBoolValue handles the flags that SaveSetting writes as 1/0 integers. Enabled and
            // IsTripwireDistanceEnabled are read as integers instead.
            IsPrivateRule = RegistryUtil.ReadBoolValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "IsPrivate", true, RegistryView.Default);
            POSInsertInterval = RegistryUtil.ReadIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "POSUpdateInterval", 1, RegistryView.Default);
            IsPOSPrivate = RegistryUtil.ReadBoolValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "IsPOSPrivate", true, RegistryView.Default);
            DBCounterUpdate = RegistryUtil.ReadBoolValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "DBCounterUpdate", true, RegistryView.Default);
            DBPOSUpdate = RegistryUtil.ReadBoolValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "DBPOSUpdate", true, RegistryView.Default);
            DisplayName = RegistryUtil.ReadStringValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "DisplayName", "", RegistryView.Default);
            // When DisplayName is missing or empty, it is rebuilt from the rule type's name.
            if (string.IsNullOrEmpty(DisplayName))
                DisplayName = VideoAnalytics.VARuleName((VideoAnalytics.EnumVARuleType)RuleType);
            // Skeleton and rule regions are loaded with the rule's own type from the rule key
            // itself.
            SkeletonRegions.Load((VideoAnalytics.EnumVARuleType)RuleType, sKey);
            RuleRegions.Load((VideoAnalytics.EnumVARuleType)RuleType, sKey);
            // POS regions are loaded with the occupancy type regardless of RuleType, from the
            // PosRegion subkey. This matches where SaveSetting writes them.
            POSRegions.Load(EnumVARuleType.eVAOccupancy, sKey + "\\PosRegion");
            Name = RegistryUtil.ReadStringValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "Name", "", RegistryView.Default);
            Description = RegistryUtil.ReadStringValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "Description", "", RegistryView.Default);
            // Only a stored 1 enables the rule. A missing value defaults to 0, so an absent
            // setting loads as disabled.
            Enabled = RegistryUtil.ReadIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "Enabled", 0, RegistryView.Default) == 1;
            Display = RegistryUtil.ReadIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "Visible", 1, RegistryView.Default);
            AlarmDwell = RegistryUtil.ReadIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "AlarmDwell", 2, RegistryView.Default);
            LoiteringDensity = RegistryUtil.ReadIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "LoiteringDensity", 50, RegistryView.Default);
            LoiteringPeriod = RegistryUtil.ReadIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "LoiteringPeriod", 60, RegistryView.Default);
            ResetOnDetection = RegistryUtil.ReadBoolValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "ResetOnDetection", true, RegistryView.Default);
            TripwireEnterThreshold = RegistryUtil.ReadIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "TripwireEnterThreshold", 0, RegistryView.Default);
            TripwireEnterDwell = RegistryUtil.ReadIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "TripwireEnterDwell", 60, RegistryView.Default);
            TripwireExitThreshold = RegistryUtil.ReadIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "TripwireExitThreshold", 0, RegistryView.Default);
            TripwireExitDwell = RegistryUtil.ReadIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "TripwireExitDwell", 60, RegistryView.Default);
            TripwireDirection = RegistryUtil.ReadIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "TripwireDirection", 2, RegistryView.Default);
            // As with Enabled, only a stored 1 counts as true. Here the default is 1, so a missing
            // value means enabled.
            IsEnableTripwireDistance = RegistryUtil.ReadIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "IsTripwireDistanceEnabled", 1, RegistryView.Default) == 1;
            TripwireDistance = RegistryUtil.ReadIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "TripwireDistance", 200, RegistryView.Default);
            TripwireDistanceShreshold = RegistryUtil.ReadIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "TripwireDistanceThreshold", 20, RegistryView.Default);
            MinFaceDetectEyesDistance = RegistryUtil.ReadIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "FaceDetectMinEyesDistance", 2, RegistryView.Default);
            MaxFaceDetectEyesDistance = RegistryUtil.ReadIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "FaceDetectMaxEyesDistance", 40, RegistryView.Default);
            RuleDwellAlarm = RegistryUtil.ReadBoolValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "DwellAlarm", false, RegistryView.Default);
            RuleDwellSecond = RegistryUtil.ReadIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "DwellSecond", 30, RegistryView.Default);
            OccupancyThreshold = RegistryUtil.ReadIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "OccupancyThreshold", 0, RegistryView.Default);
            OccupancyDwell = RegistryUtil.ReadIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "OccupancyDwell", 5, RegistryView.Default);
            ObjectThreshold = RegistryUtil.ReadIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "ObjectThreshold", 10, RegistryView.Default);
            ObjectDwell = RegistryUtil.ReadIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "ObjectDwell", 10, RegistryView.Default);
            ObjectMethod = RegistryUtil.ReadIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "ObjectMethod", 0, RegistryView.Default);
            ObjectSensitivity = RegistryUtil.ReadIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "ObjectSensitivity", 16, RegistryView.Default);
            CrowdFactor = RegistryUtil.ReadIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "CrowdFactor", 50, RegistryView.Default);
            PeopleNotPresentSimpleSensitivity = RegistryUtil.ReadIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "PeopleNotPresentSensitivity", 50, RegistryView.Default);
            PeopleNotPresentSimpleBlocks = RegistryUtil.ReadIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "PeopleNotPresentTriggerBlocks", 1, RegistryView.Default);
            // The current mask serves as the default. After construction that is the 396-character
            // string from Initialize.
            PeopleNotPresentSimpleMasks = RegistryUtil.ReadStringValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "PeopleNotPresentTriggerMasks", PeopleNotPresentSimpleMasks, RegistryView.Default);
            PeopleNotPresentAlarmEnabled = RegistryUtil.ReadBoolValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "PeopleNotPresentAlarmEnabled", false, RegistryView.Default);
            PeopleNotPresentAlarmOccupancy = RegistryUtil.ReadIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "PeopleNotPresentAlarmThreshold", 1, RegistryView.Default);
            PeopleNotPresentAlarmInterval = RegistryUtil.ReadIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "PeopleNotPresentAlarmInterval", 5, RegistryView.Default);
            // Overlap is switched on before the AlarmSize subkey is read.
            AlarmSize.AllowOverlap = true;
            AlarmSize.LoadSettings(sKey + "\\AlarmSize");
            // The alert settings are filled through a ref argument from the rule key, then stored
            // as a whole.
            AlarmAlertSettings sSet = default(AlarmAlertSettings);
            VideoAnalytics.VALoadAlarmAlertSettings(ref sSet, sKey);
            AlarmAlertSettings = sSet;
            // The client list is reloaded last, from the AlarmClients subkey.
            LoadAlarmClients(sKey);
        }
        /// <summary>
        /// Writes back what LoadSettings reads, using the same value names. Booleans are written as
        /// 1 or 0, which both ReadBoolValue and the ==1 checks in LoadSettings accept. Several
        /// names differ from the property names: DBInsertInterval goes to DBUpdateInterval,
        /// POSInsertInterval to POSUpdateInterval, Display to Visible, and
        /// PeopleNotPresentAlarmOccupancy to PeopleNotPresentAlarmThreshold.
        /// </summary>
        public void SaveSetting(string sKey)
        {
            SkeletonRegions.Save(sKey);
            RuleRegions.Save(sKey);
            // The PosRegion subkey must match the path used in LoadSettings.
            POSRegions.Save(sKey + "\\PosRegion");
            RegistryUtil.WriteStringValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "GUID", GUID, RegistryView.Default, false);
            RegistryUtil.WriteIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "ID", ID, RegistryView.Default, false);
            RegistryUtil.WriteIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "Type", RuleType, RegistryView.Default, false);
            RegistryUtil.WriteIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "DetectionType", DetectionType, RegistryView.Default, false);
            RegistryUtil.WriteIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "IsPrivate", IsPrivateRule ? 1 : 0, RegistryView.Default, false);
            RegistryUtil.WriteIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "IsPOSPrivate", IsPOSPrivate ? 1 : 0, RegistryView.Default, false);
            RegistryUtil.WriteIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "DBCounterUpdate", DBCounterUpdate ? 1 : 0, RegistryView.Default, false);
            RegistryUtil.WriteIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "DBPOSUpdate", DBPOSUpdate ? 1 : 0, RegistryView.Default, false);
            RegistryUtil.WriteStringValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "DisplayName", DisplayName, RegistryView.Default, false);
            RegistryUtil.WriteStringValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "Name", Name, RegistryView.Default, false);
            RegistryUtil.WriteStringValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "Description", Description, RegistryView.Default, false);
            RegistryUtil.WriteIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "Enabled", Enabled ? 1 : 0, RegistryView.Default, false);
            RegistryUtil.WriteIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "Visible", Display, RegistryView.Default, false);
            RegistryUtil.WriteIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "DBUpdateInterval", DBInsertInterval, RegistryView.Default, false);
            RegistryUtil.WriteIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "POSUpdateInterval", POSInsertInterval, RegistryView.Default, false);
            RegistryUtil.WriteIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "AlarmDwell", AlarmDwell, RegistryView.Default, false);
            RegistryUtil.WriteIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "LoiteringDensity", LoiteringDensity, RegistryView.Default, false);
            RegistryUtil.WriteIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "LoiteringPeriod", LoiteringPeriod, RegistryView.Default, false);
            RegistryUtil.WriteIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "ResetOnDetection", ResetOnDetection ? 1 : 0, RegistryView.Default, false);
            RegistryUtil.WriteIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "TripwireEnterThreshold", TripwireEnterThreshold, RegistryView.Default, false);
            RegistryUtil.WriteIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "TripwireEnterDwell", TripwireEnterDwell, RegistryView.Default, false);
            RegistryUtil.WriteIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "TripwireExitThreshold", TripwireExitThreshold, RegistryView.Default, false);
            RegistryUtil.WriteIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "TripwireExitDwell", TripwireExitDwell, RegistryView.Default, false);
            RegistryUtil.WriteIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "TripwireDirection", TripwireDirection, RegistryView.Default, false);
            RegistryUtil.WriteIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "IsTripwireDistanceEnabled", IsEnableTripwireDistance ? 1 : 0, RegistryView.Default, false);
            RegistryUtil.WriteIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "TripwireDistance", TripwireDistance, RegistryView.Default, false);
            RegistryUtil.WriteIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "TripwireDistanceThreshold", TripwireDistanceShreshold, RegistryView.Default, false);
            RegistryUtil.WriteIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "FaceDetectMinEyesDistance", MinFaceDetectEyesDistance, RegistryView.Default, false);
            RegistryUtil.WriteIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "FaceDetectMaxEyesDistance", MaxFaceDetectEyesDistance, RegistryView.Default, false);
            RegistryUtil.WriteIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "DwellAlarm", RuleDwellAlarm ? 1 : 0, RegistryView.Default, false);
            RegistryUtil.WriteIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "DwellSecond", RuleDwellSecond, RegistryView.Default, false);
            RegistryUtil.WriteIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "OccupancyThreshold", OccupancyThreshold, RegistryView.Default, false);
            RegistryUtil.WriteIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "OccupancyDwell", OccupancyDwell, RegistryView.Default, false);
            RegistryUtil.WriteIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "ObjectThreshold", ObjectThreshold, RegistryView.Default, false);
            RegistryUtil.WriteIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "ObjectDwell", ObjectDwell, RegistryView.Default, false);
            RegistryUtil.WriteIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "ObjectMethod", ObjectMethod, RegistryView.Default, false);
            RegistryUtil.WriteIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "ObjectSensitivity", ObjectSensitivity, RegistryView.Default, false);
            RegistryUtil.WriteIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "CrowdFactor", CrowdFactor, RegistryView.Default, false);
            RegistryUtil.WriteIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "PeopleNotPresentSensitivity", PeopleNotPresentSimpleSensitivity, RegistryView.Default, false);
            RegistryUtil.WriteIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "PeopleNotPresentTriggerBlocks", PeopleNotPresentSimpleBlocks, RegistryView.Default, false);
            RegistryUtil.WriteStringValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "PeopleNotPresentTriggerMasks", PeopleNotPresentSimpleMasks, RegistryView.Default, false);
            RegistryUtil.WriteIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "PeopleNotPresentAlarmEnabled", PeopleNotPresentAlarmEnabled ? 1 : 0, RegistryView.Default, false);
            RegistryUtil.WriteIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "PeopleNotPresentAlarmThreshold", PeopleNotPresentAlarmOccupancy, RegistryView.Default, false);
            RegistryUtil.WriteIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "PeopleNotPresentAlarmInterval", PeopleNotPresentAlarmInterval, RegistryView.Default, false);
            // The alarm size, the alert settings and the client list go to their own subkeys or
            // helpers after the scalar values are written.
            AlarmSize.SaveSetting(sKey + "\\AlarmSize");
            VideoAnalytics.VASaveAlarmAlertSettings(AlarmAlertSettings, sKey);
            SaveAlarmClients(sKey);
        }

        /// <summary>
        /// Rewrites the AlarmClients subkey from the in-memory list. Each entry's IP, Name and
        /// DialupEntry go into values numbered from 1, and the entry count follows the loop.
        /// </summary>
        private void SaveAlarmClients(string sKey)
        {
            // Deleting the whole subkey first removes numbered values left by a longer earlier
            // list. For example, if five clients were saved before and two now, IpAddress_3 to
            // IpAddress_5 would otherwise remain.
            RegistryUtil.DeleteKey(RegistryHive.HKEY_LOCAL_MACHINE, sKey + "\\AlarmClients", RegistryView.Default);
            // Numbering starts at 1 to match the 1-to-Count loop in LoadAlarmClients.
            int iCtr = 1;
            foreach (IPListEntry entry in AlarmRemoteClients)
            {
                // With two clients, this writes IpAddress_1, SiteName_1 and DialupEntry_1, then
                // the same three values with the suffix _2.
                RegistryUtil.WriteStringValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey + "\\AlarmClients", "IpAddress_" + iCtr.ToString(), entry.IP, RegistryView.Default, false);
                RegistryUtil.WriteStringValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey + "\\AlarmClients", "SiteName_" + iCtr.ToString(), entry.Name, RegistryView.Default, false);
                RegistryUtil.WriteStringValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey + "\\AlarmClients", "DialupEntry_" + iCtr.ToString(), entry.DialupEntry, RegistryView.Default, false);
                iCtr++;
            }
            // Written after the entries. LoadAlarmClients relies on Count alone to know how many
            // numbered entries to read. An empty list writes Count 0.
            RegistryUtil.WriteIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey + "\\AlarmClients", "Count", AlarmRemoteClients.Count, RegistryView.Default, false);
        }

        /// <summary>
        /// Rebuilds AlarmRemoteClients from the AlarmClients subkey. It reads Count and then one
        /// numbered set of values per index from 1 to Count.
        /// </summary>
        private void LoadAlarmClients(string sKey)
        {
            // Clearing first keeps a repeated load from appending duplicate entries to the same
            // list instance.
            AlarmRemoteClients.Clear();
            // A missing Count gives 0, so the loop is skipped and the list stays empty.
            int iCount = RegistryUtil.ReadIntValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey + "\\AlarmClients", "Count", 0, RegistryView.Default);
            for (int iCtr = 1; iCtr <= iCount; iCtr++)
            {
                // Any numbered value missing for an index becomes an empty string rather than
                // stopping the load.
                IPListEntry item = new IPListEntry()
                {
                    IP = RegistryUtil.ReadStringValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey + "\\AlarmClients", "IpAddress_" + iCtr.ToString(), "", RegistryView.Default),
                    Name = RegistryUtil.ReadStringValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey + "\\AlarmClients", "SiteName_" + iCtr.ToString(), "", RegistryView.Default),
                    DialupEntry = RegistryUtil.ReadStringValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey + "\\AlarmClients", "DialupEntry_" + iCtr.ToString(), "", RegistryView.Default)
                };
                AlarmRemoteClients.Add(item);
            }
        }
    }
}
