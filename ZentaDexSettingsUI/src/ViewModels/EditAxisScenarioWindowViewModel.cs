/*
 * Backs a window for adding or editing one AxisScenario. The constructor keeps a clone of the
 * passed scenario, and Initialize sets the title, the polygon flag and the threshold choices.
 * After that, bound properties read and write that clone directly, mostly through AxisUtil
 * helpers. Toggle setters add or remove classifications, filters and trigger conditions, then call
 * RefreshUI. Geometry commands instead push a fresh Clone through the Scenario setter so its
 * change notification fires. The two reset commands send the stored connection details and the
 * scenario id to ZentaDexService. OnOK closes with OK set only after ValidateSettings passes.
 */
using System.Collections.ObjectModel;
using ReactiveUI;
using ZentaDex.Settings.Support;
using Vigil.Localization;
using static Vigil.Avalonia.VigilMessageBox;
using ZentaDex.Settings.UI.Utils;
using Vigil.Avalonia.ViewModels;

namespace ZentaDex.Settings.UI.ViewModels;

public class EditAxisScenarioWindowViewModel : ViewModelBase
{
    public string Title { get; private set; } = "";
    /// <summary>
    /// The ip, port, username and password fields are read only by the two reset commands, which
    /// pass them to ZentaDexService.
    /// </summary>
    private readonly string ip;
    private readonly int port;
    private readonly string username;
    private readonly string password;
    /// <summary>
    /// Holds the working copy that every property edits; it is replaced with a new Clone whenever
    /// geometry changes so that Scenario raises a change.
    /// </summary>
    private AxisScenario scenario;
    private readonly int camera;
    private readonly int videoMaxFPS;
    private readonly ZentaDexService serverService;
    private bool videoEnabled = true;

    public EditAxisScenarioWindowViewModel(string ip, int port, string username, string password, AxisScenario scenario, int camera, int videoMaxFPS, ZentaDexService serverService)
    {
        this.ip = ip;
        this.port = port;
        this.username = username;
        this.password = password;
        // All edits apply to the result of Clone; if Clone returns null, editing starts from a
        // fresh AxisScenario.
        this.scenario = scenario.Clone() ?? new AxisScenario();
        this.camera = camera;
        this.videoMaxFPS = videoMaxFPS;
        this.serverService = serverService;
        // Turns video off when the window closes, which raises VideoEnabled through its setter.
        Closing += (s, e) => { VideoEnabled = false; };

        // Here scenario is the constructor parameter, so an id of 0 or below counts as new; for
        // example, id 0 gives the "Add Scenario" title.
        Initialize(scenario.id <= 0);
    }

    public void Initialize(bool newScenario)
    {
        Title = newScenario ? VigilLocalization.GetString("IDS_ADD_SCENARIO", "Add Scenario") : VigilLocalization.GetString("IDS_EDIT_SCENARIO", "Edit Scenario");
        // Areas are polygon scenarios; any trigger of type includeArea sets the flag, and it is
        // computed once here and has no notifying setter.
        IsPolygon = Scenario.triggers.Any(t => t.type == "includeArea");

        // Clearing first keeps a repeated Initialize call from duplicating the two choices.
        occupancyThresholdLevelItems.Clear();
        occupancyThresholdLevelItems.Add(new OccupancyThresholdItem() { Name = VigilLocalization.GetString("IDS_MORE_THAN", "More Than"), Value = "moreThan"});
        occupancyThresholdLevelItems.Add(new OccupancyThresholdItem() { Name = VigilLocalization.GetString("IDS_LESS_THAN", "Less Than"), Value = "lessThan"});

        // Only the first threshold is used to pick the selection. If no threshold exists, or its
        // type is neither "moreThan" nor "lessThan", the lookup yields null, and the setter
        // ignores null.
        var threshold = scenario.thresholdConfiguration?.thresholds.FirstOrDefault();
        // A match goes through the setter, which rewrites thresholds to a single entry of that
        // type with the current first level. For example, [{moreThan,5},{lessThan,2}] becomes
        // [{moreThan,5}].
        SelectedOccupancyThresholdLevelItem = OccupancyThresholdLevelItems.FirstOrDefault(i => i.Value == threshold?.type);
    }

