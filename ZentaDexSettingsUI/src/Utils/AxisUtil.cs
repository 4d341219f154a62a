/*
 * Converts Axis scenario records between their device type strings and the richer AxisScenarioType
 * enum, and edits each scenario's nested classification, trigger, condition, data and filter lists
 * in place. GetScenarioType tells apart scenarios that share a type string by looking at their
 * object classifications and trigger conditions. The trigger helpers chain from data to condition
 * to trigger, and with create set to true they fill in each missing level. CreateScenario builds a
 * scenario from per-type defaults and adds the pieces that GetScenarioType checks, so each of the
 * nine creatable types maps back to the same enum value.
 */
using ZentaDex.Settings.Support;

namespace ZentaDex.Settings.UI.Utils;

public static class AxisUtil
{
    /// <summary>
    /// The order of checks inside "motion" matters: null classifications come first, then the
    /// hard-hat classification, then the time condition, and ObjectInArea is the fallback.
    /// </summary>
    public static AxisScenarioType GetScenarioType(AxisScenario scenario)
    {
        switch (scenario.type)
        {
            case "motion":
                // Only a null list means Motion in Area; an empty list falls through the later
                // checks and ends as ObjectInArea unless it has the time condition.
                if (scenario.objectClassifications == null)
                {
                    return AxisScenarioType.MotionInArea;
                }
                else if (scenario.objectClassifications?.FirstOrDefault()?.type == "missing_hardhat")
                {
                    return AxisScenarioType.PPEMonitoring;
                }
                else if (scenario.GetScenarioTriggerCondition("includeArea", "individualTimeInArea", false) != null)
                {
                    return AxisScenarioType.TimeInArea;
                }
                return AxisScenarioType.ObjectInArea;

            case "occupancyInArea":
                return AxisScenarioType.OccupancyInArea;

            case "fence":
                // A non-empty list gives LineCrossing, while a null or empty list gives
                // MotionLineCrossing.
                return scenario.objectClassifications != null
                    ? scenario.objectClassifications.Count > 0 ? AxisScenarioType.LineCrossing : AxisScenarioType.MotionLineCrossing
                    : AxisScenarioType.MotionLineCrossing;

            case "crosslinecounting":
                return AxisScenarioType.CrosslineCounting;

            case "tailgating":
                return AxisScenarioType.TailgatingDetection;

            default:
                return AxisScenarioType.Unknown;
        }
    }

    /// <summary>
    /// Unknown and any unlisted value give an empty string, which the overload below uses as its
    /// signal to fall back.
    /// </summary>
    public static string GetScenarioTypeName(AxisScenarioType type)
    {
        return type switch
        {
            AxisScenarioType.ObjectInArea => "Object in Area",
            AxisScenarioType.LineCrossing => "Line Crossing",
            AxisScenarioType.TimeInArea => "Time in Area",
            AxisScenarioType.CrosslineCounting => "Crossline Counting",
            AxisScenarioType.OccupancyInArea => "Occupancy in Area",
            AxisScenarioType.TailgatingDetection => "Tailgating Detection",
            AxisScenarioType.PPEMonitoring => "PPE Monitoring",
            AxisScenarioType.MotionInArea => "Motion in Area",
            AxisScenarioType.MotionLineCrossing => "Motion Line Crossing",
            _ => "",
        };
    }

    /// <summary>
    /// For example, type "foo" gives Unknown, then "", so the raw string "foo" is returned instead.
    /// </summary>
    public static string GetScenarioTypeName(AxisScenario scenario)
    {
        string? name = GetScenarioTypeName(GetScenarioType(scenario));
        if (string.IsNullOrEmpty(name))
        {
            name = scenario.type;
        }
        return name;
    }

    /// <summary>
    /// Without subType, only the parent entry has to exist; with subType, the parent must also list
    /// it, so "vehicle" with null subTypes gives false for ("vehicle", "car").
    /// </summary>
    public static bool HasObjectClassification(this AxisScenario scenario, string objectType, string? subType = null)
    {
        AxisScenarioObjectClassification? objectClassification = scenario.objectClassifications?.FirstOrDefault(o => o.type == objectType);
        if (objectClassification == null)
        {
            return false;
        }
        return subType != null ? objectClassification.subTypes?.FirstOrDefault(o => o.type == subType) != null : true;
    }

