/*
 * Declares value structs that carry motion-alarm, point-of-sale alarm and point-of-sale logging
 * settings, with their string fields marshaled as BSTRs. Each motion alarm struct nests a detector
 * settings struct and an alert settings struct. The Temp pair mirrors the motion pair and differs
 * only in the type of the motion mask field.
 */
using System.Runtime.InteropServices;

namespace ATLVIGILLib
{
    public struct MotionAlarmSettings
    {
        public int nVector;
        public int nVectorTimeout;
        [MarshalAs(UnmanagedType.BStr)] public string sVectorUICoords;
        public int nPostMotionTimer;

        public MotionDetectorSettings motionSettings;
        public AlarmAlertSettings alertSettings;
    };

    /// <summary>
    /// Holds the motion mask as a managed bool array, with no MarshalAs attribute on that field.
    /// </summary>
    public struct MotionDetectorSettings
    {
        // Motion Detection
        public bool[] arrMotionMask;
        public int nMotionTriggerBlocks;
        public int nMotionSensitivity;
    };

    public struct MotionAlarmSettingsTemp
    {
        public int nVector;
        public int nVectorTimeout;
        [MarshalAs(UnmanagedType.BStr)] public string sVectorUICoords;
        public int nPostMotionTimer;

        public MotionDetectorSettingsTemp motionSettings;
        public AlarmAlertSettings alertSettings;
    };

    /// <summary>
    /// Matches MotionDetectorSettings field for field, except that the mask is held as a Variant
    /// rather than a bool array.
    /// </summary>
    public struct MotionDetectorSettingsTemp
    {
        // Motion Detection
        public Vigil.PInvoke.Common.Variant arrMotionMask;
        public int nMotionTriggerBlocks;
        public int nMotionSensitivity;
    };

    /// <summary>
    /// Flag fields prefixed with b are declared as int rather than bool, as is bEnabled in
    /// PosLoggingSettings.
    /// </summary>
    public struct PosAlarmSettings
    {
        public int bEnabled;
        // Matching Item/Code
        public int bPosNoSale;
        public int bPosVoid;
        [MarshalAs(UnmanagedType.BStr)] public string sPosItems;    // item filters
        [MarshalAs(UnmanagedType.BStr)] public string sPosCodes;	// code filters
        public int nRelay;
        public int bRelayPulsed;

        // Matching value
        [MarshalAs(UnmanagedType.BStr)] public string sPosValue;
        [MarshalAs(UnmanagedType.BStr)] public string sPosValueMax;
        public int nPosCompare;
        public int nPostBuffer;
        public int eFilterMethod;	        // filter method
    };

    public struct PosLoggingSettings
    {
        public int bEnabled;
        [MarshalAs(UnmanagedType.BStr)] public string sPath;
    };
}