    /// <summary>
    /// Writes the trimmed name back before checking it, so a name of only spaces is rejected as
    /// empty.
    /// </summary>
    private async Task<bool> ValidateSettings()
    {
        ScenarioName = ScenarioName.Trim();
        if (string.IsNullOrEmpty(ScenarioName))
        {
            await Prompt(VigilLocalization.GetString("IDS_ERRNONAME", "Please enter a name."));
            return false;
        }

        if (IsTailgating)
        {
            // Only tailgating scenarios check the range, and min must be strictly below max; min 3
            // with max 3 is rejected. With no range set, the getters give 0 and 1, which pass.
            if (TailgatingMinTime >= TailgatingMaxTime)
            {
                await Prompt(VigilLocalization.GetString("IDS_MIN_MAX_TAILGATE_TIME_ERROR", "The minimum tailgating time must be less than the maximum tailgating time."));
                return false;
            }
        }

        return true;
    }

    private void AddExcludeArea()
    {
        // Creates the filter list when absent, then appends a square from -0.2 to 0.2 on both
        // axes, centred on the origin.
        scenario.filters ??= [];
        scenario.filters.Add(new AxisScenarioFilter
        {
            type = "excludeArea",
            vertices =
            [
                [-0.2, -0.2],
                [-0.2, 0.2],
                [0.2, 0.2],
                [0.2, -0.2]
            ]
        });

        // Reassigning through the Scenario setter lets RaiseAndSetIfChanged notify bindings.
        // Adding to the list alone would raise nothing for Scenario.
        Scenario = scenario.Clone();
    }

    public ZentaDexService ServerService => serverService;
    public int VideoMaxFPS => videoMaxFPS;
    public int Camera => camera;

    public bool VideoEnabled
    {
        get => videoEnabled;
        set => this.RaiseAndSetIfChanged(ref videoEnabled, value);
    }

    public AxisScenario Scenario
    {
        get => scenario;
        private set => this.RaiseAndSetIfChanged(ref scenario, value);
    }

    public bool IsPolygon { get; private set; } = false;

    /// <summary>
    /// -1 means nothing is selected. The index is set from outside and read only by
    /// CanDeleteExcludeArea and DeleteSelectedExcludeArea.
    /// </summary>
    private int selectedFilterIndex = -1;
    public int SelectedFilterIndex
    {
        set
        {
            selectedFilterIndex = value;
            RefreshUI(nameof(CanDeleteExcludeArea));
        }
    }

    public string ScenarioName
    {
        get => Scenario.name;
        set
        {
            Scenario.name = value;
            this.RaisePropertyChanged(nameof(ScenarioName));
        }
    }

    /// <summary>
    /// Uses the same bounds and type checks as DeleteSelectedExcludeArea. For example, an index
    /// pointing at a filter of another type gives false.
    /// </summary>
    public bool CanDeleteExcludeArea => (scenario.filters != null && selectedFilterIndex >= 0 && selectedFilterIndex < scenario.filters.Count && scenario.filters[selectedFilterIndex].type == "excludeArea");

    public string ScenarioType => AxisUtil.GetScenarioTypeName(scenario);

    /// <summary>
    /// A null list makes `?.Count &gt; 0` false. So this is true only for a non-empty list with no
    /// "missing_hardhat" entry, and an empty list is neither AI nor motion.
    /// </summary>
    public bool AITriggeringObjectsAvailable => scenario.objectClassifications?.Count > 0 && !scenario.objectClassifications.Any(c => c.type == "missing_hardhat");

    public bool MotionTriggeringObjectsAvailable => scenario.objectClassifications == null;

    public bool TimeInAreaAvailable => AxisUtil.GetScenarioType(scenario) == AxisScenarioType.OccupancyInArea || AxisUtil.GetScenarioType(scenario) == AxisScenarioType.TimeInArea;

    /// <summary>
    /// CanDisableHumans is true only while vehicles are off, and CanDisableVehicles only while
    /// humans are off.
    /// </summary>
    public bool CanDisableHumans => !VehiclesEnabled;
    public bool CanDisableVehicles => !HumansEnabled;