    public static void AddObjectClassification(this AxisScenario scenario, string objectType, string? subType = null)
    {
        // This early return keeps the lists free of duplicate parents and duplicate subtypes.
        if (scenario.HasObjectClassification(objectType, subType))
        {
            return;
        }
        scenario.objectClassifications ??= [];
        // The parent may already exist when only its subtype is missing, so it is reused rather
        // than added again.
        AxisScenarioObjectClassification? objectClassification = scenario.objectClassifications.FirstOrDefault(o => o.type == objectType);
        if (objectClassification == null)
        {
            objectClassification = new AxisScenarioObjectClassification { type = objectType };
            scenario.objectClassifications.Add(objectClassification);
        }
        // Asking for a subtype whose parent is absent creates both the parent and the subtype.
        if (subType != null)
        {
            objectClassification.subTypes ??= [];
            objectClassification.subTypes.Add(new AxisScenarioObjectClassification { type = subType });
        }
    }

    /// <summary>
    /// Removing a subtype leaves the parent in place even if its subtype list becomes empty, while
    /// removing without a subtype drops the parent along with all its subtypes.
    /// </summary>
    public static void RemoveObjectClassification(this AxisScenario scenario, string objectType, string? subType = null)
    {
        AxisScenarioObjectClassification? objectClassification = scenario.objectClassifications?.FirstOrDefault(o => o.type == objectType);
        if (objectClassification == null)
        {
            return;
        }
        if (subType != null)
        {
            objectClassification.subTypes?.RemoveAll(o => o.type == subType);
        }
        else
        {
            scenario.objectClassifications?.RemoveAll(o => o.type == objectType);
        }
    }

    /// <summary>
    /// With create false this only reads, and with create true a missing trigger is appended to the
    /// scenario.
    /// </summary>
    public static AxisScenarioTrigger? GetScenarioTrigger(this AxisScenario scenario, string triggerType, bool create)
    {
        AxisScenarioTrigger? trigger = scenario.triggers.FirstOrDefault(t => t.type == triggerType);
        if (trigger == null && create)
        {
            trigger = new AxisScenarioTrigger() { type = triggerType };
            scenario.triggers.Add(trigger);
        }
        return trigger;
    }

    /// <summary>
    /// The create flag is passed down to the trigger lookup, so create true can add both a trigger
    /// and a condition in one call, and create false adds nothing at either level.
    /// </summary>
    public static AxisScenarioTriggerCondition? GetScenarioTriggerCondition(this AxisScenario scenario, string triggerType, string conditionType, bool create)
    {
        AxisScenarioTrigger? trigger = scenario.GetScenarioTrigger(triggerType, create);
        if (trigger == null)
        {
            return null;
        }

        AxisScenarioTriggerCondition? condition = trigger.conditions?.FirstOrDefault(c => c.type == conditionType);
        if (condition == null && create)
        {
            trigger.conditions ??= [];
            condition = new AxisScenarioTriggerCondition() { type = conditionType };
            trigger.conditions.Add(condition);
        }
        return condition;
    }

    /// <summary>
    /// create defaults to false, so a call that omits it never changes the scenario.
    /// </summary>
    public static AxisScenarioTriggerConditionData? GetScenarioTriggerConditionData(this AxisScenario scenario, string triggerType, string conditionType, string dataType, bool create = false)
    {
        AxisScenarioTriggerCondition? condition = scenario.GetScenarioTriggerCondition(triggerType, conditionType, create);
        if (condition == null)
        {
             return null;
        }

        AxisScenarioTriggerConditionData? data = condition.data.FirstOrDefault(d => d.type == dataType);
        if (data == null && create)
        {
            data = new AxisScenarioTriggerConditionData() { type = dataType };
            condition.data.Add(data);
        }
        return data;
    }

    /// <summary>
    /// Removing the last data entry also removes its now-empty condition, but the trigger stays
    /// even if its condition list becomes empty.
    /// </summary>
    public static void RemoveScenarioTriggerConditionData(this AxisScenario scenario, string triggerType, string conditionType, string conditionDataType)
    {
        AxisScenarioTriggerConditionData? data = scenario.GetScenarioTriggerConditionData(triggerType, conditionType, conditionDataType, false);
        if (data != null)
        {
            // The condition is looked up again because the data lookup returns only the data
            // entry, not the list that holds it.
            AxisScenarioTriggerCondition? condition = scenario.GetScenarioTriggerCondition(triggerType, conditionType, false);
            if (condition != null)
            {
                condition.data.Remove(data);
                if (condition.data.Count == 0)
                {
                    scenario.GetScenarioTrigger(triggerType, false).conditions.Remove(condition);
                }
            }
        }
    }

