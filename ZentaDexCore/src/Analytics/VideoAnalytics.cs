/*
 * Holds the registry layout, defaults and enums for per-channel video analytics settings, and
 * copies alarm and alert settings between an AlarmAlertSettings value and the registry. VAKey
 * picks a base key for a channel, or a test key for negative channels, and the rule, region and
 * detect-size builders add numbered subkey parts to it. VASaveAlarmAlertSettings and
 * VALoadAlarmAlertSettings use the same set of value names under one key the caller passes in, so
 * what one writes the other reads. VAFindRuleKey scans numbered rule subkeys to find a rule by ID
 * or the first free slot. VAGetPredefineValue fills a VAPredefine first from defaults and then
 * from the native analytics library.
 */
using System;
using System.Runtime.InteropServices;
using ATLVIGILLib;
using Serilog;
using Vigil.Localization;
using ZentaDex.Core.Utils;

namespace ZentaDex.Core.Analytics
{
    /// <summary>
    /// Stateless helper. Every settings read and write goes through RegistryUtil to
    /// HKEY_LOCAL_MACHINE, under paths built from VAKey.
    /// </summary>
    internal static class VideoAnalytics
    {
        #region Constants

        /// <summary>
        /// VA_MAX_RULE_REGIONS and VA_MAX_SKELETON_REGIONS are defined from this value, so changing
        /// it changes both of those limits too.
        /// </summary>
        public const int VA_MAX_RULES = 16; //Rules: trip-wire, occupancy, loitering etc
        public const int VA_MAX_REGIONS = 10; //Red area
        public const int VA_MAX_RULE_REGIONS = VA_MAX_RULES; //Place holder for hidden regions for each rule
        public const int VA_MAX_REGION_POINTS = 24;
        public const int VA_MAX_SKELETON_REGIONS = VA_MAX_RULES; //Greenling region-for each rule
        public const string REGION_POINTS_PREFIX = "region";

        /// <summary>
        /// VA_MIN_ALARM_TYPE and VA_MAX_ALARM_TYPE bound a numeric range; taken inclusively, it
        /// spans 100 values, 101 through 200.
        /// </summary>
        public const int VA_MIN_ALARM_TYPE = 101;
        public const int VA_MAX_ALARM_TYPE = 200;

        /// <summary>
        /// Constants that begin with a backslash are subkey parts joined onto a longer path. VAKey
        /// adds REG_KEY_VA to the channel path, and the key builders add Rule, RuleRegion, Region,
        /// SkeletonRegion or DetectSize, with or without a number. Constants without a backslash
        /// are value names read or written inside a key.
        /// </summary>
        public const string REG_KEY_VA = "\\Analytics";
        /// <summary>
        /// VARuleKey adds the rule number straight after this text with no separator, giving for
        /// example \Rule5 for ID 5.
        /// </summary>
        public const string REG_KEY_VA_RULE = "\\Rule";
        public const string REG_KEY_VA_RULE_REGION = "\\RuleRegion";
        public const string REG_KEY_VA_POS_REGION = "\\PosRegion";
        public const string REG_KEY_VA_RULE_ALARM_SIZE = "\\AlarmSize";
        public const string REG_KEY_VA_REGION = "\\Region";
        public const string REG_KEY_VA_SKELETON_REGION = "\\SkeletonRegion";
        public const string REG_KEY_VA_DETECT_SIZE = "\\DetectSize"; 
        /// <summary>
        /// From here on the names have no leading backslash, so they are value names inside a key,
        /// not subkeys.
        /// </summary>
        public const string REG_KEY_VA_PERSON_SIZE = "PersonSize";
        public const string REG_KEY_VA_MASK = "Mask";
        public const string REG_KEY_VA_OBSTACLE_MASK = "ObstacleMask";
        public const string REG_KEY_VA_DISPLAYED_LAYER = "DisplayedLayer";
        /// <summary>
        /// Same value name as REG_KEY_VA_RULE_VISIBLE; the two stay apart only by the key they are
        /// written under.
        /// </summary>
        public const string REG_KEY_VA_VISIBLE = "Visible";
        public const string REG_KEY_VA_THRESHOLD = "Threshold";
        public const string REG_KEY_VA_SHOW_TRACE = "ShowTrace";
        public const string REG_KEY_VA_SHOW_OBJECTS = "ShowObjects";
        public const string REG_KEY_VA_SHOW_DWELL = "ShowDwell";

        public const string REG_KEY_VA_COLORING_OBJECTS = "ColoringObjects";
        public const string REG_KEY_VA_SAVE_META = "SaveMeta";
        public const string REG_KEY_VA_SAVE_TRACE = "SaveTrace";
        public const string REG_KEY_VA_META_INTERVAL = "MetaInterval";
        public const string REG_KEY_VA_KERNEL_RESOLUTION = "KernelResolution";
        public const string REG_KEY_VA_SEGMENTATION_METHOD = "SegmentationMethod";
        public const string REG_KEY_VA_DETECTION_TYPE = "DetectionType";
        public const string REG_KEY_VA_MISS_THRESHOLD = "MissThresholdMS";
        public const string REG_KEY_VA_MATURE_TIME = "MatureTime";
        public const string REG_KEY_VA_MAX_ANALYZE_FPS = "MaxAnalyzeFPS";
        public const string REG_KEY_VA_RECOUNT_OBJECT = "RecountObject";
        public const string REG_KEY_VA_STRICT_SIZE_CHECK = "StrictSizeCheck";
        public const string REG_KEY_VA_STRICT_TRACE_CHECK = "StrictTraceCheck";
        public const string REG_KEY_VA_OBJECT_SIZE_THRESHOLD = "ObjectSizeThreshold";
        public const string REG_KEY_VA_LIGHT_CHANGE_THRESHOLD = "LightChangeThreshold";
        public const string REG_KEY_VA_PREDEFINE = "Predefine";
        public const string REG_KEY_VA_GENERATE_HEATMAP = "GenerateHeatMap";

