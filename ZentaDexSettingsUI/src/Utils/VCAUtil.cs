using System.Text.RegularExpressions;
using ZentaDex.Settings.Configuration;
using ZentaDex.Settings.Configuration.VCACore;
using ZentaDex.Settings.Support;

namespace ZentaDex.Settings.UI.Utils;

/// <summary>
/// Helpers for VCA analytics: "Vsx" ones for the VCA plugin of a camera, "Core" ones for a VCA
/// Core server. A camera rule is a zone, the observable on it, an optional ObjectFilter whose
/// input is that observable, and an optional SourceFilter whose input is the end of that chain.
/// </summary>
public static class VCAUtil
{
    private const string OBJECT_FILTER = "vca.observable.ObjectFilter";
    private const string SOURCE_FILTER = "vca.observable.SourceFilter";

    /// <summary>"vca.observable.DirectionalCrossing" gives "Directional Crossing".</summary>
    public static string CoreGetRuleTypeFriendlyName(string typename)
    {
        string name = typename.StartsWith("vca.observable.") ? typename["vca.observable.".Length..] : typename;
        return Regex.Replace(name.Replace('_', ' '), "(?<=[a-z])(?=[A-Z])", " ");
    }

    public static string CoreGetZoneTypeName(VCAZone zone)
    {
        if (!zone.polygon)
            return "Line";
        return zone.detection ? "Detection" : "Non-Detection";
    }

    /// <summary>The name a camera's add-rule menu gives a rule of this type and shape.</summary>
    public static string VsxGetRuleTypeFriendlyName(string ruleType, bool polygon, bool detection)
    {
        if (!detection)
            return "Non-detect Zone";
        return ruleType switch
        {
            "vca.observable.Presence" => polygon ? "Presence Polygon" : "Presence Line",
            "vca.observable.Line_Counter" => "Counting Line",
            _ => CoreGetRuleTypeFriendlyName(ruleType),
        };
    }

    public static string VsxGetRuleTypeFriendlyName(VCAZone zone, VCAObservable? observable)
        => VsxGetRuleTypeFriendlyName(observable?.typename ?? "", zone.polygon, zone.detection);

    public static string VsxGetRuleTypeFriendlyName(VCACapabilties caps, long zoneID)
    {
        if (!caps.zones.TryGetValue(zoneID, out var zone))
            return "";
        VsxGetRuleObservableIDs(caps, zoneID, out long? observableId, out _, out _);
        return VsxGetRuleTypeFriendlyName(zone, observableId != null ? caps.observables[(long)observableId] : null);
    }

    /// <summary>
    /// Finds the observables of the rule on zoneID (each null when absent); false when there is no
    /// such zone.
    /// </summary>
    public static bool VsxGetRuleObservableIDs(VCACapabilties caps, long zoneID, out long? observableId, out long? observableFilterId, out long? observableSourceFilterId)
    {
        observableId = FindObservable(caps, o => o.zone == zoneID && o.typename != OBJECT_FILTER && o.typename != SOURCE_FILTER);
        long? input = observableId;
        observableFilterId = input == null ? null : FindObservable(caps, o => o.typename == OBJECT_FILTER && o.input == input);
        input = observableFilterId ?? observableId;
        observableSourceFilterId = input == null ? null : FindObservable(caps, o => o.typename == SOURCE_FILTER && o.input == input);
        return caps.zones.ContainsKey(zoneID);
    }

    private static long? FindObservable(VCACapabilties caps, Func<VCAObservable, bool> match)
    {
        foreach (var pair in caps.observables)
            if (match(pair.Value))
                return pair.Key;
        return null;
    }

    /// <summary>The name of the action rule the observable triggers, or "-".</summary>
    public static string VsxGetObservableAction(long observableId, VCAEventActionCaps eventCaps)
    {
        if (eventCaps.RuleEventActions.TryGetValue(observableId, out var action) &&
            eventCaps.AvailableActions.TryGetValue(action.ActionRuleID, out var name))
            return name;
        return "-";
    }

    /// <summary>
    /// A copy of the observable's event action (a new one when it has none); null when the
    /// camera has no such observable.
    /// </summary>
    public static VCARuleEventAction? VsxGetObservableRuleEventAction(long observableId, VCAEventActionCaps eventCaps, VCACapabilties caps)
    {
        if (!caps.observables.ContainsKey(observableId))
            return null;
        var action = eventCaps.RuleEventActions.TryGetValue(observableId, out var a) ? a.Clone() : new VCARuleEventAction();
        action.IsFaceLicense = FaceDetectionSupported(caps);
        return action;
    }

    /// <summary>True when a licence that has not expired has a face feature.</summary>
    public static bool FaceDetectionSupported(VCACapabilties caps)
        => caps.licenses.vca.Values.Any(l => !l.expired && l.features.Any(f => f.Contains("face", StringComparison.OrdinalIgnoreCase)));

    /// <summary>The object classes a tracking engine reports, as the rule editor's filters name them.</summary>
    public static string[] GetAvailableObjectFilters(string engine, bool vcaServerMode)
    {
        return engine switch
        {
            "dl_object_tracker" => vcaServerMode
                ? ["person", "vehicle", "bicycle", "motorcycle", "car", "van", "bus", "truck", "forklift", "boat", "bag"]
                : ["person", "bicycle", "motorcycle", "car", "van", "bus", "truck", "forklift", "boat", "bag"],
            "dl_face_recognition" => ["head"],
            "hand_object" => ["hand", "object"],
            "dl_thermal_tracker" or "dl_fisheye_tracker" => ["person", "vehicle"],
            "object_tracker" or "" => ["Person", "Vehicle", "Clutter", "Group Of People"],
            _ => ["person"],
        };
    }

    /// <summary>Pose rules need the skeleton tracker; the other rules any licensed channel.</summary>
    public static bool CoreRuleAvailable(string ruleType, int license, string tracker)
    {
        if (license <= 0)
            return false;
        return ruleType switch
        {
            "vca.observable.HandsUp" or "vca.observable.Fall" or "vca.observable.AggressiveBehaviour" => tracker == "dl_skeleton_tracker",
            _ => true,
        };
    }

    /// <summary>The enabled VCA server channel that analyses camera cameraNumber (0-based), with its server.</summary>
    public static VigilVCAServerChannel? CoreGetVCAServerChannel(int cameraNumber, VigilConfigurationRoot settings, out VigilVCAServer? server)
    {
        foreach (var s in settings.VCACoreSettings.VCAServers.Where(s => s.Enabled))
        {
            var channel = s.Channels.FirstOrDefault(c => c.Enabled && c.VigilChannel == cameraNumber);
            if (channel != null)
            {
                server = s;
                return channel;
            }
        }
        server = null;
        return null;
    }

    public static bool CoreIsChannelConfigured(int cameraNumber, VigilConfigurationRoot settings)
        => CoreGetVCAServerChannel(cameraNumber, settings, out _) != null;
}