    public static string GetTriggerType(AxisScenario scenario)
    {
        // Every motion scenario, Motion in Area with null classifications included, and every
        // occupancyInArea scenario gets includeArea.
        if (scenario.type == "motion" || scenario.type == "occupancyInArea")
        {
            // These names match the trigger types that GetDefaultTriggers creates for the same
            // type strings.
            return "includeArea";
        }
        else if (scenario.type == "fence" || scenario.type == "tailgating")
        {
            return "fence";
        }
        else if (scenario.type == "crosslinecounting")
        {
            return "countingLine";
        }
        // Unrecognised type strings give an empty trigger type.
        return "";
    }

    /// <summary>
    /// The filters list may be null and is only allocated when a filter has to be created.
    /// </summary>
    public static AxisScenarioFilter? GetFilter(this AxisScenario scenario, string filterType, bool create = false)
    {
        AxisScenarioFilter? filter = scenario.filters?.FirstOrDefault(f => f.type == filterType);
        if (filter == null && create)
        {
            filter = new AxisScenarioFilter() { type = filterType };
            scenario.filters ??= [];
            scenario.filters.Add(filter);
        }
        return filter;
    }

    public static void RemoveFilter(this AxisScenario scenario, string filterType)
    {
        scenario.filters?.RemoveAll(f => f.type == filterType);
    }

    /// <summary>
    /// The id comes from the highest existing id, but the name comes from the count, so ids 1 and 5
    /// give id 6 named "Scenario 3".
    /// </summary>
    public static AxisScenario CreateScenario(AxisScenarioType type, AxisConfiguration config)
    {
        AxisScenario scenario = new()
        {
            id = GetNextScenarioId(config),
            name = $"Scenario {config.scenarios.Count + 1}",
            type = GetAxisScenarioTypeString(type),
            metadataOverlay = config.metadataOverlay.FirstOrDefault()?.id,
            objectClassifications = GetDefaultObjectClassifications(type),
            filters = GetDefaultFilters(type),
            triggers = GetDefaultTriggers(type),
        };

        // Only the first configured device is attached, and with no devices the device list is
        // left as it is.
        if (config.devices.Count > 0)
        {
            scenario.devices.Add(new AxisScenarioDevice { id = config.devices.First().id });
        }

        // Creating this data with create true also builds the includeArea trigger and the
        // individualTimeInArea condition, and that condition is what later lets GetScenarioType
        // tell TimeInArea apart from ObjectInArea.
        if (type == AxisScenarioType.TimeInArea)
        {
            AxisScenarioTriggerConditionData? h = scenario.GetScenarioTriggerConditionData("includeArea", "individualTimeInArea", "human", true);
            h.alarmTime = 1;
            h.time = 1;

            AxisScenarioTriggerConditionData? v = scenario.GetScenarioTriggerConditionData("includeArea", "individualTimeInArea", "vehicle", true);
            v.alarmTime = 1;
            v.time = 1;
        }
        else if (type == AxisScenarioType.CrosslineCounting)
        {
            // These settings objects start with their default-constructed values.
            scenario.accumulatedCounts = new();
            scenario.eventInterval = new();
            scenario.passthroughConfiguration = new();
        }
        else if (type == AxisScenarioType.OccupancyInArea)
        {
            scenario.eventInterval = new();
            // Occupancy starts with exactly one default threshold.
            scenario.thresholdConfiguration = new()
            {
                thresholds = [new()],
            };
        }
        else if (type == AxisScenarioType.TailgatingDetection)
        {
            scenario.tailgatingTimeRange = new();
        }

        return scenario;
    }

    /// <summary>
    /// Gaps are never reused: ids 1 and 5 give 6, and an empty configuration gives 1.
    /// </summary>
    private static int GetNextScenarioId(AxisConfiguration config)
    {
        int maxId = 0;
        foreach (AxisScenario scenario in config.scenarios)
        {
            maxId = Math.Max(maxId, scenario.id);
        }
        return maxId + 1;
    }

    /// <summary>
    /// The motion types get null rather than an empty list, because null is what GetScenarioType
    /// reads as MotionInArea or MotionLineCrossing.
    /// </summary>
    private static List<AxisScenarioObjectClassification>? GetDefaultObjectClassifications(AxisScenarioType type)
    {
        return type switch
        {
            AxisScenarioType.ObjectInArea or 
            AxisScenarioType.LineCrossing or
            AxisScenarioType.TimeInArea or
            AxisScenarioType.CrosslineCounting or
            AxisScenarioType.OccupancyInArea or 
            AxisScenarioType.TailgatingDetection =>
            [
                new()
                {
                    type = "human",
                },
                new()
                {
                    type = "vehicle",
                    subTypes =
                    [
                        new() { type = "motorcycle/bicycle" },
                        new() { type = "car" },
                        new() { type = "bus" },
                        new() { type = "truck" },
                        new() { type = "unknown" },
                    ],
                }
            ],

            AxisScenarioType.PPEMonitoring =>
            [
                new()
                {
                    // This single entry is what GetScenarioType checks first in the list to detect
                    // PPE monitoring.
                    type = "missing_hardhat"
                },
            ],

            _ => null,
        };
    }