        /// <summary>
        /// Value names read inside each Rule&lt;n&gt; subkey. VAFindRuleKey reads Type to decide
        /// whether a slot is taken, which is any value above zero, and reads ID to match the rule
        /// it is looking for.
        /// </summary>
        public const string REG_KEY_VA_RULE_GUID = "GUID";
        public const string REG_KEY_VA_RULE_ID = "ID";
        public const string REG_KEY_VA_RULE_VISIBLE = "Visible";
        public const string REG_KEY_VA_RULE_ENABLED = "Enabled";
        public const string REG_KEY_VA_RULE_POINTS = "Points";
        public const string REG_KEY_VA_RULE_COLOR_POINTS = "ColorPoints";
        public const string REG_KEY_VA_RULE_TYPE = "Type";
        public const string REG_KEY_VA_RULE_NAME = "Name";
        public const string REG_KEY_VA_RULE_DESCRIPTION = "Description";
        public const string REG_KEY_VA_RULE_DB_INTERVAL = "DBUpdateInterval";
        public const string REG_KEY_VA_RULE_DB_COUNTER_UPDATE = "DBCounterUpdate";
        public const string REG_KEY_VA_RULE_DB_POS_UPDATE = "DBPOSUpdate";
        public const string REG_KEY_VA_RULE_IS_PRIVATE = "IsPrivate";
        public const string REG_KEY_VA_RULE_IS_POS_PRIVATE = "IsPOSPrivate";
        public const string REG_KEY_VA_RULE_POS_INSERT_INTERVAL = "POSUpdateInterval";
        public const string REG_KEY_VA_RULE_DISPLAY_NAME = "DisplayName";

        public const string REG_KEY_VA_REGION_MINX = "MinX";
        public const string REG_KEY_VA_REGION_MINY = "MinY";
        public const string REG_KEY_VA_REGION_MAXX = "MaxX";
        public const string REG_KEY_VA_REGION_MAXY = "MaxY";
        public const string REG_KEY_VA_REGION_MIN_WIDTH = "MinWidth";
        public const string REG_KEY_VA_REGION_MIN_HEIGHT = "MinHeight";
        public const string REG_KEY_VA_REGION_MAX_WIDTH = "MaxWidth";
        public const string REG_KEY_VA_REGION_MAX_HEIGHT = "MaxHeight";
        public const string REG_KEY_VA_REGION_POS_REGISTER = "POSRegister";
        public const string REG_KEY_VA_REGION_POS_DWELL = "POSDwell";
        public const string REG_KEY_VA_REGION_POS_DWELL_MAX = "POSDwellMax";


        /// <summary>
        /// Alarm value names shared by VASaveAlarmAlertSettings and VALoadAlarmAlertSettings.
        /// Renaming one moves where both methods look, so a value already stored under the old name
        /// would load back as its default.
        /// </summary>
        public const string REG_KEY_VA_RULE_ALARM_ENABLED = "AlarmEnabled";
        public const string REG_KEY_VA_RULE_ALARM_PRIORITY = "AlarmPriority";
        public const string REG_KEY_VA_RULE_ALARM_USE_SCHEDULE = "AlarmUseSchedule";
        public const string REG_KEY_VA_RULE_ALARM_RELAY = "AlarmRelay";
        public const string REG_KEY_VA_RULE_ALARM_PULSED = "AlarmPulsed";
        public const string REG_KEY_VA_RULE_ALARM_AUTO_ACK_TIMEOUT = "AlarmAutoAckTimeout";
        public const string REG_KEY_VA_RULE_ALARM_MONITOR_OUT = "AlarmMonitorOut";
        public const string REG_KEY_VA_RULE_ALARM_REMOTE_NOTIFY = "AlarmRemoteNotify";
        public const string REG_KEY_VA_RULE_ALARM_CONNECT_ALL = "AlarmConnectAll";
        public const string REG_KEY_VA_RULE_ALARM_REMOTE_RETRY_ATTEMPTS = "AlarmRemoteRetryAttempts";
        public const string REG_KEY_VA_RULE_ALARM_REMOTE_RETRY_PERIOD = "AlarmRemoteRetryPeriod";
        public const string REG_KEY_VA_RULE_ALARM_SERVER_PUSH_PATH = "AlarmServerPushPath";
        public const string REG_KEY_VA_RULE_ALARM_SERVER_PUSH_USER_NAME = "AlarmServerPushFTPUserName";
        /// <summary>
        /// Written and read only through the encrypted-string helpers of RegistryUtil, never the
        /// plain ones, so the stored value is meant for ReadEncryptedStringValue.
        /// </summary>
        public const string REG_KEY_VA_RULE_ALARM_SERVER_PUSH_PASSWORD = "AlarmServerPushFTPPassword";
        public const string REG_KEY_VA_RULE_ALARM_SERVER_PUSH_FTP_TIMEOUT = "AlarmServerPushFTPTimeout";
        public const string REG_KEY_VA_RULE_ALARM_SERVER_PUSH_OVERLAY_TEXT = "AlarmServerPushOverlayText";
        public const string REG_KEY_VA_RULE_ALARM_BEEP = "AlarmBeep";
        public const string REG_KEY_VA_RULE_ALARM_BEEP_WAV_FILE = "AlarmBeepWaveFile";
        public const string REG_KEY_VA_RULE_ALARM_SUPPRESS_EMAIL = "AlarmSuppressEmail";