    public bool HumansEnabled
    {
        get => AxisUtil.HasObjectClassification(scenario, "human");
        // The whole human class is added or removed with a null subtype. Turning it off also drops
        // its individual time-in-area condition.
        set
        {
            UpdateObjectClassification("human", null, value);
            if (!value)
            {
                AxisUtil.RemoveScenarioTriggerConditionData(scenario, "includeArea", "individualTimeInArea", "human");
            }
        }
    }

    public bool HumanTimeInArea
    {
        // Presence of the human condition under the includeArea trigger is what counts as enabled.
        get => AxisUtil.GetScenarioTriggerConditionData(scenario, "includeArea", "individualTimeInArea", "human") != null;
        set
        {
            if (value)
            {
                // C# evaluates the receiver first, so the entry is fetched or created before
                // HumanTimeInAreaValue is read. The time copied is therefore the one already on
                // that entry, or 1 if the lookup still finds nothing.
                AxisUtil.GetScenarioTriggerConditionData(scenario, "includeArea", "individualTimeInArea", "human", true)!.time = HumanTimeInAreaValue;
            }
            else
            {
                AxisUtil.RemoveScenarioTriggerConditionData(scenario, "includeArea", "individualTimeInArea", "human");
            }
            RefreshUI();
        }
    }

    public int HumanTimeInAreaValue
    {
        // Shows 1 when no condition exists. The setter, like every call here with a trailing true,
        // dereferences the result with `!`.
        get => AxisUtil.GetScenarioTriggerConditionData(scenario, "includeArea", "individualTimeInArea", "human")?.time ?? 1;
        set => AxisUtil.GetScenarioTriggerConditionData(scenario, "includeArea", "individualTimeInArea", "human", true)!.time = value;
    }

    public bool HumanKeepRuleActive
    {
        // An alarmTime of 0 reads as active. A missing condition gives null, which is not equal to
        // 0, so the getter returns false; the setter stores 0 or 1.
        get => AxisUtil.GetScenarioTriggerConditionData(scenario, "includeArea", "individualTimeInArea", "human")?.alarmTime == 0;
        set => AxisUtil.GetScenarioTriggerConditionData(scenario, "includeArea", "individualTimeInArea", "human", true)!.alarmTime = value ? 0 : 1;
    }

    public bool VehiclesEnabled
    {
        get => AxisUtil.HasObjectClassification(scenario, "vehicle");
        set
        {
            // Removing first means enabling always rebuilds the full set of five subtypes,
            // discarding any earlier subtype choice.
            AxisUtil.RemoveObjectClassification(scenario, "vehicle");

            if (value)
            {
                AxisUtil.AddObjectClassification(scenario, "vehicle", "motorcycle/bicycle");
                AxisUtil.AddObjectClassification(scenario, "vehicle", "car");
                AxisUtil.AddObjectClassification(scenario, "vehicle", "bus");
                AxisUtil.AddObjectClassification(scenario, "vehicle", "truck");
                AxisUtil.AddObjectClassification(scenario, "vehicle", "unknown");
            }
            else
            {
                // Disabling vehicles also drops their time-in-area condition, matching
                // HumansEnabled.
                AxisUtil.RemoveScenarioTriggerConditionData(scenario, "includeArea", "individualTimeInArea", "vehicle");
            }

            RefreshUI();
        }
    }

    /// <summary>
    /// Returns true when the vehicle classification holds any subtype other than subType. For
    /// example, with only "car" present, the call for "car" gives false and the call for "bus"
    /// gives true.
    /// </summary>
    bool VehicleSubtypeEnabled(string subType)
    {
        var trigger = scenario.objectClassifications?.FirstOrDefault(o => o.type == "vehicle");
        if (trigger != null)
        {
            var otherSubTypes = new List<string> { "bus", "car", "motorcycle/bicycle", "truck", "unknown" };
            otherSubTypes.Remove(subType);
            return trigger.subTypes?.Any(s => otherSubTypes.Contains(s.type)) ?? false;
        }
        return false;
    }

    /// <summary>
    /// Each CanDisable property is the negation of that check. For example, with only "car"
    /// present, CanDisableCar is true and CanDisableBus is false.
    /// </summary>
    public bool CanDisableBus => !VehicleSubtypeEnabled("bus");
    public bool CanDisableCar => !VehicleSubtypeEnabled("car");
    public bool CanDisableBike => !VehicleSubtypeEnabled("motorcycle/bicycle");
    public bool CanDisableTruck => !VehicleSubtypeEnabled("truck");
    public bool CanDisableOther => !VehicleSubtypeEnabled("unknown");