    /// <summary>
    /// Several enum values collapse to "motion" or "fence" here, and only the classifications and
    /// conditions set by the other defaults keep them apart.
    /// </summary>
    private static string GetAxisScenarioTypeString(AxisScenarioType type)
    {
        return type switch
        {
            AxisScenarioType.ObjectInArea or
            AxisScenarioType.TimeInArea or
            AxisScenarioType.PPEMonitoring or
            AxisScenarioType.MotionInArea => "motion",

            AxisScenarioType.LineCrossing or
            AxisScenarioType.MotionLineCrossing => "fence",

            AxisScenarioType.CrosslineCounting => "crosslinecounting",

            AxisScenarioType.OccupancyInArea => "occupancyInArea",

            AxisScenarioType.TailgatingDetection => "tailgating",

            _ => "",
        };
    }

    /// <summary>
    /// Area types get one includeArea polygon with four vertices at ±0.97, and line types get a
    /// two-point segment at x 0 running from y -0.7 to 0.7.
    /// </summary>
    private static List<AxisScenarioTrigger> GetDefaultTriggers(AxisScenarioType type)
    {
        switch (type)
        {
            case AxisScenarioType.ObjectInArea:
            case AxisScenarioType.TimeInArea:
            case AxisScenarioType.OccupancyInArea:
            case AxisScenarioType.PPEMonitoring:
            case AxisScenarioType.MotionInArea:
                return
                [
                    new AxisScenarioTrigger()
                    {
                        type = "includeArea",
                        vertices =
                        [
                            [-0.97, -0.97],
                            [-0.97, 0.97],
                            [ 0.97, 0.97],
                            [ 0.97, -0.97],
                        ]
                    },
                ];

            case AxisScenarioType.LineCrossing:
            case AxisScenarioType.TailgatingDetection:
            case AxisScenarioType.MotionLineCrossing:
                return
                [
                    new AxisScenarioTrigger()
                    {
                        // Tailgating uses a fence trigger, which matches GetTriggerType returning
                        // "fence" for the "tailgating" string.
                        type = "fence",
                        alarmDirection = "leftToRight",
                        vertices =
                        [
                            [0.0, -0.7],
                            [0.0, 0.7],
                        ]
                    }
                ];

            // This trigger sets countingDirection, not alarmDirection, but uses the same segment
            // as the fence types.
            case AxisScenarioType.CrosslineCounting:
                return
                [
                    new AxisScenarioTrigger()
                    {
                        type = "countingLine",
                        countingDirection = "leftToRight",
                        vertices =
                        [
                            [0.0, -0.7],
                            [0.0, 0.7],
                        ]
                    }
                ];
        }
        // Unknown gets an empty trigger list rather than null.
        return [];
    }

    private static List<AxisScenarioFilter> GetDefaultFilters(AxisScenarioType type)
    {
        // Area types also get the swaying-object filter, line types get only the short-lived-time
        // and size filters, and OccupancyInArea and CrosslineCounting get no filters at all.
        return type switch
        {
            AxisScenarioType.ObjectInArea or 
            AxisScenarioType.TimeInArea or 
            AxisScenarioType.PPEMonitoring or 
            AxisScenarioType.MotionInArea =>
            [
                new AxisScenarioFilter()
                {
                    type = "timeShortLivedLimit",
                    time = 1
                },
                new AxisScenarioFilter()
                {
                    type = "distanceSwayingObject",
                    distance = 5
                },
                new AxisScenarioFilter()
                {
                    type = "sizePercentage",
                    width = 3,
                    height = 3
                }
            ],

            AxisScenarioType.LineCrossing or
            AxisScenarioType.TailgatingDetection or
            AxisScenarioType.MotionLineCrossing =>
            [
                new AxisScenarioFilter()
                {
                    type = "timeShortLivedLimit",
                    time = 1
                },
                new AxisScenarioFilter()
                {
                    type = "sizePercentage",
                    width = 3,
                    height = 3
                }
            ],

            _ => [],
        };
    }
}