        /// <summary>
        /// Email value names; the matching AlarmAlertSettings fields sit in its EmailSettings
        /// member. REG_KEY_VA_RULE_ALARM_SUPPRESS_EMAIL is declared with the alarm names, but it is
        /// written and read from EmailSettings alongside these.
        /// </summary>
        public const string REG_KEY_VA_RULE_MOM_ENABLED = "MOMEnabled";
        public const string REG_KEY_VA_RULE_MOM_FROM = "MOMFrom";
        public const string REG_KEY_VA_RULE_MOM_RECIPIENTS = "MOMRecipients";
        public const string REG_KEY_VA_RULE_MOM_CCRECIPIENTS = "MOMCCRecipients";
        public const string REG_KEY_VA_RULE_MOM_SUBJECT = "MOMSubject";
        public const string REG_KEY_VA_RULE_MOM_BODY = "MOMBody";
        public const string REG_KEY_VA_RULE_MOM_BCCRECIPIENTS = "MOMBCCRecipients";
        public const string REG_KEY_VA_RULE_MOM_FROMNAME = "MOMFromName";
        public const string REG_KEY_VA_RULE_MOM_STILL_SHOT = "MOMStillShot";
        public const string REG_KEY_VA_RULE_MOM_SLEEP_ENABLED = "MOMSleepEnabled";
        public const string REG_KEY_VA_RULE_MOM_SLEEP_TIMEOUT = "MOMSleepTimeout";

        public const string REG_KEY_VA_RULE_ALARM_CLIENTS = "AlarmClients";
        public const string REG_KEY_VA_RULE_ALARM_DWELL = "AlarmDwell";

        public const string REG_KEY_VA_RULE_LOITERING_DENSITY = "LoiteringDensity";
        public const string REG_KEY_VA_RULE_LOITERING_PERIOD = "LoiteringPeriod";
        public const string REG_KEY_VA_RULE_RESET_ON_DETECTION = "ResetOnDetection";
        public const string REG_KEY_VA_RULE_TRIPWIRE_ENTER_THRESHOLD = "TripwireEnterThreshold";
        public const string REG_KEY_VA_RULE_TRIPWIRE_EXIT_THRESHOLD = "TripwireExitThreshold";
        public const string REG_KEY_VA_RULE_TRIPWIRE_ENTER_DWELL = "TripwireEnterDwell";
        public const string REG_KEY_VA_RULE_TRIPWIRE_EXIT_DWELL = "TripwireExitDwell";
        public const string REG_KEY_VA_RULE_TRIPWIRE_DIRECTION = "TripwireDirection";
        public const string REG_KEY_VA_RULE_TRIPWIRE_DISTANCE_ENABLED = "IsTripwireDistanceEnabled";
        public const string REG_KEY_VA_RULE_TRIPWIRE_DISTANCE = "TripwireDistance";
        public const string REG_KEY_VA_RULE_TRIPWIRE_DISTANCE_THRESHOLD = "TripwireDistanceThreshold";
        public const string REG_KEY_VA_RULE_DWELL_ALARM = "DwellAlarm";
        public const string REG_KEY_VA_RULE_DWELL_SECOND = "DwellSecond";
        public const string REG_KEY_VA_RULE_OCCUPANCY_TRESHOLD = "OccupancyThreshold";
        public const string REG_KEY_VA_RULE_OCCUPANCY_DWELL = "OccupancyDwell";
        public const string REG_KEY_VA_RULE_OBJECT_DWELL = "ObjectDwell";
        public const string REG_KEY_VA_RULE_OBJECT_METHOD = "ObjectMethod";
        public const string REG_KEY_VA_RULE_OBJECT_SENSITIVITY = "ObjectSensitivity";
        public const string REG_KEY_VA_RULE_OBJECT_THRESHOLD = "ObjectThreshold";
        public const string REG_KEY_VA_RULE_CROWD_FACTOR = "CrowdFactor";
        public const string REG_KEY_VA_RULE_ASSOCIATED_CAMERAS = "AlarmRelatedCameras";
        /// <summary>
        /// Saved and loaded together with the alarm settings, as the bServerLocalAlarm field.
        /// </summary>
        public const string REG_KEY_VA_LOCAL_ALARM = "LocalAlarm";
        
        public const string REG_KEY_VA_SENSOR_HEIGHT = "VASensorHeight";       //VAGlobalConfig
        public const string REG_KEY_VA_SENSOR_HEIGHT_UNIT = "VASensorHeightUnit";      //VAGlobalConfig
        public const string REG_KEY_VA_KINECT_STREAM_TYPE = "VAKinectStreamType";      //VAGlobalConfig
        public const string REG_KEY_VA_KINECT_NEAR_MODE = "VAKinectNearMode";       //VAGlobalConfig
        public const string REG_KEY_VA_SKELETON_TRACKING_MODE = "VASkeletonTrackingMode";	//VAGlobalConfig
        
        public const string REG_KEY_VA_KINECT_SHOW_SKELETON = "KinectShowSkeleton" ;
        public const string REG_KEY_VA_KINECT_HIDE_STATIONERY_OBJECT = "KinectHideStationeryObject" ;
        public const string REG_KEY_VA_KINECT_STATIONERY_OBJECT_DIST = "KinectStationeryObjectDist" ;
        public const string REG_KEY_VA_KINECT_STATIONERY_OBJECT_SECS = "KinectStationeryObjectSecs" ;
        
        public const string REG_KEY_VA_FACE_DETECT_MIN_EYES_DISTANCE = "FaceDetectMinEyesDistance";
        public const string REG_KEY_VA_FACE_DETECT_MAX_EYES_DISTANCE = "FaceDetectMaxEyesDistance";

		// People not present
		public const string REG_KEY_VA_PEOPLE_NOT_PRESENT_SENSITIVITY = "PeopleNotPresentSensitivity";
		public const string REG_KEY_VA_PEOPLE_NOT_PRESENT_TRIGGER_BLOCKS = "PeopleNotPresentTriggerBlocks";  // used as triggerWide
        public const string REG_KEY_VA_PEOPLE_NOT_PRESENT_TRIGGER_MASKS = "PeopleNotPresentTriggerMasks";  // obsolete
        public const string REG_KEY_VA_PEOPLE_NOT_PRESENT_ALARM_ENABLED = "PeopleNotPresentAlarmEnabled";
		public const string REG_KEY_VA_PEOPLE_NOT_PRESENT_ALARM_THRESHOLD = "PeopleNotPresentAlarmThreshold";  // used as maxFingers in app plugin
		public const string REG_KEY_VA_PEOPLE_NOT_PRESENT_ALARM_INTERVAL = "PeopleNotPresentAlarmInterval";	// used as maxConsecutiveFrames in app plugin