    public bool BusEnabled
    {
        get => AxisUtil.HasObjectClassification(scenario, "vehicle", "bus");
        set => UpdateObjectClassification("vehicle", "bus", value);
    }

    public bool CarEnabled
    {
        get => AxisUtil.HasObjectClassification(scenario, "vehicle", "car");
        set => UpdateObjectClassification("vehicle", "car", value);
    }

    public bool BikeEnabled
    {
        get => AxisUtil.HasObjectClassification(scenario, "vehicle", "motorcycle/bicycle");
        set => UpdateObjectClassification("vehicle", "motorcycle/bicycle", value);
    }

    public bool TruckEnabled
    {
        get => AxisUtil.HasObjectClassification(scenario, "vehicle", "truck");
        set => UpdateObjectClassification("vehicle", "truck", value);
    }

    public bool OtherEnabled
    {
        get => AxisUtil.HasObjectClassification(scenario, "vehicle", "unknown");
        set => UpdateObjectClassification("vehicle", "unknown", value);
    }

    public bool VehicleTimeInArea
    {
        get => AxisUtil.GetScenarioTriggerConditionData(scenario, "includeArea", "individualTimeInArea", "vehicle") != null;
        set
        {
            if (value)
            {
                // The entry is created before VehicleTimeInAreaValue is read, as with the human
                // version.
                AxisUtil.GetScenarioTriggerConditionData(scenario, "includeArea", "individualTimeInArea", "vehicle", true)!.time = VehicleTimeInAreaValue;
            }
            else
            {
                AxisUtil.RemoveScenarioTriggerConditionData(scenario, "includeArea", "individualTimeInArea", "vehicle");
            }
            RefreshUI();
        }
    }

    public int VehicleTimeInAreaValue
    {
        get => AxisUtil.GetScenarioTriggerConditionData(scenario, "includeArea", "individualTimeInArea", "vehicle")?.time ?? 1;
        set => AxisUtil.GetScenarioTriggerConditionData(scenario, "includeArea", "individualTimeInArea", "vehicle", true)!.time = value;
    }

    public bool VehicleKeepRuleActive
    {
        // Same alarmTime rule as HumanKeepRuleActive: 0 means active, and a missing condition
        // reads false.
        get => AxisUtil.GetScenarioTriggerConditionData(scenario, "includeArea", "individualTimeInArea", "vehicle")?.alarmTime == 0;
        set => AxisUtil.GetScenarioTriggerConditionData(scenario, "includeArea", "individualTimeInArea", "vehicle", true)!.alarmTime = value ? 0 : 1;
    }

    public bool IsOccupancyRule => AxisUtil.GetScenarioType(scenario) == AxisScenarioType.OccupancyInArea;

    public bool OccupancyThresholdEnabled
    {
        get => scenario.thresholdConfiguration?.enabled ?? false;
        set
        {
            // Creates the threshold configuration on first use so the flag can be stored even
            // before any threshold exists.
            scenario.thresholdConfiguration ??= new AxisScenarioThresholdConfiguration();
            scenario.thresholdConfiguration.enabled = value;
            RefreshUI();
        }
    }

    readonly ObservableCollection<OccupancyThresholdItem> occupancyThresholdLevelItems = [];

    public ObservableCollection<OccupancyThresholdItem> OccupancyThresholdLevelItems => occupancyThresholdLevelItems;

    public class OccupancyThresholdItem
    {
        public string Name { get; set; } = "";

        public string Value { get; set; } = "";

        public override string ToString()
        {
            return Name;
        }
    }

    private OccupancyThresholdItem? selectedOccupancyThresholdLevelItem = null;

    public OccupancyThresholdItem? SelectedOccupancyThresholdLevelItem
    {
        get => selectedOccupancyThresholdLevelItem;
        set
        {
            // A null value leaves both the selection and the thresholds unchanged.
            if (value != null)
            {
                selectedOccupancyThresholdLevelItem = value;
                scenario.thresholdConfiguration ??= new AxisScenarioThresholdConfiguration();
                // The level is read before thresholds is replaced, so the existing first level
                // carries over into the single new entry.
                scenario.thresholdConfiguration.thresholds = [new AxisScenarioThreshold { type = selectedOccupancyThresholdLevelItem?.Value ?? "moreThan", level = OccupancyThresholdLevelValue } ];
                RefreshUI();
            }
        }
    }

