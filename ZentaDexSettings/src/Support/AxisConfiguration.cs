/*
 * Plain data classes that mirror a JSON configuration of devices, metadata overlays, perspectives
 * and scenarios. AxisScenario is serialized through AxisClonable with default options, so the
 * lowercase property names are the JSON keys as written. Collections that are initialized inline
 * come back empty when a key is absent. Those left uninitialized stay null.
 */
using System.Collections.Generic;

namespace ZentaDex.Settings.Support
{
    /// <summary>
    /// Every list starts empty, so a newly built configuration can be appended to without null
    /// checks.
    /// </summary>
    public class AxisConfiguration
    {
        public List<AxisDevice> devices { get; set; } = new List<AxisDevice>();
        public List<AxisMetadataOverlay> metadataOverlay { get; set; } = new List<AxisMetadataOverlay>();
        public List<AxisPerspective> perspectives { get; set; } = new List<AxisPerspective>();
        public List<AxisScenario> scenarios { get; set; } = new List<AxisScenario>();
    }

    public class AxisDevice
    {
        /// <summary>
        /// A device counts as active unless the JSON sets isActive to false.
        /// </summary>
        public bool isActive { get; set; } = true;
        public int id { get; set; }
        public string type { get; set; } = string.Empty;
        public int rotation { get; set; }
    }

    public class AxisMetadataOverlay
    {
        public bool drawOnAllResolutions { get; set; }
        public int id { get; set; }
        public List<string> resolutions { get; set; } = new List<string>();
    }

    public class AxisPerspective
    {
        public int id { get; set; }
        public List<AxisBar> bars { get; set; } = new List<AxisBar>();
    }

    public class AxisBar
    {
        public int height { get; set; }
        /// <summary>
        /// Each point is an inner list of doubles, and nothing here checks how many coordinates a
        /// point holds.
        /// </summary>
        public List<List<double>> points { get; set; } = new List<List<double>>();
    }

    /// <summary>
    /// Gets FromJson, ToJson and Clone from AxisClonable. A clone keeps the same uuid, because the
    /// uuid is serialized and read back.
    /// </summary>
    public class AxisScenario : AxisClonable<AxisScenario>
    {
        public AxisScenarioAccumulatedCounts accumulatedCounts { get; set; }
        public int? alarmRate { get; set; }
        public AxisEventInterval eventInterval { get; set; }
        /// <summary>
        /// Lists with no initializer, such as filters, objectClassifications, perspectives and
        /// presets, stay null when the JSON omits them, so readers must null-check them.
        /// </summary>
        public List<AxisScenarioFilter> filters { get; set; }
        public int id { get; set; }
        /// <summary>
        /// This is a nullable int, unlike the list of overlay objects on AxisConfiguration, and a
        /// null value is written as JSON null.
        /// </summary>
        public int? metadataOverlay { get; set; }
        public string name { get; set; } = string.Empty;
        public List<AxisScenarioObjectClassification> objectClassifications { get; set; }
        public AxisScenarioPassthroughConfiguration passthroughConfiguration { get; set; }
        public List<int> perspectives { get; set; }
        public List<int> presets { get; set; }
        public AxisScenarioTailgatingTimeRange tailgatingTimeRange { get; set; }
        public AxisScenarioThresholdConfiguration thresholdConfiguration { get; set; }
        public List<AxisScenarioTrigger> triggers { get; set; } = new List<AxisScenarioTrigger>();
        public string type { get; set; } = string.Empty;
        /// <summary>
        /// Each construction generates a new GUID string. Deserialization replaces it when the JSON
        /// has a uuid, and otherwise the new one stays.
        /// </summary>
        public string uuid { get; set; } = System.Guid.NewGuid().ToString();

        public List<AxisScenarioDevice> devices { get; set; } = new List<AxisScenarioDevice>();
    }

    public class AxisScenarioAccumulatedCounts
    {
        public bool timedResetEnabled { get; set; }
    }


    public class AxisScenarioDevice
    {
        public int id { get; set; }
    }

    public class AxisEventInterval
    {
        public bool enabled { get; set; }
    }

    public class AxisScenarioFilter
    {
        /// <summary>
        /// Every numeric filter parameter is nullable, so an unset value stays distinct from zero.
        /// </summary>
        public int? distance { get; set; }
        public int? height { get; set; }
        public float? maxSpeed { get; set; }
        public float? minSpeed { get; set; }
        public int? time { get; set; }
        public List<List<double>> vertices { get; set; }
        public int? width { get; set; }

        public string type { get; set; } = string.Empty;
    }

    public class AxisScenarioObjectClassification
    {
        /// <summary>
        /// A classification may hold nested classifications of the same type, or null.
        /// </summary>
        public List<AxisScenarioObjectClassification> subTypes { get; set; }
        public string type { get; set; } = string.Empty;
    }

    public class AxisScenarioPassthroughConfiguration
    {
        public bool enabled { get; set; }
        /// <summary>
        /// Period defaults to 1 when the JSON does not supply it.
        /// </summary>
        public int period { get; set; } = 1;
    }

    public class AxisScenarioTailgatingTimeRange
    {
        /// <summary>
        /// The defaults span 1 to 3, and nothing here enforces that min does not exceed max.
        /// </summary>
        public int max { get; set; } = 3;
        public int min { get; set; } = 1;
    }

    public class AxisScenarioThresholdConfiguration
    {
        public bool enabled { get; set; }
        public int triggerDelay { get; set; }
        public List<AxisScenarioThreshold> thresholds { get; set; } = new List<AxisScenarioThreshold>();
    }

    public class AxisScenarioThreshold
    {
        public int level { get; set; }
        /// <summary>
        /// A threshold is of type moreThan unless the JSON says otherwise.
        /// </summary>
        public string type { get; set; } = "moreThan";
    }

    public class AxisScenarioTrigger
    {
        public string alarmDirection { get; set; }
        public List<AxisScenarioTriggerCondition> conditions { get; set; }
        public string countingDirection { get; set; }
        public List<List<double>> vertices { get; set; }
        public string type { get; set; } = string.Empty;
    }

    public class AxisScenarioTriggerCondition
    {
        public List<AxisScenarioTriggerConditionData> data { get; set; } = new List<AxisScenarioTriggerConditionData>();
        public string type { get; set; } = string.Empty;
    }

    public class AxisScenarioTriggerConditionData
    {
        /// <summary>
        /// Both timings default to 1 when absent.
        /// </summary>
        public int alarmTime { get; set; } = 1;
        public int time { get; set; } = 1;
        public string type { get; set; } = string.Empty;
    }

    /// <summary>
    /// Both overlay parts default to active.
    /// </summary>
    public class AxisMetadataOverlayOptions
    {
        public AxisMetadataOverlayBoundingBox boundingBox { get; set; } = new AxisMetadataOverlayBoundingBox();
        public AxisMetadataOverlayTrail trail { get; set; } = new AxisMetadataOverlayTrail();
    }

    public class AxisMetadataOverlayBoundingBox
    {
        public bool isActive { get; set; } = true;
    }

    public class AxisMetadataOverlayTrail
    {
        public bool isActive { get; set; } = true;
    }
}