        public const int VA_CAVAS_WIDTH = 704;
        public const int VA_CAVAS_HEIGHT = 480;
        /// <summary>
        /// VA_MASK_ROWS by VA_MASK_COLS gives 30 × 44 = 1320, the value of VA_TOTAL_MASKS. That
        /// total is written as a literal, so changing either dimension does not change it.
        /// </summary>
        public const int VA_MASK_ROWS = 30;
        public const int VA_MASK_COLS = 44;
        public const int VA_MIN_PERSON_SIZE = 3;
        public const int VA_MIN_REGION_SIZE = 15;

        //Duplicate from Analytics/VideoAnalytics.h
        public const int VA_TOTAL_MASKS = 1320;
        #endregion

        #region Enums & Structs

        /// <summary>
        /// Numeric rule types used by VARuleName and VAUsingRegion. eVAUnknown is 0, and
        /// VAFindRuleKey treats a stored Type of 0 or below as an empty slot.
        /// </summary>
        public enum EnumVARuleType 
		{
		    eVAUnknown = 0,
            eVATripwire = 1,
            eVAOccupancy = 2,
            eVALoitering = 3,
            eVAMotion = 4,
            eVADensity = 5,
            eVAAppear = 6,
            eVADisapper = 7,
            eVATamper = 8,
            eVAMTripwire = 9,
            eVAOverHeadCount = 10,
            eVADwell = 11,
            eVAExternal = 12,
            eVAHeatmap = 13,
            eVAFaceDetect = 14,
            eVAEdgeRule=15,
			eVAPeopleNotPresentSimple = 16,
            /// <summary>
            /// One above eVAPeopleNotPresentSimple; VARuleName has no case for it and returns an
            /// empty string.
            /// </summary>
            eVARuleEnd = 17
        };

        /// <summary>
        /// Passed by reference to the native VAGetPredefine, so its ten int fields must keep their
        /// order and types to line up with the native layout. C# structs default to sequential
        /// layout, so reordering or retyping a field shifts every later field. The b-prefixed flags
        /// are stored as ints.
        /// </summary>
        public struct VAPredefine
        {
            public int nSegmenation;
            public int nSensitivity;
            public int nMatureTime;
            public int nMissThreshold;
            public int nMaxAnalyzeFPS;
            public int nLightChangeThreshold;
            public int nObjectSizeThreshold;
            public int bRecountObjects;
            public int bStrictSizeCheck;
            public int bStrictTraceCheck;
        }

        /// <summary>
        /// The values are not contiguous: eVAFullResolution is 0x0a, which is 10. Code that treats
        /// the kernel resolution as an index from 0 to 3 would miss it.
        /// </summary>
        public enum EnumVAKernelResolution 
		{ 
		    eVACIF = 0x00,
            eVA4CIF = 0x01,
            eVAMegaPixel = 0x02,
            eVAFullResolution = 0x0a
		};
        #endregion

        /// <summary>
        /// Four comma-separated integers in one string rather than an array, so a reader has to
        /// split on commas and allow for the spaces after them.
        /// </summary>
        public const string VA_DEFAULT_PERSION_SIZE = "20, 40, 40, 80";
        /// <summary>
        /// VAPredefineDefault uses this and VA_DEFAULT_SEGMENTATION for the matching VAPredefine
        /// fields.
        /// </summary>
        public const int VA_DEFAULT_SENSITIVITY = 12;
        public const int VA_DEFAULT_DB_INTERVAL = 60;
        public const int VA_DEFAULT_SEGMENTATION = 1;

        public const int VA_DEFAULT_RECOUNT_OBJECT = 1;
        public const int VA_DEFAULT_STRICT_SIZE_CHECK = 0;
        public const int VA_DEFAULT_STRICT_TRACE_CHECK = 0;
        public const int VA_DEFAULT_LOITERING_DENSITY = 50;

        public const int VA_DEFAULT_ALARM_DWELL = 2;

        public const int VA_DEFAULT_LOITERING_PERIOD = 60; // Second
        public const bool VA_DEFAULT_RESET_ON_DETECTION = true;

        public const int VA_DEFAULT_DETECTION_TYPE = 1; // inbuilt
        /// <summary>
        /// Cast to int so it can be a const int; it evaluates to 0, the value of eVACIF.
        /// </summary>
        public const int VA_DEFAULT_KERNEL_RESOLUTION = (int)EnumVAKernelResolution.eVACIF;

        /// <summary>
        /// 10000 ms is 10 seconds; used as the load default for nAutoAckTimeout.
        /// </summary>
        public const int VA_DEFAULT_ALARM_AUTO_ACK_TIMEOUT = 10000; // milliseconds
        public const int VA_DEFAULT_ALARM_REMOTE_RETRY_ATTEMPTS = 1;
        /// <summary>
        /// 60 × 1000 = 60000 ms, one minute; used as the load default for nRemoteRetryPeriod.
        /// </summary>
        public const int VA_DEFAULT_ALARM_REMOTE_RETRY_PERIOD = 60 * 1000; // milliseconds
        /// <summary>
        /// Carries no unit comment; used as the load default for nServerPushFTPTimeout.
        /// </summary>
        public const int VA_DEFAULT_FTP_TIMEOUT = 3;
         