    public int OccupancyThresholdLevelValue
    {
        // Shows level 1 when no configuration or threshold exists.
        get => scenario.thresholdConfiguration?.thresholds.FirstOrDefault()?.level ?? 1;
        set
        {
            scenario.thresholdConfiguration ??= new AxisScenarioThresholdConfiguration();
            // Replaces all thresholds with one entry. If nothing is selected, the type falls back
            // to "moreThan"; for example, setting 4 with no selection stores {moreThan,4}.
            scenario.thresholdConfiguration.thresholds = [new AxisScenarioThreshold { type = SelectedOccupancyThresholdLevelItem?.Value ?? "moreThan", level = value }];
            RefreshUI();
        }
    }

    /// <summary>
    /// Shows a delay of 1 until a configuration exists; the setter creates the configuration first.
    /// </summary>
    public int OccupancyTriggerDelay
    {
        get => scenario.thresholdConfiguration?.triggerDelay ?? 1;
        set
        {
            scenario.thresholdConfiguration ??= new AxisScenarioThresholdConfiguration();
            scenario.thresholdConfiguration.triggerDelay = value;
            RefreshUI();
        }
    }

    public bool EventIntervalEnabled
    {
        get => scenario.eventInterval?.enabled ?? false;
        set
        {
            scenario.eventInterval ??= new AxisEventInterval();
            scenario.eventInterval.enabled = value;
            RefreshUI();
        }
    }

    public bool IsCrosslineCounting => AxisUtil.GetScenarioType(scenario) == AxisScenarioType.CrosslineCounting;

    public bool ResetCountsAtMidnightEnabled
    {
        // The midnight reset flag lives in accumulatedCounts, which is created on first write.
        get => scenario.accumulatedCounts?.timedResetEnabled ?? false;
        set
        {
            scenario.accumulatedCounts ??= new AxisScenarioAccumulatedCounts();
            scenario.accumulatedCounts.timedResetEnabled = value;
            RefreshUI();
        }
    }

    public bool PassthroughThresholdEnabled
    {
        get => scenario.passthroughConfiguration?.enabled ?? false;
        set
        {
            scenario.passthroughConfiguration ??= new AxisScenarioPassthroughConfiguration();
            scenario.passthroughConfiguration.enabled = value;
            RefreshUI();
        }
    }

    public int PassthroughThresholdPeriod
    {
        // Shows a period of 1 until a passthrough configuration exists.
        get => scenario.passthroughConfiguration?.period ?? 1;
        set
        {
            scenario.passthroughConfiguration ??= new AxisScenarioPassthroughConfiguration();
            scenario.passthroughConfiguration.period = value;
            RefreshUI();
        }
    }

    /// <summary>
    /// Both resets send scenario.id to the server, so they are offered only for ids above 0.
    /// </summary>
    public bool ResetAccumulatedCountsAvailable => scenario.id > 0;
    public bool ResetPassthroughCountsAvailable => scenario.id > 0;

    public bool IsTailgating => AxisUtil.GetScenarioType(scenario) == AxisScenarioType.TailgatingDetection;

    /// <summary>
    /// The defaults of 0 and 1 keep an unset range valid for ValidateSettings.
    /// </summary>
    public int TailgatingMinTime
    {
        get => scenario.tailgatingTimeRange?.min ?? 0;
        set
        {
            scenario.tailgatingTimeRange ??= new AxisScenarioTailgatingTimeRange();
            scenario.tailgatingTimeRange.min = value;
            RefreshUI();
        }
    }

    public int TailgatingMaxTime
    {
        get => scenario.tailgatingTimeRange?.max ?? 1;
        set
        {
            scenario.tailgatingTimeRange ??= new AxisScenarioTailgatingTimeRange();
            scenario.tailgatingTimeRange.max = value;
            RefreshUI();
        }
    }

