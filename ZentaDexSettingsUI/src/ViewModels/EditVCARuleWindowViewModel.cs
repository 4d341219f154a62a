/*
 * Drives a dialog that edits one video-analytics zone, rule or counter, either for the server
 * engine (VCAServerMode true) or for a camera configuration. One of the four Init methods must run
 * first. It sets the mode flags, stores clones of the zone, observable, filter observables and
 * event action it is given, and fills the combo-box collections from the capabilities object. The
 * bound properties then read and write fields on those clones, and most of them do nothing while
 * the object they touch is null. Many "Available" properties decide what is shown by comparing the
 * observable's typename string. OnOK runs ValidateSettings, which trims and checks names and, in
 * camera mode, works out which object in the filter chain raises actions; the caller then reads
 * the edited objects back through Zone, Observable and the other accessors.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using ReactiveUI;
using Vigil.Avalonia;
using Vigil.Avalonia.ViewModels;
using ZentaDex.Settings.Support;
using ZentaDex.Settings.UI.Utils;
using Vigil.Localization;
using ZentaDex.Net;

namespace ZentaDex.Settings.UI.ViewModels
{
    /// <summary>
    /// Holds up to five edited objects in private fields declared at the end of the class: zone,
    /// observable, observableFilter, observableSourceFilter and ruleEventAction. The Init method
    /// that runs decides which of these are set. Most setters write straight into those objects and
    /// only sometimes call RefreshUI, so views bound to derived properties need the explicit
    /// refresh calls placed in the setters.
    /// </summary>
    public class EditVCARuleWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Set only by the Init methods: true for InitVCAServerZone and InitVCAServerRule, false
        /// for both camera initialisers. Many properties below branch on it, for example RuleName
        /// and the object-filter helpers.
        /// </summary>
        public bool VCAServerMode { get; private set; }

        //Zone
        public bool ZonePropertiesAvailable => ZoneEditMode || (!VCAServerMode && RuleEditMode);
        public bool ZoneReadOnly => VCAServerMode && !ZoneEditMode;
        /// <summary>
        /// Shown only when editing a server rule rather than a zone, and only for typenames not in
        /// this list. The listed types take other observables or zone pairs as input instead of a
        /// single zone. A null observable makes every comparison false, so the negated OR is true
        /// and the selector shows.
        /// </summary>
        public bool ZoneSelectorAvailable => VCAServerMode && !ZoneEditMode &&
            !(this.observable?.typename == "vca.observable.Unattended" ||
            this.observable?.typename == "vca.observable.And" ||
            this.observable?.typename == "vca.observable.Or" ||
            this.observable?.typename == "vca.observable.Not" ||
            this.observable?.typename == "vca.observable.Continuously" ||
            this.observable?.typename == "vca.observable.Retrigger" ||
            this.observable?.typename == "vca.observable.Previous" ||
            this.observable?.typename == "vca.observable.Repeatedly" ||
            this.observable?.typename == "vca.observable.SourceFilter" ||
            this.observable?.typename == "vca.observable.ObjectFilter" ||
            this.observable?.typename == "vca.observable.StationaryFilter" ||
            this.observable?.typename == "vca.observable.ColourFilter" ||
            this.observable?.typename == "vca.observable.Speed" ||
            this.observable?.typename == "vca.observable.AggressiveBehaviour"||
            this.observable?.typename == "vca.observable.AccessoryFilter");
        /// <summary>
        /// Both zone pickers appear only for the Unattended type, which stores two zones
        /// (attendant_zone and attendee_zone) instead of the single zone field.
        /// </summary>
        public bool AttendantZoneAvailable => this.observable?.typename == "vca.observable.Unattended";
        public bool CustomerZoneAvailable => this.observable?.typename == "vca.observable.Unattended";

        /// <summary>
        /// Zone templates whose points can be copied into the edited zone. SetupZone fills it with
        /// an empty first entry, then same-channel zones of the same shape.
        /// </summary>
        private readonly ObservableCollection<ZoneItem> zoneInitItems = new ObservableCollection<ZoneItem>();
        public ObservableCollection<ZoneItem> ZoneInitItems => this.zoneInitItems;

        private ZoneItem? selectedZoneInitItem;
        /// <summary>
        /// Every assignment through the property, including picking the empty entry, rewrites the
        /// zone's points through InitZonePoints. SetupZone therefore sets the field directly, so
        /// the points already loaded are not replaced during setup.
        /// </summary>
        public ZoneItem? SelectedZoneInitItem
        {
            get => this.selectedZoneInitItem;
            set
            {
                this.selectedZoneInitItem = value;
                this.InitZonePoints();
            }
        }

        private readonly ObservableCollection<ZoneItem> zoneItems = new ObservableCollection<ZoneItem>();
        public ObservableCollection<ZoneItem> ZoneItems => this.zoneItems;

        private ZoneItem? selectedZoneItem;
        /// <summary>
        /// Picking a zone writes its ID into observable.zone and mirrors the VCAZone into
        /// SelectedOtherZone for display. Null, or a null observable, changes nothing. The empty
        /// first entry still writes its default ID, so choosing "None" replaces the stored zone
        /// with that ID.
        /// </summary>
        public ZoneItem? SelectedZoneItem
        {
            get => this.selectedZoneItem;
            set
            {
                this.selectedZoneItem = value;
                if (value != null && this.observable != null)
                {
                    this.observable.zone = value.ID;
                    this.SelectedOtherZone = value?.Zone;
                    this.RefreshUI(nameof(SelectedOtherZone));
                }
            }
        }

        /// <summary>
        /// Assigned a deferred LINQ query in SetupZone, so it is re-evaluated against vcaCaps.zones
        /// each time it is enumerated. It excludes the zone being edited by reference.
        /// </summary>
        public IEnumerable<VCAZone> OtherZones { get; private set; }

        public VCAZone? SelectedOtherZone { get; private set; }
        
        private ZoneItem? selectedAttendantZoneItem;
        /// <summary>
        /// Writes the chosen entry's ID into attendant_zone; only the Unattended type shows this
        /// picker.
        /// </summary>
        public ZoneItem? SelectedAttendantZoneItem
        {
            get => this.selectedAttendantZoneItem;
            set
            {
                this.selectedAttendantZoneItem = value;
                if (value != null && this.observable != null)
                {
                    this.observable.attendant_zone = value.ID;
                }
            }
        }

        private ZoneItem? selectedCustomerZoneItem;
        /// <summary>
        /// The customer picker writes into the observable field named attendee_zone.
        /// </summary>
        public ZoneItem? SelectedCustomerZoneItem
        {
            get => this.selectedCustomerZoneItem;
            set
            {
                this.selectedCustomerZoneItem = value;
                if (value != null && this.observable != null)
                {
                    this.observable.attendee_zone = value.ID;
                }
            }
        }
        
        /// <summary>
        /// Shared list behind the Input, InputA and InputB pickers; SetupOtherObservables fills it
        /// with an empty entry and the other observables on the same channel.
        /// </summary>
        private readonly ObservableCollection<ObservableItem> otherObservableItems = new ObservableCollection<ObservableItem>();
        public ObservableCollection<ObservableItem> OtherObservableItems => this.otherObservableItems;
        
        /// <summary>
        /// Typenames that wrap exactly one other observable and so need a single input picker. And
        /// and Or use InputA and InputB instead.
        /// </summary>
        public bool InputAvailable => 
            this.observable?.typename == "vca.observable.Not" ||
            this.observable?.typename == "vca.observable.Continuously" ||
            this.observable?.typename == "vca.observable.Retrigger" ||
            this.observable?.typename == "vca.observable.Previous" ||
            this.observable?.typename == "vca.observable.Repeatedly" ||
            this.observable?.typename == "vca.observable.SourceFilter" ||
            this.observable?.typename == "vca.observable.ObjectFilter" ||
            this.observable?.typename == "vca.observable.StationaryFilter" ||
            this.observable?.typename == "vca.observable.ColourFilter" ||
            this.observable?.typename == "vca.observable.Speed" ||
            this.observable?.typename == "vca.observable.AccessoryFilter";
        public bool InputAAvailable => this.observable?.typename == "vca.observable.And" || this.observable?.typename == "vca.observable.Or";
        public bool InputBAvailable => this.observable?.typename == "vca.observable.And" || this.observable?.typename == "vca.observable.Or";

        /// <summary>
        /// Combinator types for which the constrain_target flag is offered; the flag itself is read
        /// and written by ConstrainTarget.
        /// </summary>
        public bool ConstrainTargetAvailable => this.observable?.typename == "vca.observable.And" ||
            this.observable?.typename == "vca.observable.Or" ||
            this.observable?.typename == "vca.observable.Not" ||
            this.observable?.typename == "vca.observable.Continuously" ||
            this.observable?.typename == "vca.observable.Previous" ||
            this.observable?.typename == "vca.observable.Repeatedly";

        private ObservableItem? selectedInputItem;
        /// <summary>
        /// Only entries that carry an Observable are written back. Choosing the empty "None" entry
        /// (Observable null, ID 0) moves the selection but leaves observable.input at its old
        /// value. InputA and InputB below follow the same rule.
        /// </summary>
        public ObservableItem? SelectedInputItem
        {
            get => this.selectedInputItem;
            set
            {
                this.selectedInputItem = value;
                if (value?.Observable != null && this.observable != null)
                {
                    this.observable.input = value.ID;
                }
            }
        }

        private ObservableItem? selectedInputAItem;
        public ObservableItem? SelectedInputAItem
        {
            get => this.selectedInputAItem;
            set
            {
                this.selectedInputAItem = value;
                if (value?.Observable != null && this.observable != null)
                {
                    this.observable.inputa = value.ID;
                }
            }
        }

        private ObservableItem? selectedInputBItem;
        public ObservableItem? SelectedInputBItem
        {
            get => this.selectedInputBItem;
            set
            {
                this.selectedInputBItem = value;
                if (value?.Observable != null && this.observable != null)
                {
                    this.observable.inputb = value.ID;
                }
            }
        }

       /// <summary>
       /// StationaryFilter and AccessoryFilter both store a string state. SetupState decides which
       /// pair of values the list offers.
       /// </summary>
       public bool StateAvailable =>
            this.observable?.typename == "vca.observable.StationaryFilter" ||
            this.observable?.typename == "vca.observable.AccessoryFilter";

        private readonly ObservableCollection<ComboItem> stateItems = new ObservableCollection<ComboItem>();
        public ObservableCollection<ComboItem> StateItems => this.stateItems;

        private ComboItem? selectedStateItem;
        /// <summary>
        /// Writes the string ID, for example "stationary" or "present", into observable.state.
        /// </summary>
        public ComboItem? SelectedStateItem
        {
            get => this.selectedStateItem;
            set
            {
                this.selectedStateItem = value;
                if (value != null && this.observable != null)
                {
                    this.observable.state = value.ID;
                }
            }
        }

        /// <summary>
        /// Only SourceFilter rules pick a source. The list holds an empty entry plus the Schedule
        /// and Http observables found by SetupSources.
        /// </summary>
        public bool SourceAvailable => this.observable?.typename == "vca.observable.SourceFilter";

        private readonly ObservableCollection<ObservableItem> sourceItems = new ObservableCollection<ObservableItem>();
        public ObservableCollection<ObservableItem> SourceItems => this.sourceItems;

        private ObservableItem? selectedSourceItem;
        /// <summary>
        /// Unlike the input pickers, this writes even for the empty entry, so choosing "None"
        /// stores that entry's ID (0xFFFFFFFF) as the source.
        /// </summary>
        public ObservableItem? SelectedSourceItem
        {
            get => this.selectedSourceItem;
            set
            {
                this.selectedSourceItem = value;
                if (value != null && this.observable != null)
                {
                    this.observable.source = value.ID;
                }
            }
        }

        /// <summary>
        /// Falls back to false with no observable and drops writes in that case; the same null
        /// guard pattern is used by the plain pass-through properties that follow.
        /// </summary>
        public bool ConstrainTarget
        {
            get => this.observable?.constrain_target ?? false;
            set
            {
                if (this.observable != null)
                {
                    this.observable.constrain_target = value;
                }
            }
        }

        public bool SpeedAvailable => this.observable?.typename == "vca.observable.Speed";

        /// <summary>
        /// Passed straight through to minspeed. Nothing here checks that MinSpeed stays at or below
        /// MaxSpeed.
        /// </summary>
        public int MinSpeed
        {
            get => this.observable?.minspeed ?? 0;
            set
            {
                if (this.observable != null)
                {
                    this.observable.minspeed = value;
                }
            }
        }

        public int MaxSpeed
        {
            get => this.observable?.maxspeed ?? 0;
            set
            {
                if (this.observable != null)
                {
                    this.observable.maxspeed = value;
                }
            }
        }

        /// <summary>
        /// Set to true only by InitVCAServerZone. In that mode ValidateSettings checks ZoneName
        /// instead of the rule or counter fields.
        /// </summary>
        public bool ZoneEditMode { get; set; } = false;

        private readonly ObservableCollection<ZoneTypeItem> zoneTypeItems = new ObservableCollection<ZoneTypeItem>();
        public ObservableCollection<ZoneTypeItem> ZoneTypeItems => this.zoneTypeItems;

        private ZoneTypeItem? selectedZoneTypeItem;
        /// <summary>
        /// Copies the type's two flags into the zone. Detection is polygon plus detection,
        /// Non-Detection is polygon only, and Line is detection only. Turning a zone into a polygon
        /// with fewer than 3 points first rebuilds its points. Any type other than a detection
        /// polygon clears the mask, matching ZoneMaskAvailable. The six refreshes update every
        /// property derived from these flags.
        /// </summary>
        public ZoneTypeItem? SelectedZoneTypeItem
        {
            get => this.selectedZoneTypeItem;
            set
            {
                this.selectedZoneTypeItem = value;
                if (value != null && this.zone != null)
                {
                    this.zone.detection = value.IsDetection;
                    this.zone.polygon = value.IsPolygon;
                    if (this.zone.polygon && this.zone.points.Count < 3)
                    {
                        this.InitZonePoints();
                    }
                    if (!this.zone.polygon || !this.zone.detection)
                    {
                        this.ZoneMask = false;
                    }
                    this.RefreshUI(nameof(DetectionMode));
                    this.RefreshUI(nameof(PolygonMode));
                    this.RefreshUI(nameof(ZoneMaskAvailable));
                    this.RefreshUI(nameof(RelayOutputAvailable));
                    this.RefreshUI(nameof(TriggerAvailable));
                    this.RefreshUI(nameof(TriggerIntervalAvailable));
                }
            }
        }

        /// <summary>
        /// Writes only on a real change. Turning the mask on re-runs InitZonePoints, so the zone
        /// takes the selected template's points or its reset points.
        /// </summary>
        public bool ZoneMask
        {
            get => this.zone?.mask ?? false;
            set
            {
                if (this.zone != null && this.zone.mask != value)
                {
                    this.zone.mask = value;
                    this.RefreshUI(nameof(ZoneMask));
                    if (value)
                    {
                        this.InitZonePoints();
                    }
                }
            }
        }

        /// <summary>
        /// A mask is offered only while editing a server zone that is a detection polygon. The null
        /// check on polygon runs first, so the final detection read is reached only when zone is
        /// set.
        /// </summary>
        public bool ZoneMaskAvailable => this.VCAServerMode && this.ZoneEditMode && (this.zone?.polygon ?? false) && this.zone.detection;

        /// <summary>
        /// The edit-mode pair is set by the Init methods. A server Counter is counter-only,
        /// Occupancy is both counter and rule, and any other server type is rule-only.
        /// CounterPropertiesAvailable therefore shows counter fields just for Counter.
        /// </summary>
        public bool CounterEditMode { get; private set; } = false;
        public bool RuleEditMode { get; private set; } = false;

        /// <summary>
        /// Tracker flags come from SetupObjectTracker. In server mode each flag matches one
        /// tracking_engine string of the observable's channel. In camera mode only
        /// DLObjectTrackerMode and DLFaceRecognitionMode are set.
        /// </summary>
        public bool ObjectTrackerMode { get; private set; } = false;
        public bool DLObjectTrackerMode { get; private set; } = false;
        public bool DLFaceRecognitionMode { get; private set; } = false;
        public bool PersonTrackerMode { get; private set; } = false;
        public bool SkeletonTrackerMode { get; private set; } = false;
        public bool FisheyeTrackerMode { get; private set; } = false;
        public bool ThermalTrackerMode { get; private set; } = false;
        public bool HandObjectTrackerMode { get; private set; } = false;

        /// <summary>
        /// serverService, camera and videoMaxFPS are filled only by SetVideoParameters.
        /// SelectProfileGroups does nothing while serverService is null.
        /// </summary>
        private ZentaDexService? serverService;
        public ZentaDexService? ServerService => this.serverService;

        private int camera;
        public int Camera => this.camera;

        private int videoMaxFPS;
        public int VideoMaxFPS => this.videoMaxFPS;

        /// <summary>
        /// Goes through ReactiveUI's RaiseAndSetIfChanged, so the view is notified only on a real
        /// change. InitVideo sets it to false when the window closes.
        /// </summary>
        private bool videoEnabled = true;
        public bool VideoEnabled
        {
            get => this.videoEnabled;
            set => this.RaiseAndSetIfChanged(ref this.videoEnabled, value);
        }

        /// <summary>
        /// Camera endpoint values kept only to pass to GetVCAFaceProfileGroups in
        /// SelectProfileGroups; they stay empty strings until SetCameraEndpoint runs.
        /// </summary>
        private string camIp = "";
        private string camUsername = "";
        private string camPassword = "";

        /// <summary>
        /// Must be called before the face profile-group dialog can open, because that path needs
        /// serverService.
        /// </summary>
        public void SetVideoParameters(int camera, int videoMaxFPS, ZentaDexService serverService)
        {
            this.camera = camera;
            this.videoMaxFPS = videoMaxFPS;
            this.serverService = serverService;
        }

        /// <summary>
        /// Stores the endpoint that SelectProfileGroups passes to the server service when it loads
        /// face profile groups.
        /// </summary>
        public void SetCameraEndpoint(string ip, string username, string password, int channel)
        {
            this.camIp = ip;
            this.camUsername = username;
            this.camPassword = password;
            this.camChannel = channel;
        }

        private int camChannel;

        /// <summary>
        /// Exposes the zone's own list, so the view's point edits land directly in the zone. A null
        /// assignment is ignored rather than clearing the points.
        /// </summary>
        public List<VCAPoint>? ZonePoints
        {
            get => this.zone?.points;
            set
            {
                if (this.zone != null && value != null)
                {
                    this.zone.points = value;
                }
            }
        }

        public bool PolygonMode => this.zone?.polygon ?? false;
        public bool DetectionMode => this.zone?.detection ?? false;
        /// <summary>
        /// Writes the untrimmed text; ValidateSettings trims it and requires at least 3 characters
        /// in zone-edit mode.
        /// </summary>
        public string ZoneName
        {
            get => this.zone?.name ?? "";
            set
            {
                if (this.zone != null)
                {
                    this.zone.name = value;
                    this.RefreshUI(nameof(ZoneName));
                }
            }
        }

        /// <summary>
        /// The rule name is stored in a different place per mode: on the observable for server
        /// rules and on the zone for camera rules. CounterName is refreshed as well, because it
        /// also reads observable.name and the two can show the same field.
        /// </summary>
        public string RuleName
        {
            get => this.VCAServerMode ? (this.observable?.name ?? "") : (this.zone?.name ?? "");
            set
            {
                if (this.VCAServerMode)
                {
                    if (this.observable != null)
                    {
                        this.observable.name = value;
                    }
                }
                else
                {
                    if (this.zone != null)
                    {
                        this.zone.name = value;
                    }
                }
                this.RefreshUI(nameof(RuleName));
                this.RefreshUI(nameof(CounterName));
            }
        }
        
        /// <summary>
        /// Server mode names the rule from its typename alone. Camera mode needs the zone, and may
        /// use the observable, to describe the rule; with no zone the result is empty.
        /// </summary>
        public string RuleType => VCAServerMode ? VCAUtil.CoreGetRuleTypeFriendlyName(this.observable?.typename ?? "") : 
            (this.zone == null ? "" : VCAUtil.VsxGetRuleTypeFriendlyName(this.zone, this.observable));

        /// <summary>
        /// Schedules only exist for camera rules, where they are carried by a separate SourceFilter
        /// observable.
        /// </summary>
        public bool ScheduleAvailable => !VCAServerMode;
        private readonly ObservableCollection<ScheduleItem> scheduleItems = new ObservableCollection<ScheduleItem>();
        public ObservableCollection<ScheduleItem> ScheduleItems => this.scheduleItems;

        private ScheduleItem? selectedScheduleItem;
        /// <summary>
        /// A null selection is ignored. A schedule with ID 0 or more creates the SourceFilter
        /// observable on channel 0 if needed and points its source at that schedule. The "None"
        /// entry has ID -1 and drops the filter entirely. For example, choosing schedule 12 sets
        /// observableSourceFilter.source to 12, and ValidateSettings later marks that filter as the
        /// one that raises actions.
        /// </summary>
        public ScheduleItem? SelectedScheduleItem
        {
            get => this.selectedScheduleItem;
            set
            {
                if (value != null)
                {
                    this.selectedScheduleItem = value;
                    if (value.ID >= 0)
                    {
                        if (this.observableSourceFilter == null)
                        {
                            this.observableSourceFilter = new VCAObservable()
                            {
                                typename = "vca.observable.SourceFilter",
                                channel = 0
                            };
                        }
                        this.observableSourceFilter.source = value.ID;
                    }
                    else
                    {
                        this.observableSourceFilter = null;
                    }
                }
            }
        }

        /// <summary>
        /// With no zone the getter returns a fresh VCAColourRGB each time and the setter drops the
        /// value.
        /// </summary>
        public VCAColourRGB ZoneColor
        {
            get => this.zone?.colour ?? new VCAColourRGB();
            set
            {
                if (this.zone != null)
                {
                    this.zone.colour = value;
                }
            }
        }

        /// <summary>
        /// Server mode decides from the typename. Camera mode shows object filters exactly when a
        /// separate observableFilter was passed to InitVCACameraRule.
        /// </summary>
        public bool ObjectFiltersAvailable => this.VCAServerMode ? (
            this.observable?.typename == "vca.observable.Absence" ||
            this.observable?.typename == "vca.observable.DirectionalCrossing" ||
            this.observable?.typename == "vca.observable.ObjectFilter" ||
            this.observable?.typename == "vca.observable.Unattended" ||
            this.observable?.typename == "vca.observable.Occupancy" ||
            this.observable?.typename == "vca.observable.ObjectFilter") : 
            this.observableFilter != null;

        /// <summary>
        /// Types that take a single time value. ThresholdValue decides whether that value is stored
        /// in duration or in interval.
        /// </summary>
        public bool ThresholdAvailable =>
            this.observable?.typename == "vca.observable.Stopped" ||
            this.observable?.typename == "vca.observable.Dwell" ||
            this.observable?.typename == "vca.observable.Tailgating" ||
            this.observable?.typename == "vca.observable.Absence" ||
            this.observable?.typename == "vca.observable.Fall" ||
            this.observable?.typename == "vca.observable.Unattended" ||
            this.observable?.typename == "vca.observable.Continuously" ||
            this.observable?.typename == "vca.observable.Retrigger" ||
            this.observable?.typename == "vca.observable.Previous" ||
            this.observable?.typename == "vca.observable.Repeatedly" ||
            this.observable?.typename == "vca.observable.AggressiveBehaviour" ||
            this.observable?.typename == "vca.observable.HandsUp";

        /// <summary>
        /// The listed types store the value in duration, and the others (Dwell, Continuously,
        /// Retrigger, Previous) in interval. Both are kept at 1000 times the shown value. Integer
        /// division truncates on read: a stored 2500 shows as 2, and writing 2 back stores 2000.
        /// </summary>
        public int ThresholdValue
        {
            get => this.observable == null ? 0 : 
                (this.observable.typename == "vca.observable.Stopped" || 
                this.observable.typename == "vca.observable.Tailgating" || 
                this.observable.typename == "vca.observable.Absence" || 
                this.observable.typename == "vca.observable.Fall" || 
                this.observable.typename == "vca.observable.Unattended" || 
                this.observable.typename == "vca.observable.Repeatedly" ||
                this.observable.typename == "vca.observable.AggressiveBehaviour" ||
                this.observable.typename == "vca.observable.HandsUp") ? 
                this.observable.duration/1000 : 
                this.observable.interval/1000;
            set
            {
                if (this.observable != null)
                {
                    if (this.observable.typename == "vca.observable.Stopped" || 
                        this.observable.typename == "vca.observable.Tailgating" || 
                        this.observable.typename == "vca.observable.Absence" || 
                        this.observable.typename == "vca.observable.Fall" || 
                        this.observable.typename == "vca.observable.Unattended" || 
                        this.observable.typename == "vca.observable.Repeatedly" ||
                        this.observable.typename == "vca.observable.AggressiveBehaviour" ||
                        this.observable.typename == "vca.observable.HandsUp") {
                            this.observable.duration = value * 1000;
                    }
                    else
                    {
                        this.observable.interval = value * 1000;
                    }
                }
            }
        }

        public bool ThresholdPercentAvailable => this.observable?.typename == "vca.observable.AggressiveBehaviour";
        public bool ContinuousThresholdAvailable => this.observable?.typename == "vca.observable.AggressiveBehaviour";

        /// <summary>
        /// The observable holds a fraction and the view shows a whole percent. For example, 0.456
        /// reads as Math.Round(45.6) = 46, and writing 46 stores 0.46. Math.Round rounds exact
        /// halves to the even neighbour.
        /// </summary>
        public int ThresholdPercent
        {
            get => (int)Math.Round((this.observable?.threshold ?? 0) * 100);
            set
            {
                if (this.observable != null)
                {
                    this.observable.threshold = ((double)value) / 100d;
                }
            }
        }

        /// <summary>
        /// Same fraction-to-percent conversion as ThresholdPercent, applied to
        /// continuous_threshold; both are offered only for AggressiveBehaviour.
        /// </summary>
        public int ContinuousThreshold
        {
            get => (int)Math.Round((this.observable?.continuous_threshold ?? 0) * 100);
            set
            {
                if (this.observable != null)
                {
                    this.observable.continuous_threshold = ((double)value) / 100d;
                }
            }
        }

        /// <summary>
        /// Only server Repeatedly rules show an occurrence count. Camera mode always hides it,
        /// whatever the typename.
        /// </summary>
        public bool OccurrencesAvailable => VCAServerMode ? this.observable?.typename == "vca.observable.Repeatedly" : false;
        public int Occurrences
        {
            get => this.observable?.occurrences ?? 0;
            set
            {
                if (this.observable != null)
                {
                    this.observable.occurrences = value;
                }
            }
        }
        
        /// <summary>
        /// Direction and DirectionalCrossing both use angle and anglethreshold, passed through
        /// unchanged.
        /// </summary>
        public bool DirectionAvailable => this.observable?.typename == "vca.observable.Direction" || this.observable?.typename == "vca.observable.DirectionalCrossing";
        public int DirectionAngle
        {
            get => this.observable?.angle ?? 0;
            set
            {
                if (this.observable != null)
                {
                    this.observable.angle = value;
                }
            }
        }
        public int DirectionAngleThreshold
        {
            get => this.observable?.anglethreshold ?? 0;
            set
            {
                if (this.observable != null)
                {
                    this.observable.anglethreshold = value;
                }
            }
        }

        //Counter Lines
        public bool CountingLineAvailable => this.observable?.typename == "vca.observable.Line_Counter";
        /// <summary>
        /// The three direction flags share one string field. Setting one to true stores its code
        /// ("a", "b" or "both"). Setting any of them to false stores "" whatever the current value
        /// is, so when a view flips two of them the final value depends on which setter runs last.
        /// </summary>
        public bool CountingDirectionA
        {
            get => this.observable?.direction == "a";
            set
            {
                if (this.observable != null)
                {
                    this.observable.direction = value ? "a" : "";
                    this.RefreshUI(nameof(CountingDirectionA));
                }
            }
        }
        public bool CountingDirectionB
        {
            get => this.observable?.direction == "b";
            set
            {
                if (this.observable != null)
                {
                    this.observable.direction = value ? "b" : "";
                    this.RefreshUI(nameof(CountingDirectionB));
                }
            }
        }
        public bool CountingDirectionBoth
        {
            get => this.observable?.direction == "both";
            set
            {
                if (this.observable != null)
                {
                    this.observable.direction = value ? "both" : "";
                    this.RefreshUI(nameof(CountingDirectionBoth));
                }
            }
        }
		
		/// <summary>
		/// The lifted comparison gives false when observable is null. Switching on writes 10
		/// through WidthCalibration, which stores 0.1. Switching off writes 0.
		/// </summary>
		public bool WidthCalibrationOn
        {
            get => this.observable?.calibration_width > 0;
            set
            {
                if (this.observable != null)
                {
                    this.WidthCalibration = value ? 10 : 0;
                    this.RaisePropertyChanged();
                }
            }
        }

		/// <summary>
		/// Shown as a percent of the stored calibration_width: 0.1 shows as 10, and entering 25
		/// stores 0.25. Both this property and WidthCalibrationOn raise change notifications,
		/// because each derives from the same field.
		/// </summary>
		public double WidthCalibration
        {
            get => (this.observable?.calibration_width ?? 0) * 100f;
            set
            {
                if (this.observable != null)
                {
                    this.observable.calibration_width = value / 100f;
                    this.RaisePropertyChanged();
                    this.RaisePropertyChanged(nameof(WidthCalibrationOn));
                }
            }
        }

        /// <summary>
        /// Direct pass-through to filter_shadows, guarded against a null observable.
        /// </summary>
        public bool ShadowFilterOn
        {
            get => this.observable?.filter_shadows ?? false;
            set
            {
                if (this.observable != null)
                {
                    this.observable.filter_shadows = value;
                }
            }
        }
        

        public bool AccessoryFilterAvailable => this.observable?.typename == "vca.observable.AccessoryFilter";
        private readonly ObservableCollection<ComboItem> accessoryFilterItems = new ObservableCollection<ComboItem>();
        public ObservableCollection<ComboItem> AccessoryFilterItems => this.accessoryFilterItems;

        private ComboItem? selectedAccessoryFilterItem;
        /// <summary>
        /// Writes the string ID, for example "hard_hat", into observable.filter.
        /// SetupAccessoryFilters chooses the first entry when the stored filter is not one of the
        /// three IDs.
        /// </summary>
        public ComboItem? SelectedAccessoryFilterItem
        {
            get => this.selectedAccessoryFilterItem;
            set
            {
                this.selectedAccessoryFilterItem = value;
                if (value != null && this.observable != null)
                {
                    this.observable.filter = value.ID;
                }
            }
        }

        //Object Filters
        private string[] availableObjectFilters = Array.Empty<string>();

        /// <summary>
        /// The *FilterAvailable flags test membership in the list that VCAUtil returns for the
        /// current tracking engine. The test is case-sensitive, so "person" and "Person" are
        /// separate filters.
        /// </summary>
        public bool PersonFilterAvailable => this.availableObjectFilters.Contains("person");
        public bool BicycleFilterAvailable => this.availableObjectFilters.Contains("bicycle");
        public bool MotorcycleFilterAvailable => this.availableObjectFilters.Contains("motorcycle");
        public bool CarFilterAvailable => this.availableObjectFilters.Contains("car");
        public bool VanFilterAvailable => this.availableObjectFilters.Contains("van");
        public bool BusFilterAvailable => this.availableObjectFilters.Contains("bus");
        public bool TruckFilterAvailable => this.availableObjectFilters.Contains("truck");
        public bool ForkliftFilterAvailable => this.availableObjectFilters.Contains("forklift");
        public bool BoatFilterAvailable => this.availableObjectFilters.Contains("boat");
        public bool BagFilterAvailable => this.availableObjectFilters.Contains("bag");
        public bool VehicleFilterAvailable => this.availableObjectFilters.Contains("vehicle");

        /// <summary>
        /// Capitalised names are separate entries in the same filters list, distinct from the
        /// lower-case ones above.
        /// </summary>
        public bool NonDLPersonFilterAvailable => this.availableObjectFilters.Contains("Person");
        public bool NonDLVehicleFilterAvailable => this.availableObjectFilters.Contains("Vehicle");
        public bool NonDLClutterFilterAvailable => this.availableObjectFilters.Contains("Clutter");
        public bool NonDLGroupOfPeopleFilterAvailable => this.availableObjectFilters.Contains("Group Of People");

        public bool HandFilterAvailable => this.availableObjectFilters.Contains("hand");
        public bool ObjectFilterAvailable => this.availableObjectFilters.Contains("object");
        public bool HeadFilterAvailable => this.availableObjectFilters.Contains("head");

        /// <summary>
        /// In server mode filters live on the rule observable itself; in camera mode they live on
        /// the separate observableFilter. ZoneColour keeps its choices in colours, and every other
        /// type keeps them in filters. With no target observable every filter reads as unchecked.
        /// </summary>
        private bool HasObjectFilter(string filter)
        {
            var obs = (this.VCAServerMode ? this.observable : this.observableFilter);
            if (obs == null) { return false; }
            var filters = obs.typename == "vca.observable.ZoneColour" ? obs.colours : obs.filters;
            return obs != null && filters.Contains(filter);
        }

        /// <summary>
        /// Adding skips a name already present, so no duplicates are stored. Removing deletes the
        /// first matching entry and is a no-op when the name is absent. Writes are dropped when the
        /// target observable is null.
        /// </summary>
        private void UpdateObjectFilter(bool add, string filter)
        {
            var obs = (this.VCAServerMode ? this.observable : this.observableFilter);
            if (obs == null) { return; }
            var filters = obs.typename == "vca.observable.ZoneColour" ? obs.colours : obs.filters;
            if (add)
            {
                if (!HasObjectFilter(filter))
                {
                    filters.Add(filter);
                }
            }
            else
            {
                filters.Remove(filter);
            }
        }

        /// <summary>
        /// Camera rules whose tracker is not the DL object tracker get the person filter forced on
        /// by SetupObjectTracker, so the checkbox is editable only in the other cases.
        /// </summary>
        public bool PersonFilterEnabled => this.VCAServerMode || this.DLObjectTrackerMode;
        /// <summary>
        /// Each filter checkbox below is a named wrapper around HasObjectFilter and
        /// UpdateObjectFilter with a fixed filter string.
        /// </summary>
        public bool PersonFilter
        {
            get => this.HasObjectFilter("person");
            set => this.UpdateObjectFilter(value, "person");
        }

        public bool BicycleFilter
        {
            get => this.HasObjectFilter("bicycle");
            set => this.UpdateObjectFilter(value, "bicycle");
        }

        public bool MotorcycleFilter
        {
            get => this.HasObjectFilter("motorcycle");
            set => this.UpdateObjectFilter(value, "motorcycle");
        }

        public bool CarFilter
        {
            get => this.HasObjectFilter("car");
            set => this.UpdateObjectFilter(value, "car");
        }

        public bool VanFilter
        {
            get => this.HasObjectFilter("van");
            set => this.UpdateObjectFilter(value, "van");
        }

        public bool BusFilter
        {
            get => this.HasObjectFilter("bus");
            set => this.UpdateObjectFilter(value, "bus");
        }

        public bool TruckFilter
        {
            get => this.HasObjectFilter("truck");
            set => this.UpdateObjectFilter(value, "truck");
        }

        public bool ForkliftFilter
        {
            get => this.HasObjectFilter("forklift");
            set => this.UpdateObjectFilter(value, "forklift");
        }

        public bool BoatFilter
        {
            get => this.HasObjectFilter("boat");
            set => this.UpdateObjectFilter(value, "boat");
        }

        public bool BagFilter
        {
            get => this.HasObjectFilter("bag");
            set => this.UpdateObjectFilter(value, "bag");
        }

        public bool VehicleFilter
        {
            get => this.HasObjectFilter("vehicle");
            set => this.UpdateObjectFilter(value, "vehicle");
        }

        public bool NonDLPersonFilter
        {
            get => this.HasObjectFilter("Person");
            set => this.UpdateObjectFilter(value, "Person");
        }

        public bool NonDLVehicleFilter
        {
            get => this.HasObjectFilter("Vehicle");
            set => this.UpdateObjectFilter(value, "Vehicle");
        }

        public bool NonDLClutterFilter
        {
            get => this.HasObjectFilter("Clutter");
            set => this.UpdateObjectFilter(value, "Clutter");
        }

        public bool NonDLGroupOfPeopleFilter
        {
            get => this.HasObjectFilter("Group Of People");
            set => this.UpdateObjectFilter(value, "Group Of People");
        }

        public bool HandFilter
        {
            get => this.HasObjectFilter("hand");
            set => this.UpdateObjectFilter(value, "hand");
        }

        public bool ObjectFilter
        {
            get => this.HasObjectFilter("object");
            set => this.UpdateObjectFilter(value, "object");
        }

        public bool HeadFilter
        {
            get => this.HasObjectFilter("head");
            set => this.UpdateObjectFilter(value, "head");
        }

        /// <summary>
        /// Colour checkboxes reuse the object-filter helpers. For ZoneColour the names go into
        /// colours; for ColourFilter they go into filters.
        /// </summary>
        public bool ColourFilterAvailable => this.observable?.typename == "vca.observable.ColourFilter" || this.observable?.typename == "vca.observable.ZoneColour";

        /// <summary>
        /// Colour names are capitalised and are compared exactly as written.
        /// </summary>
        public bool BlackFilter
        {
            get => this.HasObjectFilter("Black");
            set => this.UpdateObjectFilter(value, "Black");
        }

        public bool GreyFilter
        {
            get => this.HasObjectFilter("Grey");
            set => this.UpdateObjectFilter(value, "Grey");
        }

        public bool GreenFilter
        {
            get => this.HasObjectFilter("Green");
            set => this.UpdateObjectFilter(value, "Green");
        }

        public bool RedFilter
        {
            get => this.HasObjectFilter("Red");
            set => this.UpdateObjectFilter(value, "Red");
        }

        public bool YellowFilter
        {
            get => this.HasObjectFilter("Yellow");
            set => this.UpdateObjectFilter(value, "Yellow");
        }

        public bool WhiteFilter
        {
            get => this.HasObjectFilter("White");
            set => this.UpdateObjectFilter(value, "White");
        }

        public bool MagentaFilter
        {
            get => this.HasObjectFilter("Magenta");
            set => this.UpdateObjectFilter(value, "Magenta");
        }

        public bool CyanFilter
        {
            get => this.HasObjectFilter("Cyan");
            set => this.UpdateObjectFilter(value, "Cyan");
        }

        public bool BrownFilter
        {
            get => this.HasObjectFilter("Brown");
            set => this.UpdateObjectFilter(value, "Brown");
        }

        public bool BlueFilter
        {
            get => this.HasObjectFilter("Blue");
            set => this.UpdateObjectFilter(value, "Blue");
        }

        //Face Filters
        public bool FaceFilterAvailable { get; private set; }
        /// <summary>
        /// The face-trigger choices built by SetupFace. Their order matters, because
        /// SelectProfileGroupsAvailable tests for the last entry.
        /// </summary>
        private readonly ObservableCollection<FaceDetectionItem> faceDetectionItems = new ObservableCollection<FaceDetectionItem>();
        public ObservableCollection<FaceDetectionItem> FaceDetectionItems => this.faceDetectionItems;

        private FaceDetectionItem? selectedFaceDetectionItem;
        /// <summary>
        /// The item's Enabled flag and group ID are copied into the event action's TriggerFace and
        /// TriggerFaceGroup. For example, "Unregistered Faces Only" writes true and "-1". The two
        /// refreshes update the profile-group button and the trigger-source option, which both
        /// depend on this selection.
        /// </summary>
        public FaceDetectionItem? SelectedFaceDetectionItem
        {
            get => this.selectedFaceDetectionItem;
            set
            {
                this.selectedFaceDetectionItem = value;
                if (value != null && this.ruleEventAction != null)
                {
                    this.ruleEventAction.TriggerFace = value.Enabled;
                    this.ruleEventAction.TriggerFaceGroup = value.FaceGroupID;
                    this.RefreshUI(nameof(SelectProfileGroupsAvailable));
                    this.RefreshUI(nameof(FaceTriggerSourceAvailable));
                }
            }
        }

        /// <summary>
        /// The profile-group button appears only when the last item, "Specific Profile Groups", is
        /// selected and face triggering is on.
        /// </summary>
        public bool SelectProfileGroupsAvailable => this.FaceTriggerSourceAvailable && this.selectedFaceDetectionItem == this.faceDetectionItems.Last();
        
        /// <summary>
        /// Needs face filtering to be offered and the selected item to enable face triggering, so
        /// the first "Disabled" entry hides it.
        /// </summary>
        public bool FaceTriggerSourceAvailable => this.FaceFilterAvailable && (this.selectedFaceDetectionItem?.Enabled ?? false);
        
        /// <summary>
        /// Face-only maps the event action's TriggerEngine to "4". Clearing it writes "2", not the
        /// previous value.
        /// </summary>
        public bool TriggerSourceFaceOnly
        {
            get => this.ruleEventAction?.TriggerEngine == "4";
            set
            {
                if (this.ruleEventAction != null)
                {
                    this.ruleEventAction.TriggerEngine = value ? "4" : "2";
                }
            }
        }

        /// <summary>
        /// Only server Occupancy rules have a trigger condition; camera mode always hides it.
        /// </summary>
        public bool RuleTriggerConditionAvailable => VCAServerMode ? this.observable?.typename == "vca.observable.Occupancy" : false;
        /// <summary>
        /// Server rules expose triggers_action as a checkbox. Camera rules compute the flag in
        /// ValidateSettings instead.
        /// </summary>
        public bool TriggerActionsAvailable => VCAServerMode && this.observable != null;
        public bool TriggerActions
        {
            get => this.observable?.triggers_action ?? false;
            set
            {
                if (this.observable != null)
                {
                    this.observable.triggers_action = value;
                }
            }
        }

        //Counter
        public bool CounterPropertiesAvailable => this.CounterEditMode && !this.RuleEditMode;
        /// <summary>
        /// availableInputItems holds every observable that can feed this counter. The other four
        /// lists hold the counter's chosen inputs, and each of their items removes itself through
        /// its Remove event.
        /// </summary>
        private readonly ObservableCollection<InputItem> availableInputItems = new ObservableCollection<InputItem>();
        private readonly ObservableCollection<InputItem> incrementItems = new ObservableCollection<InputItem>();
        private readonly ObservableCollection<InputItem> decrementItems = new ObservableCollection<InputItem>();
        private readonly ObservableCollection<InputItem> occupancyItems = new ObservableCollection<InputItem>();
        private readonly ObservableCollection<InputItem> resetItems = new ObservableCollection<InputItem>();
        public ObservableCollection<InputItem> AvailableInputItems => this.availableInputItems;
        public ObservableCollection<InputItem> IncrementItems => this.incrementItems;
        public ObservableCollection<InputItem> DecrementItems => this.decrementItems;
        public ObservableCollection<InputItem> OccupancyItems => this.occupancyItems;
        public ObservableCollection<InputItem> ResetItems => this.resetItems;
        /// <summary>
        /// Reset inputs exist only for server counters.
        /// </summary>
        public bool ResetInputsAvailable => VCAServerMode ? this.CounterEditMode : false;
        private readonly ObservableCollection<CounterValueItem> triggerCounterValueItems = new ObservableCollection<CounterValueItem>();
        public ObservableCollection<CounterValueItem> TriggerCounterValueItems => this.triggerCounterValueItems;
        private CounterValueItem? selectedTriggerCounterValueItem;
        /// <summary>
        /// The chosen operator is written into threshold_operator. The refresh toggles the value
        /// box, which is hidden for "none".
        /// </summary>
        public CounterValueItem? SelectedTriggerCounterValueItem
        {
            get => this.selectedTriggerCounterValueItem;
            set
            {
                this.selectedTriggerCounterValueItem = value;
                if (value != null && this.observable != null)
                {
                    this.observable.threshold_operator = value.Operator;
                    this.RefreshUI(nameof(TriggerCounterValueAvailable));
                }
            }
        }
        /// <summary>
        /// Also true when observable is null, because a null operator is not equal to "none".
        /// </summary>
        public bool TriggerCounterValueAvailable => this.observable?.threshold_operator != "none";
        public int TriggerCounterValue
        {
            get => this.observable?.threshold_value ?? 0;
            set
            {
                if (this.observable != null)
                {
                    this.observable.threshold_value = value;
                }
            }
        }

        /// <summary>
        /// Reads and writes the same observable.name as RuleName does in server mode.
        /// ValidateSettings trims it but sets no minimum length.
        /// </summary>
        public string CounterName
        {
            get => this.observable?.name ?? "";
            set
            {
                if (this.observable != null)
                {
                    this.observable.name = value;
                    this.RefreshUI(nameof(CounterName));
                }
            }
        }
        
        /// <summary>
        /// Writes the counter's count; OnResetCounter uses it to zero the counter.
        /// </summary>
        public int CounterValue
        {
            get => this.observable?.count ?? 0;
            set
            {
                if (this.observable != null)
                {
                    this.observable.count = value;
                    this.RefreshUI(nameof(CounterValue));
                }
            }
        }

        /// <summary>
        /// The position is stored as an integer scaled by 65535 and shown as a fraction. A stored
        /// 32768 reads as about 0.5, and setting 0.5 stores 32767 because the cast truncates
        /// 32767.5.
        /// </summary>
        public double CounterX
        {
            get => (this.observable?.x ?? 0)/(double)65535;
            set
            {
                if (this.observable != null)
                {
                    this.observable.x = (int)(value * 65535);
                }
            }
        }

        /// <summary>
        /// Same 65535 scaling as CounterX, applied to the y coordinate.
        /// </summary>
        public double CounterY
        {
            get => (this.observable?.y ?? 0)/(double)65535;
            set
            {
                if (this.observable != null)
                {
                    this.observable.y = (int)(value * 65535);
                }
            }
        }

        /// <summary>
        /// Event actions belong to camera-side rules and counters only.
        /// </summary>
        public bool EventActionsAvailable => !VCAServerMode && this.observable != null;

        /// <summary>
        /// TCP and HTTP events both feed TriggerAvailable, so each refreshes the two trigger
        /// properties.
        /// </summary>
        public bool TCPEvent
        {
            get => this.ruleEventAction?.TCPEvent ?? false;
            set
            {
                if (this.ruleEventAction != null)
                {
                    this.ruleEventAction.TCPEvent = value;
                    this.RefreshUI(nameof(TriggerAvailable));
                    this.RefreshUI(nameof(TriggerIntervalAvailable));
                }
            }
        }

        public bool HTTPEvent
        {
            get => this.ruleEventAction?.HTTPEvent ?? false;
            set
            {
                if (this.ruleEventAction != null)
                {
                    this.ruleEventAction.HTTPEvent = value;
                    this.RefreshUI(nameof(TriggerAvailable));
                    this.RefreshUI(nameof(TriggerIntervalAvailable));
                }
            }
        }

        /// <summary>
        /// FTP does not affect TriggerAvailable, so no refresh is needed here.
        /// </summary>
        public bool FTPEvent
        {
            get => this.ruleEventAction?.FTPEvent ?? false;
            set
            {
                if (this.ruleEventAction != null)
                {
                    this.ruleEventAction.FTPEvent = value;
                }
            }
        }

        public bool TriggeredByObject
        {
            get => this.ruleEventAction?.TriggerByObject ?? false;
            set
            {
                if (this.ruleEventAction != null)
                {
                    this.ruleEventAction.TriggerByObject = value;
                    this.RefreshUI(nameof(TriggeredByObject));
                }
            }
        }

        /// <summary>
        /// Turning rule triggering on also turns on both Begin and End through their own setters.
        /// Turning it off leaves them as they were.
        /// </summary>
        public bool TriggeredByRule
        {
            get => this.ruleEventAction?.TriggerByRule ?? false;
            set
            {
                if (this.ruleEventAction != null)
                {
                    this.ruleEventAction.TriggerByRule = value;
                    this.RefreshUI(nameof(TriggeredByRule));
                    if (value)
                    {
                        this.TriggeredAtBegin = true;
                        this.TriggeredAtEnd = true;
                    }
                }
            }
        }

        public bool TriggeredAtBegin
        {
            get => this.ruleEventAction?.TriggeredAtBegin ?? false;
            set
            {
                if (this.ruleEventAction != null)
                {
                    this.ruleEventAction.TriggeredAtBegin = value;
                    this.RefreshUI(nameof(TriggeredAtBegin));
                }
            }
        }

        public bool TriggeredAtEnd
        {
            get => this.ruleEventAction?.TriggeredAtEnd ?? false;
            set
            {
                if (this.ruleEventAction != null)
                {
                    this.ruleEventAction.TriggeredAtEnd = value;
                    this.RefreshUI(nameof(TriggeredAtEnd));
                }
            }
        }

        /// <summary>
        /// Updated-timing is what enables the interval box, hence the refresh of
        /// TriggerIntervalAvailable.
        /// </summary>
        public bool TriggeredAtUpdated
        {
            get => this.ruleEventAction?.TriggeredAtUpdated ?? false;
            set
            {
                if (this.ruleEventAction != null)
                {
                    this.ruleEventAction.TriggeredAtUpdated = value;
                    this.RefreshUI(nameof(TriggerIntervalAvailable));
                }
            }
        }

        /// <summary>
        /// Reads as 1 when there is no event action, unlike the other numeric fields, which fall
        /// back to 0.
        /// </summary>
        public int TriggeredAtInterval
        {
            get => this.ruleEventAction?.TriggeredAtInterval ?? 1;
            set
            {
                if (this.ruleEventAction != null)
                {
                    this.ruleEventAction.TriggeredAtInterval = value;
                }
            }
        }

        /// <summary>
        /// Relay output needs a polygon zone and is hidden while a counter is being edited.
        /// </summary>
        public bool RelayOutputAvailable => PolygonMode && !this.CounterEditMode;
        public bool DOEvent
        {
            get => this.ruleEventAction?.DOEvent ?? false;
            set
            {
                if (this.ruleEventAction != null)
                {
                    this.ruleEventAction.DOEvent = value;
                    this.RefreshUI(nameof(DOEvent));
                }
            }
        }

        /// <summary>
        /// Writes only when the enabled state actually changes. The siren field is first set to "1"
        /// or "0", then UpdateSirenType picks the final code from the chosen sound. The sound
        /// picker is refreshed because disabling also clears the wav.
        /// </summary>
        public bool SoundEvent
        {
            get => this.ruleEventAction?.PeripheralConf.SoundEnabled ?? false;
            set
            {
                if (this.ruleEventAction != null && this.ruleEventAction.PeripheralConf.SoundEnabled != value)
                {
                    this.ruleEventAction.PeripheralConf.siren = value ? "1" : "0";
                    this.UpdateSirenType();
                    this.RefreshUI(nameof(SoundEvent));
                    this.RefreshUI(nameof(SelectedWAVFileItem));
                }
            }
        }

        /// <summary>
        /// When sound is enabled, the siren code follows the wav choice: "User Sound" gives "2",
        /// any other non-empty name gives "3", and an empty wav (the "Default" entry) gives "1".
        /// When sound is disabled, the code is "0" and the wav is cleared.
        /// </summary>
        private void UpdateSirenType()
        {
            if (this.ruleEventAction == null) { return; }
            if (this.ruleEventAction.PeripheralConf.SoundEnabled)
            {
                if (!string.IsNullOrEmpty(this.ruleEventAction.PeripheralConf.wav))
                {
                    if (this.ruleEventAction.PeripheralConf.wav == "User Sound")
                    {
                        this.ruleEventAction.PeripheralConf.siren = "2";
                    }
                    else 
                    {
                        this.ruleEventAction.PeripheralConf.siren = "3";
                    }
                }
                else
                {
                    this.ruleEventAction.PeripheralConf.siren = "1";
                }
            }
            else
            {
                this.ruleEventAction.PeripheralConf.siren = "0";
                this.ruleEventAction.PeripheralConf.wav = "";
            }
        }

        public bool VCAToMD
        {
            get => this.ruleEventAction?.VCAToMD ?? false;
            set
            {
                if (this.ruleEventAction != null)
                {
                    this.ruleEventAction.VCAToMD = value;
                }
            }
        }

        /// <summary>
        /// Trigger timing options apply only when a TCP or HTTP event is on and the zone is a
        /// polygon. ValidateSettings uses the same condition to decide whether Begin or End must be
        /// checked.
        /// </summary>
        public bool TriggerAvailable => (this.TCPEvent || this.HTTPEvent) && (this.zone?.polygon ?? false);
        public bool TriggerIntervalAvailable => this.TriggerAvailable && this.TriggeredAtUpdated;
        
        private readonly ObservableCollection<EventActionItem> eventActionItems = new ObservableCollection<EventActionItem>();
        public ObservableCollection<EventActionItem> EventActionItems => this.eventActionItems;

        /// <summary>
        /// Server rules with object filters show confidence, except under the plain object tracker.
        /// The hand-object tracker shows it even without object filters. Fall, HandsUp and
        /// AccessoryFilter show it in either mode.
        /// </summary>
        public bool ConfidenceAvailable =>
            (this.VCAServerMode && (
                (this.ObjectFiltersAvailable && !this.ObjectTrackerMode && !this.HandObjectTrackerMode) ||
                this.HandObjectTrackerMode)) ||
            this.observable?.typename == "vca.observable.Fall" ||
            this.observable?.typename == "vca.observable.HandsUp" ||
            this.observable?.typename == "vca.observable.AccessoryFilter";

        /// <summary>
        /// Same fraction-to-percent mapping as ThresholdPercent: 0.7 shows as 70, and entering 85
        /// stores 0.85.
        /// </summary>
        public int ConfidenceValue
        {
            get => (int)Math.Round((this.observable?.confidence_threshold ?? 0) * 100);
            set
            {
                if (this.observable != null)
                {
                    this.observable.confidence_threshold = ((double)value)/100f;
                }
            }
        }
        
        private EventActionItem? selectedEventActionItem;
        /// <summary>
        /// The action ID is written before the backing field changes. A null value leaves
        /// ActionRuleID as it was but still clears the selection.
        /// </summary>
        public EventActionItem? SelectedEventActionItem
        {
            get => this.selectedEventActionItem;
            set
            {
                if (value != null && this.ruleEventAction != null)
                {
                    this.ruleEventAction.ActionRuleID = value.ID;
                }
                this.RaiseAndSetIfChanged(ref this.selectedEventActionItem, value);
            }
        }

        /// <summary>
        /// Needs LED support in the event capabilities and is off for counters. With no event
        /// capabilities it is false.
        /// </summary>
        public bool ColorLEDSupported => (this.vcaEventCaps?.AvailableColorLEDCaps.Supported ?? false) && !this.CounterEditMode;
        /// <summary>
        /// Enabling selects the first colour, which also rebuilds the action list; this needs at
        /// least one colour item, because First throws on an empty list. Disabling stores "0" in
        /// led. Both refreshes run even when nothing changed.
        /// </summary>
        public bool ColorLEDEvent
        {
            get => this.ruleEventAction?.PeripheralConf.LEDEnabled ?? false;
            set
            {
                if (this.ruleEventAction != null && this.ruleEventAction.PeripheralConf.LEDEnabled != value)
                {
                    if (value)
                    {
                        this.SelectedColorLEDColorItem = this.colorLEDColorItems.First();
                    }
                    else
                    {
                        this.ruleEventAction.PeripheralConf.led = "0";
                    }
                }
                this.RefreshUI(nameof(ColorLEDColorAvailable));
                this.RefreshUI(nameof(SelectedColorLEDColorItem));
            }
        }

        public bool ColorLEDColorAvailable => this.ColorLEDSupported && this.ColorLEDEvent;

        private readonly ObservableCollection<ColorLEDColorItem> colorLEDColorItems = new ObservableCollection<ColorLEDColorItem>();
        public ObservableCollection<ColorLEDColorItem> ColorLEDColorItems => this.colorLEDColorItems;

        /// <summary>
        /// Nothing is stored for the selection itself; it is looked up each time from the event
        /// action's led value. Choosing a colour rebuilds the actions offered for that colour.
        /// </summary>
        public ColorLEDColorItem? SelectedColorLEDColorItem
        {
            get => this.ruleEventAction == null ? null : this.colorLEDColorItems.FirstOrDefault(i => i.ID == this.ruleEventAction.PeripheralConf.led);
            set
            {
                if (value != null && this.ruleEventAction != null)
                {
                    this.ruleEventAction.PeripheralConf.led = value.ID;
                    this.UpdateColorLEDActionItems();
                }
            }
        }

        /// <summary>
        /// The action picker appears only when the chosen colour allows more than one action. With
        /// one action, UpdateColorLEDActionItems has already stored it.
        /// </summary>
        public bool ColorLEDActionsAvailable => this.colorLEDActionItems.Count > 1;
        private readonly ObservableCollection<ColorLEDActionItem> colorLEDActionItems = new ObservableCollection<ColorLEDActionItem>();
        public ObservableCollection<ColorLEDActionItem> ColorLEDActionItems => this.colorLEDActionItems;
        
        /// <summary>
        /// Looked up from led_action on each read, so it reads as null until led_action matches one
        /// of the current items.
        /// </summary>
        public ColorLEDActionItem? SelectedColorLEDActionItem
        {
            get => this.ruleEventAction == null ? null : this.colorLEDActionItems.FirstOrDefault(i => i.ID == this.ruleEventAction.PeripheralConf.led_action);
            set
            {
                if (value != null && this.ruleEventAction != null)
                {
                    this.ruleEventAction.PeripheralConf.led_action = value.ID;
                }
            }
        }
        
        private readonly ObservableCollection<WAVFileItem> wavFileItems = new ObservableCollection<WAVFileItem>();
        public ObservableCollection<WAVFileItem> WAVFileItems => this.wavFileItems;
        
        /// <summary>
        /// Looked up from the stored wav name. "Default" has an empty ID, so an empty wav selects
        /// it. Choosing a file re-runs UpdateSirenType so the siren code follows the choice.
        /// </summary>
        public WAVFileItem? SelectedWAVFileItem
        {
            get => this.wavFileItems.FirstOrDefault(i => i.ID == this.ruleEventAction?.PeripheralConf.wav);
            set
            {
                if (value != null && this.ruleEventAction != null)
                {
                    this.ruleEventAction.PeripheralConf.wav = value.ID;
                    this.UpdateSirenType();
                }
            }
        }

        /// <summary>
        /// The volume is stored as text. Text that is missing or not a number reads as 0. Values
        /// outside 0 to 15 are dropped without a refresh, so the view keeps showing what was typed.
        /// </summary>
        public int Volume
        {
            get => int.TryParse(this.ruleEventAction?.PeripheralConf.volume, out int value) ? value : 0;
            set
            {
                if (this.ruleEventAction != null && value >= 0 && value <= 15)
                {
                    this.ruleEventAction.PeripheralConf.volume = value.ToString();
                    this.RefreshUI(nameof(Volume));
                }
            }
        }

        /// <summary>
        /// Continuous and Repeat both write siren_type ("0" and "1") and act as a pair: clearing
        /// one stores the other's code. Each refreshes only itself.
        /// </summary>
        public bool Continuous
        {
            get => this.ruleEventAction?.PeripheralConf.siren_type == "0";
            set
            {
                if (this.ruleEventAction != null)
                {
                    this.ruleEventAction.PeripheralConf.siren_type = value ? "0" : "1";
                    this.RefreshUI(nameof(Continuous));
                }
            }
        }

        public bool Repeat
        {
            get => this.ruleEventAction?.PeripheralConf.siren_type == "1";
            set
            {
                if (this.ruleEventAction != null)
                {
                    this.ruleEventAction.PeripheralConf.siren_type = value ? "1" : "0";
                    this.RefreshUI(nameof(Repeat));
                }
            }
        }

        /// <summary>
        /// The three siren timing fields are stored as text. Text that does not parse reads as 0.
        /// </summary>
        public int ContinuousDelay
        {
            get => int.TryParse(this.ruleEventAction?.PeripheralConf.siren_delay, out int value) ? value : 0;
            set
            {
                if (this.ruleEventAction != null)
                {
                    this.ruleEventAction.PeripheralConf.siren_delay = value.ToString();
                }
            }
        }

        public int RepeatCount
        {
            get => int.TryParse(this.ruleEventAction?.PeripheralConf.siren_repeat_count, out int value) ? value : 0;
            set
            {
                if (this.ruleEventAction != null)
                {
                    this.ruleEventAction.PeripheralConf.siren_repeat_count = value.ToString();
                }
            }
        }
        
        public int RepeatDelay
        {
            get => int.TryParse(this.ruleEventAction?.PeripheralConf.siren_repeat_delay, out int value) ? value : 0;
            set
            {
                if (this.ruleEventAction != null)
                {
                    this.ruleEventAction.PeripheralConf.siren_repeat_delay = value.ToString();
                }
            }
        }
        
        /// <summary>
        /// Fetches the camera's face profile groups and opens a picker preset with the current
        /// selection. On OK the result is written back to the event action. It is async void, so
        /// exceptions are not returned to OnSelectProfileGroups.
        /// </summary>
        private async void SelectProfileGroups()
        {
            if (this.serverService != null && this.ruleEventAction != null)
            {
                this.ShowBusy(VigilLocalization.GetString("IDS_PLEASE_WAIT", "Please Wait", false, true), null);
                var vcaFaceProfileGroups = await this.serverService.GetVCAFaceProfileGroups(this.camIp, this.camUsername, this.camPassword, this.camChannel);
                this.CloseBusy();
                // A null result means the fetch failed. The user is told and the stored group list
                // stays as it was.
                if (vcaFaceProfileGroups == null)
                {
                    await this.Prompt(VigilLocalization.GetString("IDS_FAILED_TO_LOAD_PROFILE_GROUPS", "Failed to load profile groups."), null, VigilMessageBox.Icon.Error, VigilMessageBox.Buttons.OK);
                    return;
                }

                var selectedIDs = new List<int>();
                // TriggerFaceGroup is a comma-separated ID list, and parts that are not integers
                // are skipped. For example, "3,x,5" preselects 3 and 5.
                var existingIDs = this.ruleEventAction.TriggerFaceGroup.Split(',');
                for (int i = 0; i < existingIDs.Length; ++i)
                {
                    if (int.TryParse(existingIDs[i], out var id))
                    {
                        selectedIDs.Add(id);
                    }
                }
                SelectVCAFaceProfileGroupsWindowViewModel windowVM = new SelectVCAFaceProfileGroupsWindowViewModel(vcaFaceProfileGroups, selectedIDs);
                await this.ShowDialog(windowVM);
                if (windowVM.OK)
                {
                    var idStrings = new List<string>();
                    foreach (int id in windowVM.SelectedIDs)
                    {
                        idStrings.Add(id.ToString());
                    }
                    // The chosen IDs are joined back with commas, so [3, 5] becomes "3,5". The
                    // same string is copied to the selected face item, so a later reselection of
                    // that item writes the new list again.
                    this.ruleEventAction.TriggerFaceGroup = string.Join(',', idStrings);
                    if (this.selectedFaceDetectionItem != null)
                    {
                        this.selectedFaceDetectionItem.FaceGroupID = this.ruleEventAction.TriggerFaceGroup;
                    }
                }
            }
        }
        
        /// <summary>
        /// Zone editing in server mode sets ZoneEditMode and leaves observable null, so SetupZone's
        /// zone pickers fall back to their empty entries. The untouched original is passed to
        /// SetupZone so that OtherZones can exclude it by reference.
        /// </summary>
        public void InitVCAServerZone(bool newZone, VCAZone zone, VCACapabilties vcaCaps)
        {
            this.VCAServerMode = true;
            this.ZoneEditMode = true;
            if (newZone)
            {
                this.Title = VigilLocalization.GetString("IDS_ADD_ZONE", "Add Zone");
            }
            else
            {
                this.Title = VigilLocalization.GetString("IDS_EDIT_ZONE", "Edit Zone");
            }
            this.zone = zone.Clone();
            this.SetupZone(vcaCaps, zone, zone.channel, false);
            this.InitVideo();
        }

        public void InitVCAServerRule(bool newRule, VCAObservable observable, long observableId, VCACapabilties vcaCaps)
        {
            this.VCAServerMode = true;
            // Counter and Occupancy both count, and everything but Counter is a rule, so Occupancy
            // turns on both modes.
            this.CounterEditMode = observable.typename == "vca.observable.Counter" || observable.typename == "vca.observable.Occupancy";
            this.RuleEditMode = observable.typename != "vca.observable.Counter";
            this.Title = VigilLocalization.GetString(newRule ? "IDS_VA_ADD_RULE" : "IDS_VA_EDIT_RULE", newRule ? "Add Rule" : "Edit Rule");

            // The observable must be set before the Setup calls, because each reads it to
            // preselect entries. SetupObjectTracker, for instance, uses its channel to find the
            // tracking engine.
            this.observable = observable.Clone();
            this.SetupZone(vcaCaps, null, observable.channel, observable.typename == "vca.observable.ZoneColour");
            this.SetupObjectTracker(vcaCaps);
            this.SetupCounter(vcaCaps, observable.channel, observableId);
            this.SetupOtherObservables(vcaCaps, observable, observable.channel);
            this.SetupState();
            this.SetupSources(vcaCaps);
            this.SetupAccessoryFilters();
            this.InitVideo();
        }

        /// <summary>
        /// Any of the camera objects may be null and each is cloned when present. vcaEventCaps is
        /// stored before SetupEventActions, SetupColorLED and SetupSound run, because they read it.
        /// SetupFace runs last so that ruleEventAction is already available.
        /// </summary>
        public void InitVCACameraRule(bool newRule, VCAZone? zone, VCAObservable? observable, VCAObservable? observableFilter, VCAObservable? observableSourceFilter, VCARuleEventAction? ruleEventAction, VCACapabilties vcaCaps, VCAEventActionCaps vcaEventCaps)
        {
            this.VCAServerMode = false;
            this.RuleEditMode = true;
            this.Title = VigilLocalization.GetString(newRule ? "IDS_VA_ADD_RULE" : "IDS_VA_EDIT_RULE", newRule ? "Add Rule" : "Edit Rule");
            this.zone = zone?.Clone();
            this.observable = observable?.Clone();
            this.observableFilter = observableFilter?.Clone();
            this.observableSourceFilter = observableSourceFilter?.Clone();
            this.ruleEventAction = ruleEventAction?.Clone();
            this.vcaEventCaps = vcaEventCaps;

            // Without an observable, channel 0 is used to list zones.
            this.SetupZone(vcaCaps, zone, observable?.channel ?? 0, false);
            this.SetupSchedule(vcaCaps);
            this.SetupEventActions();
            this.SetupColorLED();
            this.SetupSound();
            this.SetupObjectTracker(vcaCaps);
            this.SetupFace(vcaCaps);
            this.InitVideo();
        }

        /// <summary>
        /// Camera counters have no zone, schedule or face options. SetupCounter is given channel 0
        /// and observable ID -1, so no candidate observable is excluded as the counter itself.
        /// </summary>
        public void InitVCACameraCounter(bool newCounter, VCAObservable observable, VCARuleEventAction? ruleEventAction, VCACapabilties vcaCaps, VCAEventActionCaps vcaEventCaps)
        {
            this.VCAServerMode = false;
            this.CounterEditMode = true;
            this.Title = VigilLocalization.GetString(newCounter ? "IDS_ADD_COUNTER" : "IDS_EDIT_COUNTER",newCounter ? "Add Counter" : "Edit Counter");
            this.observable = observable.Clone();
            this.ruleEventAction = ruleEventAction?.Clone();
            this.vcaEventCaps = vcaEventCaps;

            this.SetupCounter(vcaCaps, 0, -1);
            this.SetupEventActions();
            this.InitVideo();
        }
        
        /// <summary>
        /// Each call adds another handler that turns video off when the window closes.
        /// </summary>
        private void InitVideo()
        {
            this.Closing += (s,e) =>
            {
                this.VideoEnabled = false;
            };
        }

        /// <summary>
        /// Finds the tracking engine, sets the tracker flags and loads the list of filter names
        /// VCAUtil allows for that engine. Camera mode prefers the engine config and falls back to
        /// the first channel's engine.
        /// </summary>
        private void SetupObjectTracker(VCACapabilties caps)
        {
            string engine = "";
            if (this.VCAServerMode)
            {
                if (caps.channels.TryGetValue(this.observable?.channel ?? 0, out var channel))
                {
                    engine = channel.tracking_engine;
                    this.ObjectTrackerMode = engine == "object_tracker";
                    this.DLObjectTrackerMode = engine == "dl_object_tracker";
                    this.PersonTrackerMode = engine == "dl_person_tracker";
                    this.SkeletonTrackerMode = engine == "dl_skeleton_tracker";
                    this.FisheyeTrackerMode = engine == "dl_fisheye_tracker";
                    this.ThermalTrackerMode = engine == "dl_thermal_tracker";
                    this.HandObjectTrackerMode = engine == "hand_object";
                }
            }
            else
            {
                engine = caps.engineConfig?.tracking_engine ?? "";
                if (string.IsNullOrEmpty(engine) && caps.channels.Count > 0)
                {
                    engine = caps.channels.First().Value.tracking_engine;
                }
                this.DLObjectTrackerMode = engine == "dl_object_tracker";
                this.DLFaceRecognitionMode = engine == "dl_face_recognition";

                // Without the DL object tracker, the camera filter observable's filters are
                // replaced by a single entry: "head" under face recognition and "person"
                // otherwise. This also satisfies ValidateSettings' rule of at least one filter.
                if (!this.DLObjectTrackerMode && this.observableFilter != null)
                {
                    this.observableFilter.filters.Clear();
                    if (this.DLFaceRecognitionMode)
                    {
                        this.HeadFilter = true;
                    } 
                    else
                    {
                        this.PersonFilter = true;
                    }
                }
            }
            this.availableObjectFilters = VCAUtil.GetAvailableObjectFilters(engine, this.VCAServerMode);
        }

        /// <summary>
        /// Face options exist only for camera rules with face detection support, and not for
        /// Disappear or Line_Counter.
        /// </summary>
        private void SetupFace(VCACapabilties vcaCaps)
        {
            bool faceAvail = !this.VCAServerMode && this.RuleEditMode && VCAUtil.FaceDetectionSupported(vcaCaps) && 
                this.observable?.typename != "vca.observable.Disappear" && this.observable?.typename != "vca.observable.Line_Counter";
            this.FaceFilterAvailable = faceAvail;
            
            this.faceDetectionItems.Clear();
            this.faceDetectionItems.Add(new FaceDetectionItem()
            {
                Name = VigilLocalization.GetString("IDS_DISABLED", "Disabled"),
                FaceGroupID = "0"
            });
            this.faceDetectionItems.Add(new FaceDetectionItem()
            {
                Name = VigilLocalization.GetString("IDS_ALL_DETECTED_FACES", "All Detected Faces"),
                Enabled = true,
                FaceGroupID = "0"
            });
            this.faceDetectionItems.Add(new FaceDetectionItem()
            {
                Name = VigilLocalization.GetString("IDS_UNREGISTERED_FACES_ONLY", "Unregistered Faces Only"),
                Enabled = true,
                FaceGroupID = "-1"
            });
            this.faceDetectionItems.Add(new FaceDetectionItem()
            {
                Name = VigilLocalization.GetString("IDS_ALL_REGISTERED_FACES", "All Registered Faces"),
                Enabled = true,
                FaceGroupID = "-2"
            });
            this.faceDetectionItems.Add(new FaceDetectionItem()
            {
                Name = VigilLocalization.GetString("IDS_SPECIFIC_PROFILE_GROUPS", "Specific Profile Groups"),
                Enabled = true,
                FaceGroupID = this.ruleEventAction?.TriggerFaceGroup ?? ""
            });
            // The item is matched on both the enabled flag and the group ID. When no item matches,
            // or the event action is null, the last item is chosen. That item's group ID is the
            // current list, so any enabled group list ends up there.
            var selectedItem = this.faceDetectionItems.FirstOrDefault(i => i.Enabled == this.ruleEventAction?.TriggerFace && i.FaceGroupID == this.ruleEventAction.TriggerFaceGroup);
            if (selectedItem == null)
            {
                selectedItem = this.faceDetectionItems.Last();
            }
            // Assigned through the property, so the chosen item's Enabled and FaceGroupID are
            // written back into the event action.
            this.SelectedFaceDetectionItem = selectedItem;
            if (this.ruleEventAction != null)
            {
                this.ruleEventAction.IsFaceLicense = VCAUtil.FaceDetectionSupported(vcaCaps);
            }
        }

        /// <summary>
        /// An entry in a counter's input lists. Calling OnRemove raises Remove, which the Add*Input
        /// methods wire to the handler that removes the item from both its list and the observable.
        /// </summary>
        public class InputItem
        {
            public long ID { get; set; }
            public string Name { get; set; } = "";
            public bool IsPolygon { get; set; }
            public event EventHandler? Remove;
            public void OnRemove()
            {
                this.Remove?.Invoke(this, new EventArgs());
            }
        }

        /// <summary>
        /// Rebuilds the candidate inputs, then the chosen inputs and the operator list, from the
        /// stored counter. The edited observable itself (observableId) is skipped. Candidates must
        /// be on the same channel and, in camera mode, must raise actions.
        /// </summary>
        private void SetupCounter(VCACapabilties vcaCaps, long vcaChannel, long observableId)
        {
            availableInputItems.Clear();
            incrementItems.Clear();
            decrementItems.Clear();
            occupancyItems.Clear();
            resetItems.Clear();

            if (observable == null) { return; }

            foreach (var id in vcaCaps.observables.Keys)
            {
                if (id != observableId)
                {
                    var obs = vcaCaps.observables[id];
                    if (obs.channel == vcaChannel && (obs.triggers_action || this.VCAServerMode))
                    {
                        // In camera mode a SourceFilter and then an ObjectFilter are each
                        // unwrapped one level to the observable they filter. Its zone and name are
                        // used, but the item keeps the outer ID. For example, source filter 7 →
                        // object filter 5 → observable 3 in zone 2 gives an item with ID 7,
                        // observable 3's name and zone 2's shape. A missing input skips the
                        // candidate.
                        if (obs.typename == "vca.observable.SourceFilter" && !this.VCAServerMode)
                        {
                            if (!vcaCaps.observables.TryGetValue(obs.input, out var filterOb))
                            {
                                continue;
                            }
                            obs = filterOb;
                        }
                        if (obs.typename == "vca.observable.ObjectFilter" && !this.VCAServerMode)
                        {
                            if (!vcaCaps.observables.TryGetValue(obs.input, out var filterOb))
                            {
                                continue;
                            }
                            obs = filterOb;
                        }
                        // In camera mode only candidates in detection zones are kept; server mode
                        // keeps them all. IsPolygon is false when no zone is found.
                        vcaCaps.zones.TryGetValue(obs.zone, out var zone);
                        if (zone?.detection == true || this.VCAServerMode)
                        {
                            availableInputItems.Add(new InputItem()
                            {
                                ID = id,
                                Name = obs.name,
                                IsPolygon = zone?.polygon ?? false
                            });
                        }
                    }
                }
            }
            
            // The loops iterate over copies because the Add*Input methods may append to the same
            // list they are reading. IDs with no candidate stay in the observable but get no list
            // item.
            foreach (var id in new List<long>(observable.increment_inputs))
            {
                AddIncrementInput(id);
            }

            foreach (var id in new List<long>(observable.decrement_inputs))
            {
                AddDecrementInput(id);
            }

            foreach (var id in new List<long>(observable.occupancy_inputs))
            {
                AddOccupancyInput(id);
            }

            foreach (var id in new List<long>(observable.reset_inputs))
            {
                AddResetInput(id);
            }

            //SetupCounterValues
            this.triggerCounterValueItems.Clear();
            // The operator choices are rebuilt in a fixed order. The selected item is set through
            // the field, so setup does not write threshold_operator back; a stored operator not in
            // this list leaves nothing selected.
            this.triggerCounterValueItems.Add(new CounterValueItem()
            {
                Operator = "none"
            });
            this.triggerCounterValueItems.Add(new CounterValueItem()
            {
                Operator = ">="
            });
            this.triggerCounterValueItems.Add(new CounterValueItem()
            {
                Operator = ">"
            });
            this.triggerCounterValueItems.Add(new CounterValueItem()
            {
                Operator = "=="
            });
            this.triggerCounterValueItems.Add(new CounterValueItem()
            {
                Operator = "<="
            });
            this.triggerCounterValueItems.Add(new CounterValueItem()
            {
                Operator = "<"
            });
            
            this.selectedTriggerCounterValueItem = this.triggerCounterValueItems.FirstOrDefault(i => i.Operator == observable?.threshold_operator);
        }

        /// <summary>
        /// Adds a list item only if the input is a known candidate and not already in the list. The
        /// ID is also added to the counter's increment_inputs if missing, so repeated calls change
        /// nothing. The Decrement, Occupancy and Reset variants below follow the same rules for
        /// their own lists.
        /// </summary>
        public void AddIncrementInput(long input)
        {
            var inputItem = this.availableInputItems.FirstOrDefault(i => i.ID == input);
            if (inputItem != null)
            {
                if (!this.incrementItems.Any(i => i.ID == input))
                {
                    var item = new InputItem()
                    {
                        ID = input,
                        Name = inputItem.Name
                    };
                    item.Remove += IncrementItem_Remove;
                    this.incrementItems.Add(item);
                }
                if ((this.observable?.increment_inputs.Contains(input) ?? false) == false)
                {
                    this.observable?.increment_inputs.Add(input);
                }
            }
        }

        public void AddDecrementInput(long input)
        {
            var inputItem = this.availableInputItems.FirstOrDefault(i => i.ID == input);
            if (inputItem != null)
            {
                if (!this.decrementItems.Any(i => i.ID == input))
                {
                    var item = new InputItem()
                    {
                        ID = input,
                        Name = inputItem.Name
                    };
                    item.Remove += DecrementItem_Remove;
                    this.decrementItems.Add(item);
                }
                if ((this.observable?.decrement_inputs.Contains(input) ?? false) == false)
                {
                    this.observable?.decrement_inputs.Add(input);
                }
            }
        }

        public void AddOccupancyInput(long input)
        {
            var inputItem = this.availableInputItems.FirstOrDefault(i => i.ID == input);
            if (inputItem != null)
            {
                if (!this.occupancyItems.Any(i => i.ID == input))
                {
                    var item = new InputItem()
                    {
                        ID = input,
                        Name = inputItem.Name
                    };
                    item.Remove += OccupancyItem_Remove;
                    this.occupancyItems.Add(item);
                }
                if ((this.observable?.occupancy_inputs.Contains(input) ?? false) == false)
                {
                    this.observable?.occupancy_inputs.Add(input);
                }
            }
        }

        public void AddResetInput(long input)
        {
            var inputItem = this.availableInputItems.FirstOrDefault(i => i.ID == input);
            if (inputItem != null)
            {
                if (!this.resetItems.Any(i => i.ID == input))
                {
                    var item = new InputItem()
                    {
                        ID = input,
                        Name = inputItem.Name
                    };
                    item.Remove += ResetItem_Remove;
                    this.resetItems.Add(item);
                }
                if ((this.observable?.reset_inputs.Contains(input) ?? false) == false)
                {
                    this.observable?.reset_inputs.Add(input);
                }
            }
        }

        /// <summary>
        /// Raised by InputItem.OnRemove. The item leaves the list and its ID leaves
        /// increment_inputs, but only while an observable is set. The other *_Remove handlers work
        /// the same way on their own lists.
        /// </summary>
        private void IncrementItem_Remove(object? sender, EventArgs e)
        {
            if (sender is InputItem item)
            {
                if (this.observable != null)
                {
                    this.incrementItems.Remove(item);
                    this.observable.increment_inputs.Remove(item.ID);
                }
            }
        }

        private void DecrementItem_Remove(object? sender, EventArgs e)
        {
            if (sender is InputItem item)
            {
                if (this.observable != null)
                {
                    this.decrementItems.Remove(item);
                    this.observable.decrement_inputs.Remove(item.ID);
                }
            }
        }

        private void OccupancyItem_Remove(object? sender, EventArgs e)
        {
            if (sender is InputItem item)
            {
                if (this.observable != null)
                {
                    this.occupancyItems.Remove(item);
                    this.observable.occupancy_inputs.Remove(item.ID);
                }
            }
        }

        private void ResetItem_Remove(object? sender, EventArgs e)
        {
            if (sender is InputItem item)
            {
                if (this.observable != null)
                {
                    this.resetItems.Remove(item);
                    this.observable.reset_inputs.Remove(item.ID);
                }
            }
        }

        /// <summary>
        /// Builds the template, zone and zone-type pickers for one channel. maskOnly, used for
        /// ZoneColour, lists only mask zones, from any channel. Without it, the list holds the
        /// channel's zones plus mask zones from other channels.
        /// </summary>
        private void SetupZone(VCACapabilties vcaCaps, VCAZone? originalZone, int vcaChannel, bool maskOnly)
        {
            this.OtherZones = vcaCaps.zones.Values.Where(z => z.channel == vcaChannel && !ReferenceEquals(z, originalZone));

            zoneInitItems.Clear();
            zoneInitItems.Add(new ZoneItem());
            // Templates must have the same shape as the edited zone. When zone is null every
            // comparison is false, so only the empty entry remains.
            foreach (var z in this.OtherZones.Where(i => i.polygon == this.zone?.polygon))
            {
                this.zoneInitItems.Add(new ZoneItem()
                {
                    Zone = z
                });
            }
            this.selectedZoneInitItem = this.zoneInitItems.FirstOrDefault();
            
            this.zoneItems.Clear();
            this.zoneItems.Add(new ZoneItem());
            
            foreach (var id in vcaCaps.zones.Keys)
            {
                if ((vcaCaps.zones[id].channel == vcaChannel && !maskOnly) || vcaCaps.zones[id].mask == true)
                {
                    this.zoneItems.Add(new ZoneItem() 
                    { 
                        Zone = vcaCaps.zones[id], 
                        ID = id 
                    });
                }
            }
            // These selections go through the properties, so each writes its ID back to the
            // observable. A stored zone ID with no matching entry is replaced by the empty entry's
            // default ID.
            this.SelectedZoneItem = this.zoneItems.FirstOrDefault(z => z.ID == this.observable?.zone) ?? this.zoneItems.First();
            this.SelectedAttendantZoneItem = this.zoneItems.FirstOrDefault(z => z.ID == this.observable?.attendant_zone) ?? this.zoneItems.First();
            this.SelectedCustomerZoneItem = this.zoneItems.FirstOrDefault(z => z.ID == this.observable?.attendee_zone) ?? this.zoneItems.First();

            this.zoneTypeItems.Clear();
            this.zoneTypeItems.Add(new ZoneTypeItem()
            {
                Name = "Detection",
                IsPolygon = true,
                IsDetection = true
            });
            this.zoneTypeItems.Add(new ZoneTypeItem()
            {
                Name = "Non-Detection",
                IsPolygon = true
            });
            this.zoneTypeItems.Add(new ZoneTypeItem()
            {
                Name = "Line",
                IsDetection = true
            });
            // Assigned through the property, so the zone's flags are written back and its points
            // may be rebuilt. When zone is null no type matches and the setter does nothing.
            this.SelectedZoneTypeItem = this.zoneTypeItems.FirstOrDefault(i => i.IsPolygon == this.zone?.polygon && i.IsDetection == this.zone?.detection);
        }

        /// <summary>
        /// Candidate inputs are every other observable on the channel, excluding the original by
        /// reference. The three selections are set through their fields, so setup never writes
        /// input, inputa or inputb.
        /// </summary>
        private void SetupOtherObservables(VCACapabilties vcaCaps, VCAObservable originalObs, int vcaChannel)
        {
            this.otherObservableItems.Clear();

            this.otherObservableItems.Add(new ObservableItem());
            foreach (var id in vcaCaps.observables.Keys)
            {
                if (vcaCaps.observables[id].channel == vcaChannel && !ReferenceEquals(vcaCaps.observables[id], originalObs))
                {
                    this.otherObservableItems.Add(new ObservableItem()
                    { 
                        Observable = vcaCaps.observables[id], 
                        ID = id 
                    });
                }
            }
            this.selectedInputItem = this.otherObservableItems.FirstOrDefault(i => i.ID == this.observable?.input) ?? this.otherObservableItems.First();
            this.selectedInputAItem = this.otherObservableItems.FirstOrDefault(i => i.ID == this.observable?.inputa) ?? this.otherObservableItems.First();
            this.selectedInputBItem = this.otherObservableItems.FirstOrDefault(i => i.ID == this.observable?.inputb) ?? this.otherObservableItems.First();
        }

        /// <summary>
        /// The state list is filled only once per view model, so a second call keeps the first
        /// call's choices. An unmatched stored state selects the first entry without writing it
        /// back.
        /// </summary>
        private void SetupState()
        {
            if (this.stateItems.Count > 0) { return; }
            if (this.observable?.typename == "vca.observable.StationaryFilter")
            {
                this.stateItems.Add(new ComboItem()
                {
                    Name = "Stationary",
                    ID = "stationary"
                });
                this.stateItems.Add(new ComboItem()
                {
                    Name = "Moving",
                    ID = "moving"
                });
            }
            else
            {
                this.stateItems.Add(new ComboItem()
                {
                    Name = "Present",
                    ID = "present"
                });
                this.stateItems.Add(new ComboItem()
                {
                    Name = "Absent",
                    ID = "absent"
                });
            }
            this.selectedStateItem = this.stateItems.FirstOrDefault(i => i.ID == this.observable?.state?.ToString()) ?? this.stateItems.First();
        }

        /// <summary>
        /// Sources are Schedule and Http observables on any channel, after an empty entry with ID
        /// 0xFFFFFFFF. The selection is set through the field, so setup writes nothing.
        /// </summary>
        private void SetupSources(VCACapabilties caps)
        {
            this.sourceItems.Clear();
            this.sourceItems.Add(new ObservableItem(){ID = 0xFFFFFFFF});
            foreach (var id in caps.observables.Keys)
            {
                if (caps.observables[id].typename == "vca.observable.Schedule" || caps.observables[id].typename == "vca.observable.Http")
                {
                    this.sourceItems.Add(new ObservableItem()
                    { 
                        Observable = caps.observables[id], 
                        ID = id 
                    });
                }
            }
            this.selectedSourceItem = this.sourceItems.FirstOrDefault(i => i.ID == this.observable?.source) ?? this.sourceItems.First();
        }

        /// <summary>
        /// Offers three fixed accessory filter IDs. A stored filter that matches none of them shows
        /// the first entry without changing observable.filter.
        /// </summary>
        private void SetupAccessoryFilters()
        {
            this.accessoryFilterItems.Clear();
            this.accessoryFilterItems.Add(new ComboItem()
            {
                Name = "Face Covering",
                ID = "face_covering"
            });
            this.accessoryFilterItems.Add(new ComboItem()
            {
                Name = "Hard Hat",
                ID = "hard_hat"
            });
            this.accessoryFilterItems.Add(new ComboItem()
            {
                Name = "High Vis Vest",
                ID = "high_vis_vest"
            });
            this.selectedAccessoryFilterItem = this.accessoryFilterItems.FirstOrDefault(i => i.ID == this.observable?.filter) ?? this.accessoryFilterItems.First();
        }

        /// <summary>
        /// The empty entry has ID -1, which SelectedScheduleItem treats as "no schedule". A camera
        /// rule with a source filter preselects the schedule that the filter's source points at.
        /// </summary>
        private void SetupSchedule(VCACapabilties vcaCaps)
        {
            this.scheduleItems.Clear();
            this.scheduleItems.Add(new ScheduleItem());
            foreach (var id in vcaCaps.observables.Keys)
            {
                if (vcaCaps.observables[id].typename == "vca.observable.Schedule")
                {
                    this.scheduleItems.Add(new ScheduleItem()
                    { 
                        ID = id, 
                        Name = vcaCaps.observables[id].name ?? "" 
                    });
                }
            }
            this.selectedScheduleItem = this.scheduleItems.FirstOrDefault(s => s.ID == this.observableSourceFilter?.source) ?? this.scheduleItems.First();
        }

        /// <summary>
        /// Text pair for combo boxes: ID is the value stored in the model, and Name is shown
        /// through ToString.
        /// </summary>
        public class ComboItem
        {
            public string Name { get; set; } = "";
            public string ID { get; set; } = "";
            public override string ToString()
            {
                return this.Name;
            }
        }

        public class EventActionItem
        {
            public string Name { get; set; } = "";
            public long ID { get; set; }
            public override string ToString()
            {
                return this.Name;
            }
        }

        /// <summary>
        /// With no event capabilities the list stays empty. Otherwise "None" with ID -1 comes
        /// first. An unmatched ActionRuleID leaves nothing selected.
        /// </summary>
        private void SetupEventActions()
        {
            this.eventActionItems.Clear();
            if (this.vcaEventCaps == null) { return; }

            this.eventActionItems.Add(new EventActionItem()
            { 
                Name = VigilLocalization.GetString("IDS_NONE", "None"),
                ID = -1 
            });
            foreach (var id in this.vcaEventCaps.AvailableActions.Keys)
            {
                this.eventActionItems.Add(new EventActionItem()
                { 
                    Name = this.vcaEventCaps.AvailableActions[id], 
                    ID = id 
                });
            }
            this.selectedEventActionItem = this.eventActionItems.FirstOrDefault(i => i.ID == this.ruleEventAction?.ActionRuleID);
        }

        /// <summary>
        /// Rebuilds the actions allowed for the current LED colour. Only actions with a name in the
        /// capabilities are listed. If the stored led_action is no longer offered, the first
        /// offered action is stored. A colour with no entry in the map leaves the list empty and
        /// led_action unchanged.
        /// </summary>
        private void UpdateColorLEDActionItems()
        {
            this.colorLEDActionItems.Clear();
            if (this.ruleEventAction != null && this.vcaEventCaps != null && 
                this.vcaEventCaps.AvailableColorLEDCaps.ColorActions.TryGetValue(this.ruleEventAction.PeripheralConf.led, out var actions))
            {
                foreach (var colorActionId in actions)
                {
                    if (this.vcaEventCaps.AvailableColorLEDCaps.Actions.TryGetValue(colorActionId, out var action))
                    {
                        this.colorLEDActionItems.Add(new ColorLEDActionItem()
                        {
                            Name = action,
                            ID = colorActionId
                        });
                    }
                }
                if (this.colorLEDActionItems.Count > 0 && !this.colorLEDActionItems.Any(i => i.ID == this.ruleEventAction.PeripheralConf.led_action))
                {
                    this.ruleEventAction.PeripheralConf.led_action = this.colorLEDActionItems[0].ID;
                }
            }
            this.RefreshUI(nameof(ColorLEDActionsAvailable));
            this.RefreshUI(nameof(SelectedColorLEDActionItem));
        }
        
        /// <summary>
        /// Lists every LED colour the capabilities report, then loads the actions for the colour
        /// already stored.
        /// </summary>
        private void SetupColorLED()
        {
            this.colorLEDColorItems.Clear();
            if (this.vcaEventCaps == null) { return; }
            
            foreach (var color in this.vcaEventCaps.AvailableColorLEDCaps.Colors.Keys)
            {
                this.colorLEDColorItems.Add(new ColorLEDColorItem()
                {
                    Name = this.vcaEventCaps.AvailableColorLEDCaps.Colors[color],
                    ID = color
                });
            }
            this.UpdateColorLEDActionItems();
        }

        /// <summary>
        /// "Default" has an empty ID and "User Sound" uses its own name as ID; UpdateSirenType
        /// gives each its own siren code. Both are listed even without event capabilities, and any
        /// file names from the capabilities follow them.
        /// </summary>
        private void SetupSound()
        {
            this.wavFileItems.Clear();
            this.wavFileItems.Add(new WAVFileItem()
            { 
                Name = "Default"
            });
            this.wavFileItems.Add(new WAVFileItem()
            {
                Name = "User Sound",
                ID = "User Sound",
            });
            if (this.vcaEventCaps == null) { return; }

            foreach (var wav in this.vcaEventCaps.WAVFiles)
            {
                this.wavFileItems.Add(new WAVFileItem()
                { 
                    Name = wav,
                    ID = wav
                });
            }
        }

        public class ColorLEDColorItem : ComboItem
        {
        }

        public class ColorLEDActionItem : ComboItem
        {
        }

        public class WAVFileItem : ComboItem
        {
        }

        /// <summary>
        /// The default ID 0xFFFFFFFF is the one stored when the empty "None" entry is chosen in
        /// SelectedZoneItem and the other zone pickers.
        /// </summary>
        public class ZoneItem
        {
            public long ID { get; set; } = 0xFFFFFFFF;
            public VCAZone? Zone { get; set; }
            public override string ToString()
            {
                return this.Zone == null ? VigilLocalization.GetString("IDS_NONE", "None") : this.Zone.name;
            }
        }

        /// <summary>
        /// ID -1 marks the empty entry; SelectedScheduleItem removes the source filter when an ID
        /// below 0 is chosen.
        /// </summary>
        public class ScheduleItem
        {
            public long ID { get; set; } = -1;
            public string Name { get; set; } = "";

            public override string ToString()
            {
                return string.IsNullOrEmpty(this.Name) ? VigilLocalization.GetString("IDS_NONE", "None") : this.Name;
            }
        }

        /// <summary>
        /// Each zone type is just the two flags copied into the zone by SelectedZoneTypeItem.
        /// </summary>
        public class ZoneTypeItem
        {
            public string Name { get; set; } = "";
            public bool IsPolygon { get; set; } = false;
            public bool IsDetection { get; set; } = false;

            public override string ToString()
            {
                return this.Name;
            }
        }

        /// <summary>
        /// With no Observable this shows "None". The empty input entry keeps ID 0, while the empty
        /// source entry is given 0xFFFFFFFF.
        /// </summary>
        public class ObservableItem
        {
            public long ID { get; set; }
            public VCAObservable? Observable { get; set; }
            public override string ToString()
            {
                return this.Observable?.name ?? VigilLocalization.GetString("IDS_NONE", "None");
            }
        }

        /// <summary>
        /// FaceGroupID holds the value written to TriggerFaceGroup: a fixed code for the first four
        /// entries, or the comma-separated group list for the last.
        /// </summary>
        public class FaceDetectionItem
        {
            public string Name { get; set; } = "";
            public bool Enabled { get; set; } = false;
            public string FaceGroupID { get; set; } = "";

            public override string ToString()
            {
                return this.Name;
            }
        }

        /// <summary>
        /// The operator string is stored in the model, and the view shows its lower-cased localized
        /// phrase. An operator not in the switch shows as an empty string.
        /// </summary>
        public class CounterValueItem
        {
            public string Operator { get; set; } = "";

            public override string ToString()
            {
                switch (this.Operator)
                {
                    case "none":
                        return VigilLocalization.GetString("IDS_VA_CHANGED", "changed").ToLower();
                    case ">=":
                        return VigilLocalization.GetString("IDS_GREATER_EQUAL", "greater than or equal").ToLower();
                    case ">":
                        return VigilLocalization.GetString("IDS_GREATER_THAN", "greater than").ToLower();
                    case "==":
                        return VigilLocalization.GetString("IDS_EQUAL", "equal").ToLower();
                    case "<=":
                        return VigilLocalization.GetString("IDS_LESS_EQUAL", "less than or equal").ToLower();
                    case "<":
                        return VigilLocalization.GetString("IDS_LESS_THAN", "less than").ToLower();
                }
                return "";
            }
        }

        public string Title { get; set; } = "";
        /// <summary>
        /// The caller reads the edited clones here after the window closes. Only OnOK sets OK, so a
        /// cancelled dialog leaves the caller's original objects as they were.
        /// </summary>
        public VCAZone? Zone => this.zone;
        public VCAObservable? Observable => this.observable;
        public VCAObservable? ObservableFilter => this.observableFilter;
        public VCAObservable? ObservableSourceFilter => this.observableSourceFilter;

        public VCARuleEventAction? RuleEventAction => this.ruleEventAction;

        public void OnZoneInit()
        {
            this.InitZonePoints();
        }
        
        /// <summary>
        /// Copies the selected template's points through Clone, or resets the zone's points when no
        /// template is selected. Does nothing when there is no zone.
        /// </summary>
        private void InitZonePoints()
        {
            if (this.zone == null) { return; }
            if (this.selectedZoneInitItem?.Zone != null)
            {
                this.zone.points = this.selectedZoneInitItem.Zone.Clone().points;
            }
            else
            {
                this.zone.ResetPoints();
            }
            this.RefreshUI(nameof(ZonePoints));
        }

        /// <summary>
        /// Binding entry point for the async SelectProfileGroups.
        /// </summary>
        public void OnSelectProfileGroups()
        {
            this.SelectProfileGroups();
        }

        /// <summary>
        /// Sets the count to 0 through CounterValue so that the view refreshes.
        /// </summary>
        public void OnResetCounter()
        {
            this.CounterValue = 0;
        }

        /// <summary>
        /// Closes with OK set only after validation passes. A failed check shows its prompt and
        /// leaves the dialog open.
        /// </summary>
        public async void OnOK()
        {
            if (await this.ValidateSettings())
            {
                this.OK = true;
                this.Close();
            }
        }

        public void OnCancel()
        {
            this.Close();
        }

        /// <summary>
        /// Returns false at the first failed check, after its prompt; changes made before that
        /// point, such as trimmed names, are kept. Zone editing checks only the name. Otherwise
        /// names, filters and trigger timing are checked, and the names and action flags are then
        /// copied into each edited observable.
        /// </summary>
        private async Task<bool> ValidateSettings()
        {
            if (this.ZoneEditMode)
            {
                // Trimming is written back through the setter, so "  ab " becomes "ab" and then
                // fails the 3-character minimum.
                this.ZoneName = this.ZoneName.Trim();
                if (this.ZoneName.Length < 3)
                {
                    await this.Prompt(VigilLocalization.GetString("IDS_ENTER_NAME_AT_LEAST_X_CHARS", "Please enter a name of at least [XXX] characters.").Replace("[XXX]", "3"), null, VigilMessageBox.Icon.Warning, VigilMessageBox.Buttons.OK);
                    return false;
                }
            }
            else
            {
                // Counters are trimmed but have no minimum name length; rules need at least 3
                // characters.
                if (this.CounterEditMode)
                {
                    this.CounterName = this.CounterName.Trim();
                }
                else
                {
                    this.RuleName = this.RuleName.Trim();
                    if (this.RuleName.Length < 3)
                    {
                        await this.Prompt(VigilLocalization.GetString("IDS_ENTER_NAME_AT_LEAST_X_CHARS", "Please enter a name of at least [XXX] characters.").Replace("[XXX]", "3"), null, VigilMessageBox.Icon.Warning, VigilMessageBox.Buttons.OK);
                        return false;
                    }
                }
                
                // A camera rule that has a filter observable must keep at least one object filter
                // checked.
                if (this.observableFilter != null)
                {
                    if (this.observableFilter.filters.Count == 0)
                    {
                        await this.Prompt(VigilLocalization.GetString("IDS_CHECK_ONE_OBJECT_FILTER", "Please check at least one object filter."), null, VigilMessageBox.Icon.Warning, VigilMessageBox.Buttons.OK);
                        return false;
                    }
                }

                // Object-triggered TCP or HTTP events on a polygon need Begin or End timing, or
                // they would have no trigger point.
                if (this.TriggerAvailable && this.TriggeredByObject)
                {
                    if (!this.TriggeredAtBegin && !this.TriggeredAtEnd)
                    { 
                        await this.Prompt(VigilLocalization.GetString("IDS_CHECK_TRIGGER_OPTION_BEGIN_END", "Please check at least one trigger timing option (Begin, End)"), null, VigilMessageBox.Icon.Warning, VigilMessageBox.Buttons.OK);
                        return false;
                    }
                }

                //Update properties
                if (this.observableSourceFilter != null)
                {
                    // Every object in the chain takes the rule's name.
                    this.observableSourceFilter.name = this.RuleName;
                    if (!this.VCAServerMode)
                    {
                        // In camera mode exactly one link of the chain raises actions. The source
                        // filter does when it points at a schedule (source 0 or above). Otherwise
                        // the object filter does if present, and otherwise the observable does.
                        // For example, with schedule 12 chosen, only the source filter gets
                        // triggers_action true.
                        this.observableSourceFilter.triggers_action = this.observableSourceFilter.source >= 0;
                    }
                }
                if (this.observableFilter != null)
                {
                    this.observableFilter.name = this.RuleName;
                    if (!this.VCAServerMode)
                    {
                        // A missing source filter compares as not true, so the object filter takes
                        // over triggering.
                        this.observableFilter.triggers_action = this.observableSourceFilter?.triggers_action != true;
                    }
                }
                if (this.observable != null)
                {
                    this.observable.name = this.CounterEditMode ? this.CounterName : this.RuleName;
                    if (!this.VCAServerMode)
                    {
                        // The observable triggers only when neither filter does. A counter edit
                        // with no filters therefore always triggers in camera mode.
                        this.observable.triggers_action = (this.observableSourceFilter?.triggers_action != true) && (this.observableFilter?.triggers_action != true);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// The edited clones exposed through the public accessors above. Each Init method assigns
        /// them before any Setup method reads them.
        /// </summary>
        private VCAZone? zone;
        private VCAObservable? observable;
        private VCAObservable? observableFilter;
        private VCAObservable? observableSourceFilter;

        private VCARuleEventAction? ruleEventAction;

        private VCAEventActionCaps? vcaEventCaps;
    }
}