        /// <summary>
        /// 5000 ms is 5 seconds; VAPredefineDefault puts it in nMissThreshold.
        /// </summary>
        public const int VA_DEFAULT_MISS_THRESHOLD = 5000; // milliseconds
        public const int VA_DEFAULT_LIGHT_CHANGE_THRESHOLD = 50;
        public const int VA_DEFAULT_OBJECT_SIZE_THRESHOLD = 50;
        /// <summary>
        /// Spelled with a lowercase f; VAPredefineDefault refers to it by this exact name for
        /// nMaxAnalyzeFPS.
        /// </summary>
        public const int VA_DEfAULT_MAX_ANALYZE_FPS = 10;
        public const int VA_DEFAULT_MATURE_TIME = 500; // milliseconds

        public const int VA_DEFAULT_PREDEFINE = 8;
        public const int VA_DEFAULT_GENERATE_HEATMAP = 0;
        public const int VA_DEFAULT_REGION_POS_DWELL = 2; // Second
        public const int VA_DEFAULT_REGION_POS_DWELL_MAX = 300; // Second
        public const int VA_DEFAULT_RULE_TRIPWIRE_ENTER_THRESHOLD = 0;
        public const int VA_DEFAULT_RULE_TRIPWIRE_EXIT_THRESHOLD = 0;
        public const int VA_DEFAULT_RULE_TRIPWIRE_ENTER_DWELL = 60;
        public const int VA_DEFAULT_RULE_TRIPWIRE_EXIT_DWELL = 60;
        public const int VA_DEFAULT_RULE_TRIPWIRE_DIRECTION = 2;
        public const int VA_DEFAULT_RULE_DWELL_SECOND = 30;
        public const bool VA_DEFAULT_RULE_DWELL_ALARM = false;
        public const int VA_DEFAULT_RULE_OCCUPANCY_THRESHOLD = 0;
        public const int VA_DEFAULT_RULE_OCCUPANCY_DWELL = 5;
        public const int VA_DEFAULT_RULE_OBJECT_DWELL = 10;
        public const int VA_DEFAULT_RULE_OBJECT_METHOD = 0;
        public const int VA_DEFAULT_RULE_OBJECT_THRESHOLD = 10;
        public const int VA_DEFAULT_RULE_OBJECT_SENSITIVITY = 16;
        public const int VA_DEFAULT_RULE_CROWD_FACTOR = 50;
        public const int VA_DEFAULT_RULE_DISPLAY = 1;
        public const int VA_DEFAULT_RULE_POS_DB_INTERVAL = 1;

        public const int VA_DEFAULT_META_INTERVAL = 0;
        public const int VA_DEFAULT_SENSOR_HEIGHT = 290;
        public const int VA_DEFAULT_SENSOR_HEIGHT_UNIT = 0;
        public const int VA_DEFAULT_KINECT_STREAM_TYPE = 0;
        public const int VA_DEFAULT_KINECT_NEAR_MODE = 0;
        public const int VA_DEFAULT_SKELETON_TRACKING_MODE = 0;

        public const int VA_DEFAULT_KINECT_STATIONERY_OBJECT_DIST = 32000;
        public const int VA_DEFAULT_KINECT_STATIONERY_OBJECT_SECS = 90;

        public const int VA_SETTINGS_VERSION = 1000; //Version 1.0

        public const int VA_DEFAULT_KINECT_TRIPWIRE_ENABLED = 1;
        public const int VA_DEFAULT_KINECT_TRIPWIRE_DIS = 200;
        public const int VA_DEFAULT_KINECT_TRIPWIRE_DIS_THRESHOLD = 20;
        public const int VA_DEFAULT_FACE_DETECT_MIN_EYE_DISTANCE = 2;
        public const int VA_DEFAULT_FACE_DETECT_MAX_EYE_DISTANCE = 40;

		// People not present
        public const int VA_DEFAULT_PEOPLE_NOT_PRESENT_SIMPLE_SENSITIVITY = 50;
        public const int VA_DEFAULT_PEOPLE_NOT_PRESENT_SIMPLE_BLOCKS = 1; // used as triggerWide
        public const int VA_DEFAULT_PEOPLE_NOT_PRESENT_SIMPLE_ALARM_THRESHOLD = 1; // used as maxFingers in app plugin
        public const int VA_DEFAULT_PEOPLE_NOT_PRESENT_SIMPLE_ALARM_INTERVAL = 5; // used as maxConsecutiveFrames in app plugin

        /// <summary>
        /// Bound when VAGetPredefineValue first calls it. If VigilAnalytics.dll cannot be found on
        /// the process search path, the call throws DllNotFoundException, and if the export is
        /// missing it throws EntryPointNotFoundException.
        /// </summary>
        [DllImport("VigilAnalytics.dll")]
        static extern void VAGetPredefine(int nDummy, int nPredefine, ref VAPredefine stPredefine);

        /// <summary>
        /// Builds the base analytics key for a channel. Any negative channel maps to the single
        /// VATest key, which has no Analytics suffix. Zero and above add the channel number and
        /// REG_KEY_VA, so channel 3 gives the base path followed by Channel3\Analytics. Every
        /// full-key builder below starts from this string, so a negative channel places rule,
        /// region and detect-size keys under VATest as well.
        /// </summary>
        public static string VAKey(int nChannel)
        {
            if (nChannel < 0)
                return "Software\\ZENLELIX Tech\\Vigil DVR\\VATest";
            else
                return "Software\\ZENLELIX Tech\\Vigil DVR\\Channel" + nChannel + REG_KEY_VA;
        }

        /// <summary>
        /// Returns only a relative part, such as \Rule2 for ID 2. It becomes a full key only once
        /// VAKey is put in front of it, as VARuleKeyAll does.
        /// </summary>
        public static string VARuleKey(int nID)
        {
            return REG_KEY_VA_RULE + nID;
        }

        /// <summary>
        /// For example, channel 3 and ID 2 give the channel base, then Channel3\Analytics\Rule2.
        /// </summary>
        public static string VARuleKeyAll(int nChannel, int nID)
        {
            return VAKey(nChannel) + VARuleKey(nID);
        }