    public bool ShortLivedObjectsEnabled
    {
        get => AxisUtil.GetFilter(scenario, "timeShortLivedLimit") != null;
        set
        {
            if (value)
            {
                // The filter is fetched or created before ShortLivedObjectsSeconds is read, so the
                // time copied comes from that filter, or is 1 if the lookup still finds nothing.
                AxisUtil.GetFilter(scenario, "timeShortLivedLimit", true)!.time = ShortLivedObjectsSeconds;
            }
            else
            {
                AxisUtil.RemoveFilter(scenario, "timeShortLivedLimit");
            }
            RefreshUI();
        }
    }

    public int ShortLivedObjectsSeconds
    {
        get => AxisUtil.GetFilter(scenario, "timeShortLivedLimit")?.time ?? 1;
        set
        {
            AxisUtil.GetFilter(scenario, "timeShortLivedLimit", true)!.time = value;
            RefreshUI();
        }
    }

    /// <summary>
    /// Swaying filtering is offered only for motion scenarios (null classifications) that use an
    /// area trigger.
    /// </summary>
    public bool SwayingObjectsAvailable => MotionTriggeringObjectsAvailable && IsPolygon;

    public bool SwayingObjectsEnabled
    {
        get => AxisUtil.GetFilter(scenario, "distanceSwayingObject") != null;
        set
        {
            if (value)
            {
                AxisUtil.GetFilter(scenario, "distanceSwayingObject", true)!.distance = SwayingObjectsDistance;
            }
            else
            {
                AxisUtil.RemoveFilter(scenario, "distanceSwayingObject");
            }
            RefreshUI();
        }
    }

    public int SwayingObjectsDistance
    {
        // Shows a distance of 3 when the filter is absent.
        get => AxisUtil.GetFilter(scenario, "distanceSwayingObject")?.distance ?? 3;
        set
        {
            AxisUtil.GetFilter(scenario, "distanceSwayingObject", true)!.distance = value;
            RefreshUI();
        }
    }

    public bool SmallObjectsEnabled
    {
        get => AxisUtil.GetFilter(scenario, "sizePercentage") != null;
        set
        {
            if (value)
            {
                // Width and height are each copied from their getters after the create call for
                // that line, so each value comes from the filter, or 3 when it is absent.
                AxisUtil.GetFilter(scenario, "sizePercentage", true)!.width = SmallObjectsWidth;
                AxisUtil.GetFilter(scenario, "sizePercentage", true)!.height = SmallObjectsHeight;
            }
            else
            {
                AxisUtil.RemoveFilter(scenario, "sizePercentage");
            }
            RefreshUI();
        }
    }

    public int SmallObjectsWidth
    {
        get => AxisUtil.GetFilter(scenario, "sizePercentage")?.width ?? 3;
        set
        {
            AxisUtil.GetFilter(scenario, "sizePercentage", true)!.width = value;
            RefreshUI();
        }
    }

    public int SmallObjectsHeight
    {
        get => AxisUtil.GetFilter(scenario, "sizePercentage")?.height ?? 3;
        set
        {
            AxisUtil.GetFilter(scenario, "sizePercentage", true)!.height = value;
            RefreshUI();
        }
    }

    void DeleteSelectedExcludeArea()
    {
        // Ignores a missing list, an out-of-range index and a selected filter of any other type.
        // The selection index is left as it was after removal.
        if (scenario.filters != null && selectedFilterIndex >= 0 && selectedFilterIndex < scenario.filters.Count)
        {
            if (scenario.filters[selectedFilterIndex].type == "excludeArea")
            {
                scenario.filters.RemoveAt(selectedFilterIndex);
                Scenario = Scenario.Clone();
            }
        }
    }

    void ChangeTriggerDirection()
    {
        // Scenario and scenario refer to the same object; the trigger searched for is the one
        // whose type AxisUtil.GetTriggerType returns.
        var trigger = Scenario.triggers.FirstOrDefault(t => t.type == AxisUtil.GetTriggerType(scenario));
        if (trigger == null)
        {
            return;
        }

        // alarmDirection takes precedence over countingDirection, and only the first that is set
        // is flipped. Any value other than "leftToRight" becomes "leftToRight".
        if (trigger.alarmDirection != null)
        {
            trigger.alarmDirection = trigger.alarmDirection == "leftToRight" ? "rightToLeft" : "leftToRight";
        }
        else if (trigger.countingDirection != null)
        {
            trigger.countingDirection = trigger.countingDirection == "leftToRight" ? "rightToLeft" : "leftToRight";
        }

        // Cloning runs even when neither direction was set, so bindings refresh in every case
        // where a trigger was found.
        Scenario = Scenario.Clone();
    }

