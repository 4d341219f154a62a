/*
 * Holds one camera's analytics settings and reads or writes them in HKEY_LOCAL_MACHINE under the
 * key built from Camera. LoadSettings reads two masks, display and output flags, and tuning
 * values. The tuning values come either from individual registry values or, when Predefine is
 * nonzero, from a preset. It then loads rules from consecutive numbered keys and two regions.
 * SaveSettings writes every value, deletes the old rule and region keys, and rewrites the rules
 * and regions. Camera must be set before either call. SaveSettings needs LoadSettings to have run
 * first, since it dereferences the two regions created there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Vigil.PInvoke;
using Vigil.Utils;
using ZentaDex.Core.Utils;

namespace ZentaDex.Core.Analytics;

internal class VASettings
{
    /// <summary>
    /// Rules keyed by VARule.Key. A rule loaded with a key already present replaces the earlier
    /// one.
    /// </summary>
    private readonly Dictionary<string, VARule> m_colRules = new Dictionary<string, VARule>();

    /// <summary>
    /// One flag per mask cell, VA_TOTAL_MASKS long. It is stored in the registry as a string of 'T'
    /// and 'F' characters.
    /// </summary>
    private bool[] m_bMask = new bool[VideoAnalytics.VA_TOTAL_MASKS];

    private bool[] m_bObstacleMask = new bool[VideoAnalytics.VA_TOTAL_MASKS];

    /// <summary>
    /// Stored at region index 0 for the camera. It is null until LoadSettings runs.
    /// </summary>
    private VARegion m_oRgnPerspective;

    /// <summary>
    /// Created with AllowOverlap set and stored under its own detect-size key. It is null until
    /// LoadSettings runs.
    /// </summary>
    private VARegion m_oRgnDetectSize;

    /// <summary>
    /// Index used to build every registry key this class reads or writes.
    /// </summary>
    public int Camera { get; set; }

    public int Sensitivity { get; set; }

    public int Segmentation { get; set; }

    public int DetectionType { get; set; }

    public bool ShowTrace { get; set; }

    public bool ShowObjects { get; set; }

    public bool ShowDwell { get; set; }

    public bool ColoringObjects { get; set; }

    public int MissThreshold { get; set; }

    public int MatureTime { get; set; }

    /// <summary>
    /// 0 means the tuning values are read one by one from the registry. Any other value selects a
    /// preset filled in by VAGetPredefineValue.
    /// </summary>
    public int Predefine { get; set; }

    public int MaxAnalyzeFPS { get; set; }

    public int ObjectSizeThreshold { get; set; }

    public int LightChangeThreshold { get; set; }

    public bool RecountObject { get; set; }

    public bool StrictSizeCheck { get; set; }

    public bool StrictTraceCheck { get; set; }

    public bool SaveMeta { get; set; }

    public bool SaveTrace { get; set; }

    public bool GenerateHeatmap { get; set; }

    public int MetaInterval { get; set; }

    public int SensorHeight { get; set; }

    public int SensorHeightUnit { get; set; }

    public int KinectStreamType { get; set; }

    public bool KinectNearMode { get; set; }

    public bool KinectShowSkeleton { get; set; }

    public bool KinectHideStationeryObject { get; set; }

    public int KinectStationeryObjMaxDistance { get; set; }

    public int KinectStationeryObjDuration { get; set; }

    public VideoAnalytics.EnumVAKernelResolution KernelResolution { get; set; }

    public int SkeletonTrackingMode { get; set; }

    public Dictionary<string, VARule> Rules => m_colRules;

    /// <summary>
    /// Sets each entry to true only for a 'T' character and to false for any other character.
    /// Entries past the end of the string keep their old values, so an empty string changes
    /// nothing. For example, "TFT" sets entries 0 to 2 to true, false, true.
    /// </summary>
    private void StringToMask(string sStr, ref bool[] bMask)
    {
        for (int i = 0; i < Math.Min(sStr.Length, bMask.Length) && i < VideoAnalytics.VA_TOTAL_MASKS; i++)
        {
            bMask[i] = sStr.Substring(i, 1) == "T";
        }
    }

    public void LoadSettings()
    {
        // All per-camera values below are read from this one key, each with the fallback given as
        // the last argument.
        string sKey = VideoAnalytics.VAKey(Camera);
        StringToMask(RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, sKey, "Mask", ""), ref m_bMask);
        StringToMask(RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, sKey, "ObstacleMask", ""), ref m_bObstacleMask);
        ShowTrace = RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, sKey, "ShowTrace", false);
        ShowObjects = RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, sKey, "ShowObjects", true);
        ShowDwell = RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, sKey, "ShowDwell", false);
        ColoringObjects = RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, sKey, "ColoringObjects", false);
        DetectionType = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, sKey, "DetectionType", 1);
        SaveMeta = RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, sKey, "SaveMeta", true);
        SaveTrace = RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, sKey, "SaveTrace", true);
        GenerateHeatmap = RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, sKey, "GenerateHeatMap", false);
        // The stored integer is cast straight to the enum. It is 0 when the value is absent.
        KernelResolution = (VideoAnalytics.EnumVAKernelResolution)RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, sKey, "KernelResolution", 0);
        MetaInterval = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, sKey, "MetaInterval", 0);
        SensorHeight = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, sKey, "VASensorHeight", 290);
        SensorHeightUnit = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, sKey, "VASensorHeightUnit", 0);
        KinectStreamType = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, sKey, "VAKinectStreamType", 0);
        KinectNearMode = RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, sKey, "VAKinectNearMode", false);
        KinectShowSkeleton = RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, sKey, "KinectShowSkeleton", false);
        KinectHideStationeryObject = RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, sKey, "KinectHideStationeryObject", true);
        SkeletonTrackingMode = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, sKey, "VASkeletonTrackingMode", 0);
        KinectStationeryObjMaxDistance = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, sKey, "KinectStationeryObjectDist", 32000);
        KinectStationeryObjDuration = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, sKey, "KinectStationeryObjectSecs", 90);
        Predefine = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, sKey, "Predefine", 8);
        // With Predefine 0, the custom values are read from the registry. SaveSettings writes
        // these values whatever Predefine is, so after a save under a preset they hold the
        // preset's numbers.
        if (Predefine == 0)
        {
            Sensitivity = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, sKey, "Threshold", 12);
            Segmentation = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, sKey, "SegmentationMethod", 1);
            MatureTime = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, sKey, "MatureTime", 500);
            MissThreshold = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, sKey, "MissThresholdMS", 5000);
            ObjectSizeThreshold = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, sKey, "ObjectSizeThreshold", 50);
            LightChangeThreshold = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, sKey, "LightChangeThreshold", 50);
            MaxAnalyzeFPS = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, sKey, "MaxAnalyzeFPS", 10);
            RecountObject = RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, sKey, "RecountObject", true);
            StrictSizeCheck = RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, sKey, "StrictSizeCheck", false);
            StrictTraceCheck = RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, sKey, "StrictTraceCheck", false);
        }
        else
        {
            VideoAnalytics.VAPredefine stPredefine = default(VideoAnalytics.VAPredefine);
            // The preset struct is filled by reference. Its boolean fields are integers, and any
            // nonzero value counts as true.
            VideoAnalytics.VAGetPredefineValue(Predefine, ref stPredefine);
            Sensitivity = stPredefine.nSensitivity;
            Segmentation = stPredefine.nSegmenation;
            MatureTime = stPredefine.nMatureTime;
            MissThreshold = stPredefine.nMissThreshold;
            MaxAnalyzeFPS = stPredefine.nMaxAnalyzeFPS;
            LightChangeThreshold = stPredefine.nLightChangeThreshold;
            ObjectSizeThreshold = stPredefine.nObjectSizeThreshold;
            RecountObject = stPredefine.bRecountObjects != 0;
            StrictSizeCheck = stPredefine.bStrictSizeCheck != 0;
            StrictTraceCheck = stPredefine.bStrictTraceCheck != 0;
        }

        // Rules are read from index 0 upward. Loading stops at the first missing key, or at one
        // whose Type is absent (read as -1) or not positive.
        int num = 0;
        string text = VideoAnalytics.VARuleKeyAll(Camera, num);
        while (RegistryUtil.KeyExists(RegistryHive.LocalMachine, text) && RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, text, "Type", -1) > 0)
        {
            VARule vARule = new VARule();
            vARule.LoadSettings(text);
            m_colRules[vARule.Key] = vARule;
            num++;
            text = VideoAnalytics.VARuleKeyAll(Camera, num);
        }

        // Both regions are recreated on every load, replacing any earlier instances.
        m_oRgnPerspective = new VARegion();
        m_oRgnPerspective.LoadSettings(VideoAnalytics.VARegionKeyAll(Camera, 0));
        m_oRgnDetectSize = new VARegion
        {
            AllowOverlap = true
        };
        m_oRgnDetectSize.LoadSettings(VideoAnalytics.VADetectSizeKey(Camera));
    }

    /// <summary>
    /// Writes every setting under the camera key without flushing, then replaces the rule and
    /// region keys. Values are written whatever Predefine is set to.
    /// </summary>
    public void SaveSettings()
    {
        string key = VideoAnalytics.VAKey(Camera);
        RegistryUtil.WriteStringValue(RegistryHive.LocalMachine, key, "Mask", MaskToString(m_bMask), RegistryView.Default, bFlush: false);
        RegistryUtil.WriteStringValue(RegistryHive.LocalMachine, key, "ObstacleMask", MaskToString(m_bObstacleMask), RegistryView.Default, bFlush: false);
        RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, key, "Predefine", Predefine, RegistryView.Default, bFlush: false);
        RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, key, "Threshold", Sensitivity, RegistryView.Default, bFlush: false);
        // Boolean settings are stored as 1 or 0.
        RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, key, "ShowTrace", ShowTrace ? 1 : 0, RegistryView.Default, bFlush: false);
        RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, key, "ShowObjects", ShowObjects ? 1 : 0, RegistryView.Default, bFlush: false);
        RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, key, "ShowDwell", ShowDwell ? 1 : 0, RegistryView.Default, bFlush: false);
        RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, key, "ColoringObjects", ColoringObjects ? 1 : 0, RegistryView.Default, bFlush: false);
        RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, key, "KernelResolution", (int)KernelResolution, RegistryView.Default, bFlush: false);
        RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, key, "SaveMeta", SaveMeta ? 1 : 0, RegistryView.Default, bFlush: false);
        RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, key, "SaveTrace", SaveTrace ? 1 : 0, RegistryView.Default, bFlush: false);
        RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, key, "MetaInterval", MetaInterval, RegistryView.Default, bFlush: false);
        RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, key, "GenerateHeatMap", GenerateHeatmap ? 1 : 0, RegistryView.Default, bFlush: false);
        RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, key, "SegmentationMethod", Segmentation, RegistryView.Default, bFlush: false);
        RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, key, "DetectionType", DetectionType, RegistryView.Default, bFlush: false);
        RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, key, "MissThresholdMS", MissThreshold, RegistryView.Default, bFlush: false);
        RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, key, "MatureTime", MatureTime, RegistryView.Default, bFlush: false);
        RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, key, "MaxAnalyzeFPS", MaxAnalyzeFPS, RegistryView.Default, bFlush: false);
        RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, key, "LightChangeThreshold", LightChangeThreshold, RegistryView.Default, bFlush: false);
        RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, key, "ObjectSizeThreshold", ObjectSizeThreshold, RegistryView.Default, bFlush: false);
        RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, key, "RecountObject", RecountObject ? 1 : 0, RegistryView.Default, bFlush: false);
        RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, key, "StrictSizeCheck", StrictSizeCheck ? 1 : 0, RegistryView.Default, bFlush: false);
        RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, key, "StrictTraceCheck", StrictTraceCheck ? 1 : 0, RegistryView.Default, bFlush: false);
        RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, key, "VASensorHeight", SensorHeight, RegistryView.Default, bFlush: false);
        RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, key, "VASensorHeightUnit", SensorHeightUnit, RegistryView.Default, bFlush: false);
        RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, key, "VAKinectStreamType", KinectStreamType, RegistryView.Default, bFlush: false);
        RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, key, "VAKinectNearMode", KinectNearMode ? 1 : 0, RegistryView.Default, bFlush: false);
        RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, key, "KinectShowSkeleton", KinectShowSkeleton ? 1 : 0, RegistryView.Default, bFlush: false);
        RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, key, "KinectHideStationeryObject", KinectHideStationeryObject ? 1 : 0, RegistryView.Default, bFlush: false);
        RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, key, "VASkeletonTrackingMode", SkeletonTrackingMode, RegistryView.Default, bFlush: false);
        RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, key, "KinectStationeryObjectDist", KinectStationeryObjMaxDistance, RegistryView.Default, bFlush: false);
        RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, key, "KinectStationeryObjectSecs", KinectStationeryObjDuration, RegistryView.Default, bFlush: false);
        // Old keys are deleted first, so having fewer rules or regions than before leaves no stale
        // keys for the next load to pick up.
        ClearRules();
        ClearRegions();
        int num = 0;
        // Rules are written at consecutive indices in dictionary enumeration order. That matches
        // the load loop, which stops at the first gap.
        foreach (VARule value in m_colRules.Values)
        {
            value.SaveSetting(VideoAnalytics.VARuleKeyAll(Camera, num));
            num++;
        }

        // The perspective region goes back to index 0, which ClearRegions has just deleted.
        m_oRgnPerspective.SaveSetting(VideoAnalytics.VARegionKeyAll(Camera, 0));
        m_oRgnDetectSize.SaveSetting(VideoAnalytics.VADetectSizeKey(Camera));
    }

    /// <summary>
    /// Deletes the rule keys for indices 0 through 16, which is 17 keys.
    /// </summary>
    private void ClearRules()
    {
        for (int i = 0; i <= 16; i++)
        {
            RegistryUtil.DeleteKey(RegistryHive.LocalMachine, VideoAnalytics.VARuleKeyAll(Camera, i));
        }
    }

    /// <summary>
    /// Deletes the region keys for indices 0 through 10, which is 11 keys. SaveSettings rewrites
    /// only index 0.
    /// </summary>
    private void ClearRegions()
    {
        for (int i = 0; i <= 10; i++)
        {
            RegistryUtil.DeleteKey(RegistryHive.LocalMachine, VideoAnalytics.VARegionKeyAll(Camera, i));
        }
    }

    /// <summary>
    /// Inverse of StringToMask: one character per entry, 'T' for true and 'F' for false. For
    /// example, {true, false, true} gives "TFT".
    /// </summary>
    private string MaskToString(bool[] bMask)
    {
        string text = "";
        foreach (bool b in bMask)
        {
            text += ((!b) ? "F" : "T");
        }

        return text;
    }
}