        /// <summary>
        /// Relative part only, such as \RuleRegion3. No builder in this class puts a channel base
        /// in front of it, so callers add it to their own parent key.
        /// </summary>
        public static string VARuleRegionKey(int nRegion)
        {
            return REG_KEY_VA_RULE_REGION + nRegion;
        }

        /// <summary>
        /// Relative part such as \Region4; VARegionKeyAll adds the channel base.
        /// </summary>
        public static string VARegionKey(int nID)
        {
            return REG_KEY_VA_REGION + nID;
        }
        /// <summary>
        /// Relative part such as \SkeletonRegion1; this class has no full-key builder for it.
        /// </summary>
        public static string VASkeletonRegionKey(int nID)
        {
            return REG_KEY_VA_SKELETON_REGION + nID;
        }

        /// <summary>
        /// For example, channel 0 and ID 4 give the channel base, then Channel0\Analytics\Region4.
        /// </summary>
        public static string VARegionKeyAll(int nChannel, int nID)
        {
            return VAKey(nChannel) + VARegionKey(nID);
        }

        /// <summary>
        /// Ends in Analytics\DetectSize for a channel of zero or more, or in VATest\DetectSize for
        /// a negative channel.
        /// </summary>
        public static string VADetectSizeKey(int nChannel)
        {
            return VAKey(nChannel) + REG_KEY_VA_DETECT_SIZE;
        }

        /// <summary>
        /// Returns false only for eVATripwire and eVAMTripwire. Every other value returns true,
        /// including eVAUnknown, eVARuleEnd and any out-of-range cast.
        /// </summary>
        public static bool VAUsingRegion(EnumVARuleType e)
        {
            if (e == EnumVARuleType.eVATripwire || e == EnumVARuleType.eVAMTripwire)
                return false;

            return true;
        }