    void ResetTrigger()
    {
        var triggerType = AxisUtil.GetTriggerType(scenario);
        var trigger = Scenario.triggers.FirstOrDefault(t => t.type == triggerType);
        // Adds a trigger of the expected type when none exists, so the vertices below always have
        // a target.
        if (trigger == null)
        {
            trigger = new AxisScenarioTrigger { type = triggerType };
            Scenario.triggers.Add(trigger);
        }

        if (triggerType == "includeArea")
        {
            // An area trigger is reset to a square reaching ±0.97 on both axes.
            trigger.vertices =
            [
                [-0.97, -0.97],
                [-0.97, 0.97],
                [0.97, 0.97],
                [0.97, -0.97]
            ];
        }
        else
        {
            // Any other trigger type becomes a vertical segment from (0,-0.7) to (0,0.7). Only
            // directions that are already set are reset to "leftToRight".
            trigger.vertices =
            [
                [0.0, -0.7],
                [0.0, 0.7]
            ];

            if (trigger.alarmDirection != null)
            {
                trigger.alarmDirection = "leftToRight";
            }
            if (trigger.countingDirection != null)
            {
                trigger.countingDirection = "leftToRight";
            }
        }

        Scenario = Scenario.Clone();
    }

    /// <summary>
    /// A null subType targets the whole class, as HumansEnabled uses. The change is refreshed once
    /// after the AxisUtil call.
    /// </summary>
    void UpdateObjectClassification(string objectType, string? subType, bool enabled)
    {
        if (enabled)
        {
            AxisUtil.AddObjectClassification(scenario, objectType, subType);
        }
        else
        {
            AxisUtil.RemoveObjectClassification(scenario, objectType, subType);
        }
        RefreshUI();
    }

    private async void ResetAccumulatedCounts()
    {
        // The busy indicator brackets the server call, and the boolean result only chooses between
        // the success and the error prompt.
        ShowBusy(VigilLocalization.GetString("IDS_PLEASE_WAIT", "Please Wait", false, true));
        var result = await serverService.ResetAxisAccumulatedCounts(ip, port, username, password, scenario.id);
        CloseBusy();

        if (result)
        {
            await Prompt(VigilLocalization.GetString("IDS_COUNTS_HAVE_BEEN_RESET", "Counts have been reset."));
        }
        else
        {
            await Prompt(VigilLocalization.GetString("IDS_FAILED_TO_RESET_COUNTS", "Failed to reset counts."), null, Icon.Error, Buttons.OK);
        }
    }

    private async void ResetPassthrough()
    {
        ShowBusy(VigilLocalization.GetString("IDS_PLEASE_WAIT", "Please Wait", false, true));
        // Same flow as ResetAccumulatedCounts, with the same messages, but calls the passthrough
        // reset.
        var result = await serverService.ResetAxisPassthrough(ip, port, username, password, scenario.id);
        CloseBusy();

        if (result)
        {
            await Prompt(VigilLocalization.GetString("IDS_COUNTS_HAVE_BEEN_RESET", "Counts have been reset."));
        }
        else
        {
            await Prompt(VigilLocalization.GetString("IDS_FAILED_TO_RESET_COUNTS", "Failed to reset counts."), null, Icon.Error, Buttons.OK);
        }
    }


    public void OnAddExcludeArea() => AddExcludeArea();
    public void OnDeleteExcludeArea() => DeleteSelectedExcludeArea();
    public void OnChangeTriggerDirection() => ChangeTriggerDirection();
    public void OnResetTrigger() => ResetTrigger();
    public void OnResetAccumulatedCounts() => ResetAccumulatedCounts();
    public void OnResetPassthrough() => ResetPassthrough();
    /// <summary>
    /// When validation fails, its prompt has already been shown and the window stays open with OK
    /// unchanged.
    /// </summary>
    public async void OnOK()
    {
        if (await ValidateSettings())
        {
            OK = true;
            Close();
        }
    }

    /// <summary>
    /// Closes without setting OK.
    /// </summary>
    public void OnCancel() => Close();
}