        /// <summary>
        /// Writes every alarm and email field of stSettings as a value under sKey, a full path
        /// below HKEY_LOCAL_MACHINE such as one from VAFindRuleKey or VARuleKeyAll. The writes run
        /// one after another, so if one throws, the values written before it stay stored.
        /// </summary>
        public static void VASaveAlarmAlertSettings(AlarmAlertSettings stSettings, string sKey)
        {
            RegistryUtil.WriteIntValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_ALARM_ENABLED, stSettings.bEnabled);
            RegistryUtil.WriteIntValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_ALARM_PRIORITY, stSettings.nPriority);
            RegistryUtil.WriteIntValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_ALARM_USE_SCHEDULE, stSettings.bUseSchedule);
            RegistryUtil.WriteIntValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_ALARM_RELAY, stSettings.nRelay);
            RegistryUtil.WriteIntValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_ALARM_PULSED, stSettings.bPulsed);
            RegistryUtil.WriteIntValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_ALARM_AUTO_ACK_TIMEOUT, stSettings.nAutoAckTimeout);
            RegistryUtil.WriteIntValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_ALARM_MONITOR_OUT, stSettings.nMonitorOut);
            RegistryUtil.WriteIntValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_ALARM_REMOTE_NOTIFY, stSettings.bRemoteNotify);
            RegistryUtil.WriteIntValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_ALARM_CONNECT_ALL, stSettings.bConnectAll);
            RegistryUtil.WriteIntValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_ALARM_REMOTE_RETRY_ATTEMPTS, stSettings.nRemoteRetryAttempts);
            RegistryUtil.WriteIntValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_ALARM_REMOTE_RETRY_PERIOD, stSettings.nRemoteRetryPeriod);
            RegistryUtil.WriteStringValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_ALARM_SERVER_PUSH_PATH, stSettings.sServerPushPath);
            RegistryUtil.WriteStringValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_ALARM_SERVER_PUSH_USER_NAME, stSettings.sServerPushUserName);

            // The password is written only when it is non-empty. Saving with a blank password
            // therefore keeps any encrypted password already stored rather than clearing it, and a
            // later load returns that older password.
            if (!String.IsNullOrEmpty(stSettings.sServerPushPassword))
                RegistryUtil.WriteEncryptedStringValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                    REG_KEY_VA_RULE_ALARM_SERVER_PUSH_PASSWORD, stSettings.sServerPushPassword);

            RegistryUtil.WriteIntValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_ALARM_SERVER_PUSH_FTP_TIMEOUT, stSettings.nServerPushFTPTimeout);
            RegistryUtil.WriteIntValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_ALARM_SERVER_PUSH_OVERLAY_TEXT, stSettings.bServerPushOverlayText);
            // The audio alert type is stored under the AlarmBeep name, and the wave file path
            // under AlarmBeepWaveFile.
            RegistryUtil.WriteIntValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_ALARM_BEEP, stSettings.nAudioAlertType);
            RegistryUtil.WriteStringValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_ALARM_BEEP_WAV_FILE, stSettings.sAudioAlertFile);
            // From here the values come from the nested EmailSettings member. The suppress flag is
            // written from EmailSettings.bSuppressEmail even though its constant is grouped with
            // the alarm names.
            RegistryUtil.WriteIntValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_MOM_ENABLED, stSettings.EmailSettings.bEnabled);
            RegistryUtil.WriteIntValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_ALARM_SUPPRESS_EMAIL, stSettings.EmailSettings.bSuppressEmail);
            RegistryUtil.WriteStringValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_MOM_FROM, stSettings.EmailSettings.sFrom);
            RegistryUtil.WriteStringValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_MOM_RECIPIENTS, stSettings.EmailSettings.sRecipients);
            RegistryUtil.WriteStringValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_MOM_CCRECIPIENTS, stSettings.EmailSettings.sCCRecipients);
            RegistryUtil.WriteStringValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_MOM_BCCRECIPIENTS, stSettings.EmailSettings.sBccRecipients);
            RegistryUtil.WriteStringValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_MOM_SUBJECT, stSettings.EmailSettings.sSubject);
            RegistryUtil.WriteStringValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_MOM_BODY, stSettings.EmailSettings.sBody);
            RegistryUtil.WriteStringValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_MOM_FROMNAME, stSettings.EmailSettings.sFromName);
            RegistryUtil.WriteIntValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_MOM_STILL_SHOT, stSettings.EmailSettings.bAttachStillShot);
            RegistryUtil.WriteIntValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_MOM_SLEEP_ENABLED, stSettings.EmailSettings.bSleepEnabled);
            RegistryUtil.WriteIntValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_MOM_SLEEP_TIMEOUT, stSettings.EmailSettings.nSleepTimeout);
            // These last two values sit outside the alarm and email groups but go under the same
            // key, which is where VALoadAlarmAlertSettings reads them.
            RegistryUtil.WriteIntValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_LOCAL_ALARM, stSettings.bServerLocalAlarm);
            // The related channels are one string, written and read back as-is without parsing.
            RegistryUtil.WriteStringValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_ASSOCIATED_CAMERAS, stSettings.sVARuleAlarmRelatedChannels);
        }

        /// <summary>
        /// Sets sensitivity, segmentation, mature time, miss threshold, max FPS, recount and strict
        /// size check from the VA_DEFAULT constants. The other fields keep whatever value the
        /// caller passed in.
        /// </summary>
        public static void VAPredefineDefault(ref VAPredefine stPredefine)
        {
            stPredefine.nSensitivity = VA_DEFAULT_SENSITIVITY;
            stPredefine.nSegmenation = VA_DEFAULT_SEGMENTATION;
            stPredefine.nMatureTime = VA_DEFAULT_MATURE_TIME;
            stPredefine.nMissThreshold = VA_DEFAULT_MISS_THRESHOLD;
            stPredefine.nMaxAnalyzeFPS = VA_DEfAULT_MAX_ANALYZE_FPS;
            stPredefine.bRecountObjects = VA_DEFAULT_RECOUNT_OBJECT;
            stPredefine.bStrictSizeCheck = VA_DEFAULT_STRICT_SIZE_CHECK;
        }

        //Check existing rule in the key list
        public static string VAFindRuleKey(int nChannel, int nID)
        {
            // Scans Rule0, Rule1 and so on in order, and stops at the first subkey that is missing
            // or whose Type is not above zero. A gap therefore ends the scan: with Rule0, Rule1
            // and Rule3 present, Rule3 is never visited.
            int j = 0;
            string sTestkey = VARuleKeyAll(nChannel, j);
            // A missing Type reads as -1 and fails the test, so a key with no Type counts as free,
            // the same as a missing key.
            while (RegistryUtil.KeyExists(RegistryUtil.HKEY_LOCAL_MACHINE, sTestkey) &&
                   RegistryUtil.ReadIntValue(RegistryUtil.HKEY_LOCAL_MACHINE, sTestkey, REG_KEY_VA_RULE_TYPE, -1) > 0)
            {
                //Existing ID
                if (RegistryUtil.ReadIntValue(RegistryUtil.HKEY_LOCAL_MACHINE, sTestkey,
                    REG_KEY_VA_RULE_ID, 0) == nID)
                    break; //Get the key
                // Reached only when this slot's ID differs. A missing ID reads as 0, so a search
                // for ID 0 matches the first occupied slot that has no ID value.
                j++;
                sTestkey = VARuleKeyAll(nChannel, j);
            }

            // Returns either the key of the matching rule or, if none matches, the key of the
            // first free slot. Both results are plain strings, so the caller has to read the key
            // to tell them apart. For example, with Rule0 holding ID 7, Rule1 holding ID 9 and no
            // Rule2, a search for 9 returns the Rule1 key and a search for 5 returns the Rule2
            // key.
            return sTestkey;
        }

        /// <summary>
        /// Defaults go in first, so any field the native call leaves alone still holds what
        /// VAPredefineDefault or the caller put there; the native call then fills the preset chosen
        /// by nPredefine.
        /// </summary>
        public static void VAGetPredefineValue(int nPredefine, ref VAPredefine stPredefine)
        {
            VAPredefineDefault(ref stPredefine);
            // The first argument is always 0. stPredefine is passed by reference, so the native
            // side writes straight into the caller's struct.
            VAGetPredefine(0, nPredefine, ref stPredefine);
        }

        /// <summary>
        /// Maps a rule type to display text through Languages.GetLanString with fixed string IDs.
        /// eVAUnknown, eVAHeatmap, eVAEdgeRule, eVARuleEnd and any unlisted value log a warning and
        /// return an empty string, never null, so callers get a blank for those types.
        /// </summary>
        public static string VARuleName(EnumVARuleType e)
        {
            switch (e)
            {
                case EnumVARuleType.eVATripwire:
                    return Languages.GetLanString(14630);
                case EnumVARuleType.eVAMTripwire:
                    return Languages.GetLanString(14651);
                case EnumVARuleType.eVAOccupancy:
                    return Languages.GetLanString(14631);
                case EnumVARuleType.eVALoitering:
                    return Languages.GetLanString(13344);
                case EnumVARuleType.eVADwell:
                    return Languages.GetLanString(14751);
                case EnumVARuleType.eVAMotion:
                    return Languages.GetLanString(14632);
                case EnumVARuleType.eVADensity:
                    return Languages.GetLanString(14633);
                case EnumVARuleType.eVAAppear:
                    return Languages.GetLanString(14634);
                case EnumVARuleType.eVADisapper:
                    return Languages.GetLanString(14635);
                case EnumVARuleType.eVATamper:
                    return Languages.GetLanString(14636);
                case EnumVARuleType.eVAOverHeadCount:
                    return Languages.GetLanString(14721);
                case EnumVARuleType.eVAFaceDetect:
                    return Languages.GetLanString(17237);
                case EnumVARuleType.eVAExternal:
                    return Languages.GetLanString(16931);
				case EnumVARuleType.eVAPeopleNotPresentSimple:
					return Languages.GetLanString(18241);
                default:
                    Log.Warning("VARuleName: Unknown VARuletype.");
                    return "";
            }
        }

        //Load alerting parameter from Registry
        public static void VALoadAlarmAlertSettings(ref AlarmAlertSettings stSettings, string sKey)
        {
            // Reads each field under sKey, with a fallback when the value is absent. Most flags
            // default to 0, priority to 1, the email sleep timeout to 10, and the auto-ack
            // timeout, retries and FTP timeout to the VA_DEFAULT constants. Flag fields are short,
            // so the int read is cast; in the default unchecked context a stored value outside the
            // short range wraps rather than throwing.
            stSettings.bEnabled = (short)RegistryUtil.ReadIntValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_ALARM_ENABLED, 0);
            stSettings.nPriority = (short)RegistryUtil.ReadIntValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_ALARM_PRIORITY, 1);
            stSettings.bUseSchedule = (short)RegistryUtil.ReadIntValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_ALARM_USE_SCHEDULE, 0);
            stSettings.nRelay = RegistryUtil.ReadIntValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_ALARM_RELAY, 0);
            stSettings.bPulsed = (short)RegistryUtil.ReadIntValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_ALARM_PULSED, 0);
            stSettings.nAutoAckTimeout = RegistryUtil.ReadIntValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_ALARM_AUTO_ACK_TIMEOUT, VA_DEFAULT_ALARM_AUTO_ACK_TIMEOUT);
            stSettings.nMonitorOut = RegistryUtil.ReadIntValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_ALARM_MONITOR_OUT, 0);
            stSettings.bRemoteNotify = (short)RegistryUtil.ReadIntValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_ALARM_REMOTE_NOTIFY, 0);
            stSettings.bConnectAll = (short)RegistryUtil.ReadIntValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_ALARM_CONNECT_ALL, 0);
            stSettings.nRemoteRetryAttempts = RegistryUtil.ReadIntValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_ALARM_REMOTE_RETRY_ATTEMPTS, VA_DEFAULT_ALARM_REMOTE_RETRY_ATTEMPTS);
            stSettings.nRemoteRetryPeriod = RegistryUtil.ReadIntValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_ALARM_REMOTE_RETRY_PERIOD, VA_DEFAULT_ALARM_REMOTE_RETRY_PERIOD);
            stSettings.sServerPushPath = RegistryUtil.ReadStringValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_ALARM_SERVER_PUSH_PATH, "");
            stSettings.sServerPushUserName = RegistryUtil.ReadStringValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_ALARM_SERVER_PUSH_USER_NAME, "");
            // Read through the encrypted helper, as on save; with no stored password the result is
            // an empty string.
            stSettings.sServerPushPassword = RegistryUtil.ReadEncryptedStringValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_ALARM_SERVER_PUSH_PASSWORD, "");
            stSettings.nServerPushFTPTimeout = RegistryUtil.ReadIntValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_ALARM_SERVER_PUSH_FTP_TIMEOUT, VA_DEFAULT_FTP_TIMEOUT);
            stSettings.bServerPushOverlayText = (short)RegistryUtil.ReadIntValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_ALARM_SERVER_PUSH_OVERLAY_TEXT, 0);
            stSettings.nAudioAlertType = RegistryUtil.ReadIntValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_ALARM_BEEP, 0);
            stSettings.sAudioAlertFile = RegistryUtil.ReadStringValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_ALARM_BEEP_WAV_FILE, "");
            // stSettings is a ref parameter, so these nested EmailSettings assignments land in the
            // caller's variable. The sleep timeout default of 10 further down is a literal with no
            // named constant.
            stSettings.EmailSettings.bEnabled = (short)RegistryUtil.ReadIntValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_MOM_ENABLED, 0);
            stSettings.EmailSettings.bSuppressEmail = (short)RegistryUtil.ReadIntValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_ALARM_SUPPRESS_EMAIL, 0);
            stSettings.EmailSettings.sFrom = RegistryUtil.ReadStringValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_MOM_FROM, "");
            stSettings.EmailSettings.sRecipients = RegistryUtil.ReadStringValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_MOM_RECIPIENTS, "");
            stSettings.EmailSettings.sCCRecipients = RegistryUtil.ReadStringValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_MOM_CCRECIPIENTS, "");
            stSettings.EmailSettings.sSubject = RegistryUtil.ReadStringValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_MOM_SUBJECT, "");
            stSettings.EmailSettings.sBody = RegistryUtil.ReadStringValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_MOM_BODY, "");
            stSettings.EmailSettings.sBccRecipients = RegistryUtil.ReadStringValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_MOM_BCCRECIPIENTS, "");
            stSettings.EmailSettings.sFromName = RegistryUtil.ReadStringValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_MOM_FROMNAME, "");
            stSettings.EmailSettings.bAttachStillShot = (short)RegistryUtil.ReadIntValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_MOM_STILL_SHOT, 0);
            stSettings.EmailSettings.bSleepEnabled = (short)RegistryUtil.ReadIntValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_MOM_SLEEP_ENABLED, 0);
            stSettings.EmailSettings.nSleepTimeout = RegistryUtil.ReadIntValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_MOM_SLEEP_TIMEOUT, 10);
            // These two reads complete the set that VASaveAlarmAlertSettings writes, so every
            // value it saves has a matching read in this method.
            stSettings.bServerLocalAlarm = (short)RegistryUtil.ReadIntValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_LOCAL_ALARM, 0);
            stSettings.sVARuleAlarmRelatedChannels = RegistryUtil.ReadStringValue(RegistryUtil.HKEY_LOCAL_MACHINE, sKey,
                REG_KEY_VA_RULE_ASSOCIATED_CAMERAS, "");
        }

    }
}
