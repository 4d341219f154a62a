/*
 * Declares the managed side of a native camera-control library: a capability struct, protocol,
 * result, enhancement and menu enums, the ICameraControl contract, and a static class of Cdecl
 * P/Invoke entry points into libvigilcameracontrol.so. Every native entry except
 * CCameraControlImpl__new takes a HandleRef to the object that __new created, so that pointer must
 * stay valid from creation until CCameraControlImpl__delete and must not be used after it.
 * Presets, patterns, sequences and aux commands cross as a single Variant, which can carry either
 * the number or the name that the interface's paired overloads take. Name lists come back as
 * Variants, and most command entries return a plain int that can be cast to EnumCCResult.
 */
using Vigil.PInvoke.Common;

namespace ATLCAMERACONTROLLib
{
    /// <summary>
    /// Returned by value from CCameraControlImpl__GetCameraControlCapabilities, so the marshaller
    /// lays the fields out in declaration order: 20 int fields, 80 bytes. Reordering, removing or
    /// retyping any field shifts every field after it. Each flag is a 4-byte int rather than bool
    /// so its size stays fixed; read it as zero versus nonzero.
    /// </summary>
    public struct CameraControlCapability
    {
        public int bPushButtonMode;
        public int bSupportAuxCmd;
        public int bIsDigitalPTZ;
        public int bHasMatrixCam;
        public int bSupportPattern;
        public int bSupportTours;
        public int bSupportEnhancement;
        public int bSupportMenu;
        public int bSupportZoom;
        public int bSupportFocus;
        public int bSupportIris;
        public int bSupportPresets;
        public int bSupportPanTilt;
        public int bAbsoluteSliders;
        public int bHasControlPad;
        public int b3DPTZ;
        /// <summary>
        /// bReserve2 through bReserve5 count toward the 80 bytes; dropping them shrinks the struct,
        /// and the returned data no longer fits it.
        /// </summary>
        public int bReserve2;
        public int bReserve3;
        public int bReserve4;
        public int bReserve5;
    };

    /// <summary>
    /// Values 0 to 56 number the native protocols in order, and eLastProtocol = 57 sits one past
    /// the last of them, so it equals their count. CCameraControlImpl__GetCameraType returns a
    /// plain int; a number with no member here still casts without error but prints as a bare
    /// number.
    /// </summary>
    public enum EnumCameraType : int
    {
        eUnknownProtocol = 0,
        ePelcoDProtocol = 1,
        eDynaColorProtocol = 2,
        ePelcoCC1400Protocol = 3,
        ePelcoCM6700Protocol = 4,
        ePanasonicCS854Protocol = 5,
        ePanasonicMP204Protocol = 6,
        ePelcoGenexProtocol = 7,
        ePelcoCM6700ProtocolLocal = 8,
        eVCLProtocol = 9,
        eKalatelProtocol = 10,
        eSensormaticProtocol = 11,
        eMegapowerMatrixProtocol = 12,
        eScanDomeProtocol = 13,
        eAxisProtocol = 14,
        eSmartScanProtocol = 15,
        ePanasonicNM100Protocol = 16,
        ePelcoCM6800Protocol = 17,
        ePelcoCM6800ProtocolLocal = 18,
        ePanasonicNW474sProtocol = 19,
        ePanasonicNP1004Protocol = 20,
        ePelcoDProtocolFixedZFSpeed = 21,
        eSonyRZ25Protocol = 22,
        eLGSpeedDomeProtocol = 23,
        eToshibaIKWB21AProtocol = 24,
        eMeritLilinProtocol = 25,
        eBoschAutodomeProtocol = 26,
        ePelcoPProtocol = 27,
        eCanonVBC50xProtocol = 28,
        eSamsungPTZProtocol = 29,
        eSanyoP95Protocol = 30,
        eMeritLilinSerialProtocol = 31,
        eVivotekPT7137Protocol = 32,
        eHikVisionProtocol = 33,
        ePanasonicWJSX550AProtocol = 34,
        ePanasonicWJSX550AProtocolLocal = 35,
        ePelcoIP110Protocol = 36,
        eDigitalPTZ = 37,
        ePanaPTZ = 38,
        eGSPIP7425DProtocol = 39,
        eAxisEncoderProtocol = 40,
        eBoschVG5Protocol = 41,
        eSanyoHD4600Protocol = 42,
        eSamsungIPProtocol = 43,
        eBrickcomIPProtocol = 44,
        eBrickcommotorizedLensIPProtocol = 45,
        eHikVisionProtocol2 = 46,
        eVideoIQProtocol = 47,
        eONVIFPTZProtocol = 48,
        eVivotekPZ7111Protocol = 49,
        eVivotekSD8362Protocol = 50,
        ePanasonicHCM581Protocol = 51,
        eDedicatedMicrosProtocol = 52,
        eACTiMotorizedLensProtocol = 53,
        ePanaPTZEx = 54,
        eAxisProtocolEx = 55,
        eCproIPProtocol = 56,
        eLastProtocol = 57,
        // Names 001 uses for the protocols above; its panoramic camera types are digital PTZ.
        SENSORMATIC = eSensormaticProtocol,
        DIGITAL_PTZ = eDigitalPTZ,
        enumCameraType360 = eDigitalPTZ,
        enumCameraType2000 = eDigitalPTZ,
        enumCameraType450 = eDigitalPTZ,
        enumCameraTypeWarrior1600 = eDigitalPTZ,
        // Types 001 names that the list above lacks; past eLastProtocol, so no native protocol number.
        DVTEL = 58,
        Immervision = 59,
        ONVIF_PACKET = 60,
        CAMERA = 61
    }

    /// <summary>
    /// The error codes are the negative 32-bit values -10000 (E_GEN_FAIL, 0xFFFFD8F0) through -9982
    /// (E_NO_AUX, 0xFFFFD902), one apart. unchecked is needed because each hex literal is a uint
    /// above int.MaxValue. Success is the positive CC_OK = 1. Zero has no name, so a native result
    /// of 0 cast here prints as 0 and matches neither CC_OK nor any error member.
    /// </summary>
    public enum EnumCCResult : int
    {
        E_GEN_FAIL = (unchecked((int)0xFFFFD8F0)),
        E_XFER_IN_PROGRESS = (unchecked((int)0xFFFFD8F1)),
        E_NO_PRESETS = (unchecked((int)0xFFFFD8F2)),
        E_NO_NAMED_PRESETS = (unchecked((int)0xFFFFD8F3)),
        E_NO_SUCH_PRESET = (unchecked((int)0xFFFFD8F4)),
        E_NO_PATTERNS = (unchecked((int)0xFFFFD8F5)),
        E_NO_NAMED_PATTERNS = (unchecked((int)0xFFFFD8F6)),
        E_NO_SUCH_PATTERN = (unchecked((int)0xFFFFD8F7)),
        E_NO_ENHANCEMENTS = (unchecked((int)0xFFFFD8F8)),
        E_NO_SUCH_ENHANCEMENT = (unchecked((int)0xFFFFD8F9)),
        E_NO_MENU = (unchecked((int)0xFFFFD8FA)),
        E_NO_SUCH_MENU_COMMAND = (unchecked((int)0xFFFFD8FB)),
        E_NO_SEQUENCES = (unchecked((int)0xFFFFD8FC)),
        E_NO_NAMED_SEQUENCES = (unchecked((int)0xFFFFD8FD)),
        E_NO_SUCH_SEQUENCE = (unchecked((int)0xFFFFD8FE)),
        E_INVALID_SEQUENCE_PARAM = (unchecked((int)0xFFFFD8FF)),
        E_NO_SUCH_KEYPAD_COMMAND = (unchecked((int)0xFFFFD900)),
        E_NO_MATRIX_CAMERA = (unchecked((int)0xFFFFD901)),
        E_NO_AUX = (unchecked((int)0xFFFFD902)),
        CC_OK = 1,
        /// <summary>
        /// CC_RESULT_FAILURE is another name for E_GEN_FAIL (-10000), so a comparison against
        /// either matches the same value, and ToString may show either name.
        /// </summary>
        CC_RESULT_FAILURE = E_GEN_FAIL
    }; // EnumCCResult

    /// <summary>
    /// Members take implicit values 0 to 4 in order and reach CCameraControlImpl__EnhanceImage as
    /// that int, so reordering or inserting a member changes which enhancement the native side
    /// receives.
    /// </summary>
    public enum EnumEnhancement : int
    {
        eColor,
        eSenseUp,
        eBackLight,
        eWhiteBalance,
        eAutoFocus
    }; // EnumEnhancement

    /// <summary>
    /// CCameraControlImpl__SendMenuCommand receives these explicit values 0 to 8 as an int; a value
    /// outside them still casts and is passed on unchanged.
    /// </summary>
    public enum EnumMenuCommand : int
    {
        eMenuOn = 0,
        eMenuOff = 1,
        eMenuUp = 2,
        eMenuDown = 3,
        eMenuLeft = 4,
        eMenuRight = 5,
        eMenuSet = 6,
        eMenuSpecial = 7,
        eMenuStop = 8
    }; // EnumMenuCommand

    /// <summary>
    /// Keypad command codes go through as the client sends them (001 casts the request's number);
    /// the native camera-control library gives them their meaning.
    /// </summary>
    public enum EnumKeypadCommand : int
    {
    }

    /// <summary>
    /// Most members take the camera number first. Presets, patterns, sequences and aux commands
    /// come in int and string overload pairs, so a caller can name the target by number or by name.
    /// Commands report through EnumCCResult, the tour members return nothing, and the name lists
    /// come back as string[].
    /// </summary>
    public interface ICameraControl
    {
        EnumCCResult EnhanceImage(int CameraNumber, EnumEnhancement EnhancementType, bool On);
        string[] GetPatternNames(int CameraNumber);
        string[] GetPresetNames(int CameraNumber);
        EnumCCResult GotoPreset(int CameraNumber, int Preset);
        EnumCCResult GotoPreset(int CameraNumber, string Preset);
        EnumCCResult RunPattern(int CameraNumber, int Pattern);
        EnumCCResult RunPattern(int CameraNumber, string Pattern);
        EnumCCResult SendMenuCommand(int CameraNumber, EnumMenuCommand MenuCommand);
        EnumCCResult SetPreset(int CameraNumber, int Preset);
        /// <summary>
        /// CCameraControlImpl__SetPreset takes the preset as a Variant plus a name string, which
        /// covers the arguments of all three SetPreset overloads.
        /// </summary>
        EnumCCResult SetPreset(int CameraNumber, int Preset, string NewPresetName);
        EnumCCResult SetPreset(int CameraNumber, string Preset, string NewPresetName);
        /// <summary>
        /// StopPattern takes no pattern number, only the camera and a new name, unlike RunPattern
        /// and StartPattern, which identify the pattern by number or name.
        /// </summary>
        EnumCCResult StartPattern(int CameraNumber, int Pattern);
        EnumCCResult StartPattern(int CameraNumber, string Pattern);
        /// <summary>
        /// StartPTZIF takes long for all six arguments, while CCameraControlImpl__StartPTZIF takes
        /// int for each; StopPTZIF takes only the camera number.
        /// </summary>
        EnumCCResult StartPTZIF(long CameraNumber, long PanSpeed, long TiltSpeed, long ZoomSpeed, long IrisSpeed, long FocusSpeed);
        EnumCCResult StopPattern(int CameraNumber, string NewPatternName);
        EnumCCResult StopPTZIF(int CameraNumber);

        /// <summary>
        /// The native entry returns the camera type as a plain int on the same numbering as
        /// EnumCameraType, aliases included.
        /// </summary>
        EnumCameraType GetCameraType(int CameraNumber);
        EnumCCResult StartSequence(int CameraNumber, int Sequence);
        EnumCCResult StartSequence(int CameraNumber, string Sequence);
        /// <summary>
        /// The sequence is a number or a name and Point, Dwell and Speed are ints. Preset is always
        /// a string here, though the native entry takes it as a Variant.
        /// </summary>
        EnumCCResult ModifySequence(int CameraNumber, int Sequence, int Point, string Preset, int Dwell, int Speed);
        EnumCCResult ModifySequence(int CameraNumber, string Sequence, int Point, string Preset, int Dwell, int Speed);
        /// <summary>
        /// StopSequence names both the sequence and a new name for it, while StopPattern names only
        /// the new name.
        /// </summary>
        EnumCCResult StopSequence(int CameraNumber, int Sequence, string NewSequenceName);
        EnumCCResult StopSequence(int CameraNumber, string Sequence, string NewSequenceName);
        EnumCCResult RunSequence(int CameraNumber, int Sequence);
        EnumCCResult RunSequence(int CameraNumber, string Sequence);
        string[] GetSequenceNames(int CameraNumber);
        EnumCCResult GotoMatrixCamera(int CameraNumber, int nMatrixCamera);
        EnumCCResult SendKeypadCommand(int CameraNumber, EnumKeypadCommand KeypadCommand);
        EnumCCResult SyncTime(int CameraNumber);

        /// <summary>
        /// vtPreset and vtDwell are untyped objects here and Variants in the native entries;
        /// LoadPresetTour returns them through out parameters, matching the ref Variants that
        /// CCameraControlImpl__LoadPresetTour takes.
        /// </summary>
        void SavePresetTour(int CameraNumber, object vtPreset, object vtDwell);
        void LoadPresetTour(int CameraNumber, out object vtPreset, out object vtDwell);

        /// <summary>
        /// NumTourPresets and State take no camera number, but each of their native entries needs
        /// one, as get_NumTourPresets(int) and get_State(int) show.
        /// </summary>
        int NumTourPresets { get; }
        int get_NumTourPresets(int CameraNumber);
        void StartTour(int CameraNumber);
        void StopTour(int CameraNum);
        /// <summary>
        /// GetInactivityDuration names its argument Channel, while the native entry calls it
        /// nCameraNumber; both are a plain int.
        /// </summary>
        int GetInactivityDuration(int Channel);

        string State { get; }
        string get_State(int CameraNumber);

        /// <summary>
        /// GetCameraControlDisplayNames is the only method here with no camera number or type
        /// argument.
        /// </summary>
        string[] GetCameraControlDisplayNames();

        /// <summary>
        /// SetAux and ClearAux reach native entries that take only an int, while SetAuxEx's native
        /// entry takes a Variant that can hold a number or a name; ClearAux has no string overload.
        /// </summary>
        EnumCCResult SetAux(int CameraNumber, int Aux);
        EnumCCResult SetAux(int CameraNumber, string Aux);
        EnumCCResult ClearAux(int CameraNumber, int Aux);

        /// <summary>
        /// Takes the protocol type as well as the camera number and returns the capability flag
        /// struct by value.
        /// </summary>
        CameraControlCapability GetCameraControlCapabilities(EnumCameraType Type, int CameraNumber);
        string[] GetAuxCmdNames(int CameraNumber);

        EnumCCResult SetAuxEx(int CameraNumber, int AuxCmd);
        EnumCCResult SetAuxEx(int CameraNumber, string AuxCmd);
    }; // ICameraControl

    /// <summary>
    /// Each entry binds by name to an export of libvigilcameracontrol.so using the Cdecl
    /// convention, and every string argument crosses as a char* copy made for the call. HandleRef
    /// keeps its wrapper object reachable until the call returns, so a finalizer on that wrapper
    /// cannot run in the middle of a native call that still uses the pointer.
    /// </summary>
    public static class CameraControlPInvoke
    {
        /// <summary>
        /// Returns a raw pointer to a new native object. The caller owns it, must wrap it in a
        /// HandleRef for every other entry, and must pass it to __delete once when done.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("libvigilcameracontrol.so", EntryPoint = "CCameraControlImpl__new", CharSet=System.Runtime.InteropServices.CharSet.Ansi, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern System.IntPtr CCameraControlImpl__new();


        /// <summary>
        /// Releases the object behind the handle. After this the pointer in the HandleRef refers to
        /// freed memory, so no other entry may receive it and __delete must not be called on it
        /// again.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("libvigilcameracontrol.so", EntryPoint = "CCameraControlImpl__delete", CharSet=System.Runtime.InteropServices.CharSet.Ansi, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern void CCameraControlImpl__delete( [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out]System.Runtime.InteropServices.HandleRef self);


        /// <summary>
        /// Returns a plain int count for one camera rather than a result code.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("libvigilcameracontrol.so", EntryPoint = "CCameraControlImpl__get_NumTourPresets", CharSet=System.Runtime.InteropServices.CharSet.Ansi, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int CCameraControlImpl__get_NumTourPresets( [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out]System.Runtime.InteropServices.HandleRef self, int nCameraNumber);


        /// <summary>
        /// The marshaller copies the returned char* into a managed string and then frees the native
        /// pointer. The native side must therefore return a buffer allocated for that release, not
        /// one it keeps or reuses.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("libvigilcameracontrol.so", EntryPoint = "CCameraControlImpl__get_State", CharSet=System.Runtime.InteropServices.CharSet.Ansi, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern string CCameraControlImpl__get_State( [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out]System.Runtime.InteropServices.HandleRef self, int nCameraNumber);


        /// <summary>
        /// Its int result can be cast to EnumCCResult, the type the interface's ClearAux returns.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("libvigilcameracontrol.so", EntryPoint = "CCameraControlImpl__ClearAux", CharSet=System.Runtime.InteropServices.CharSet.Ansi, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int CCameraControlImpl__ClearAux( [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out]System.Runtime.InteropServices.HandleRef self, int nCameraNumber, int nAux);


        /// <summary>
        /// bool marshals by default as a 4-byte BOOL (1 or 0), not a 1-byte bool, and the
        /// enhancement crosses as its int value 0 to 4.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("libvigilcameracontrol.so", EntryPoint = "CCameraControlImpl__EnhanceImage", CharSet=System.Runtime.InteropServices.CharSet.Ansi, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int CCameraControlImpl__EnhanceImage( [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out]System.Runtime.InteropServices.HandleRef self, int nCameraNumber, EnumEnhancement eEnhancementType, bool bOn);


        /// <summary>
        /// The aux command names come back inside a Variant returned by value, rather than as the
        /// string[] that the interface's GetAuxCmdNames returns.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("libvigilcameracontrol.so", EntryPoint = "CCameraControlImpl__GetAuxCmdNames", CharSet=System.Runtime.InteropServices.CharSet.Ansi, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern Variant CCameraControlImpl__GetAuxCmdNames( [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out]System.Runtime.InteropServices.HandleRef self, int nCameraNumber);


        /// <summary>
        /// The struct is returned by value, so its layout must match the native one field for
        /// field. nType crosses as its int value, so alias names send the same number: DIGITAL_PTZ
        /// and eDigitalPTZ both send 37, and DVTEL sends 58.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("libvigilcameracontrol.so", EntryPoint = "CCameraControlImpl__GetCameraControlCapabilities", CharSet=System.Runtime.InteropServices.CharSet.Ansi, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern CameraControlCapability CCameraControlImpl__GetCameraControlCapabilities( [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out]System.Runtime.InteropServices.HandleRef self, EnumCameraType nType, int nCameraNumber);


        /// <summary>
        /// Takes no camera number, only the handle; the display names also come back inside a
        /// Variant.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("libvigilcameracontrol.so", EntryPoint = "CCameraControlImpl__GetCameraControlDisplayNames", CharSet=System.Runtime.InteropServices.CharSet.Ansi, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern Variant CCameraControlImpl__GetCameraControlDisplayNames( [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out]System.Runtime.InteropServices.HandleRef self);


        /// <summary>
        /// Returns a plain int. Cast to EnumCameraType, 14 becomes eAxisProtocol, and 37 may print
        /// as eDigitalPTZ or as any of its aliases.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("libvigilcameracontrol.so", EntryPoint = "CCameraControlImpl__GetCameraType", CharSet=System.Runtime.InteropServices.CharSet.Ansi, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int CCameraControlImpl__GetCameraType( [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out]System.Runtime.InteropServices.HandleRef self, int nCameraNumber);


        /// <summary>
        /// Returns a plain int for the camera rather than a result code.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("libvigilcameracontrol.so", EntryPoint = "CCameraControlImpl__GetInactivityDuration", CharSet=System.Runtime.InteropServices.CharSet.Ansi, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int CCameraControlImpl__GetInactivityDuration( [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out]System.Runtime.InteropServices.HandleRef self, int nCameraNumber);


        /// <summary>
        /// The pattern names come back inside a Variant returned by value, like the other name
        /// lists.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("libvigilcameracontrol.so", EntryPoint = "CCameraControlImpl__GetPatternNames", CharSet=System.Runtime.InteropServices.CharSet.Ansi, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern Variant CCameraControlImpl__GetPatternNames( [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out]System.Runtime.InteropServices.HandleRef self, int nCameraNumber);


        /// <summary>
        /// The preset names come back inside a Variant returned by value, like the other name
        /// lists.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("libvigilcameracontrol.so", EntryPoint = "CCameraControlImpl__GetPresetNames", CharSet=System.Runtime.InteropServices.CharSet.Ansi, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern Variant CCameraControlImpl__GetPresetNames( [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out]System.Runtime.InteropServices.HandleRef self, int nCameraNumber);


        /// <summary>
        /// The sequence names come back inside a Variant returned by value, like the other name
        /// lists.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("libvigilcameracontrol.so", EntryPoint = "CCameraControlImpl__GetSequenceNames", CharSet=System.Runtime.InteropServices.CharSet.Ansi, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern Variant CCameraControlImpl__GetSequenceNames( [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out]System.Runtime.InteropServices.HandleRef self, int nCameraNumber);


        /// <summary>
        /// Both arguments are plain ints; unlike presets and patterns, the matrix camera crosses
        /// only as a number, matching the interface's single overload.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("libvigilcameracontrol.so", EntryPoint = "CCameraControlImpl__GotoMatrixCamera", CharSet=System.Runtime.InteropServices.CharSet.Ansi, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int CCameraControlImpl__GotoMatrixCamera( [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out]System.Runtime.InteropServices.HandleRef self, int nCameraNumber, int nMatrixCamera);


        /// <summary>
        /// vPreset carries either the preset number or its name, so both GotoPreset overloads of
        /// the interface fit this one export.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("libvigilcameracontrol.so", EntryPoint = "CCameraControlImpl__GotoPreset", CharSet=System.Runtime.InteropServices.CharSet.Ansi, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int CCameraControlImpl__GotoPreset( [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out]System.Runtime.InteropServices.HandleRef self, int nCameraNumber, global::Vigil.PInvoke.Common.Variant vPreset);


        /// <summary>
        /// Both Variants pass by ref, so the native side can replace their contents; the caller
        /// supplies them, and the updated values come back in the same variables.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("libvigilcameracontrol.so", EntryPoint = "CCameraControlImpl__LoadPresetTour", CharSet=System.Runtime.InteropServices.CharSet.Ansi, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern void CCameraControlImpl__LoadPresetTour( [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out]System.Runtime.InteropServices.HandleRef self, int nCameraNumber, ref global::Vigil.PInvoke.Common.Variant vtPreset, ref global::Vigil.PInvoke.Common.Variant vtDwell);


        /// <summary>
        /// Both Variants pass by value; vtDwelltime matches the interface's vtDwell. Nothing is
        /// returned, so a failed save is not reported through this entry.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("libvigilcameracontrol.so", EntryPoint = "CCameraControlImpl__SavePresetTour", CharSet=System.Runtime.InteropServices.CharSet.Ansi, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern void CCameraControlImpl__SavePresetTour( [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out]System.Runtime.InteropServices.HandleRef self, int nCameraNumber, global::Vigil.PInvoke.Common.Variant vtPreset, global::Vigil.PInvoke.Common.Variant vtDwelltime);


        /// <summary>
        /// Sequence and preset both cross as Variants, so each may be a number or a name, while
        /// point, dwell and speed are plain ints.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("libvigilcameracontrol.so", EntryPoint = "CCameraControlImpl__ModifySequence", CharSet=System.Runtime.InteropServices.CharSet.Ansi, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int CCameraControlImpl__ModifySequence( [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out]System.Runtime.InteropServices.HandleRef self, int nCameraNumber, global::Vigil.PInvoke.Common.Variant vSequence, int nPoint, global::Vigil.PInvoke.Common.Variant vPreset, int nDwell, int nSpeed);


        /// <summary>
        /// vPattern carries either the pattern number or its name, matching both RunPattern
        /// overloads.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("libvigilcameracontrol.so", EntryPoint = "CCameraControlImpl__RunPattern", CharSet=System.Runtime.InteropServices.CharSet.Ansi, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int CCameraControlImpl__RunPattern( [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out]System.Runtime.InteropServices.HandleRef self, int nCameraNumber, global::Vigil.PInvoke.Common.Variant vPattern);


        /// <summary>
        /// vSequence carries either the sequence number or its name, matching both RunSequence
        /// overloads.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("libvigilcameracontrol.so", EntryPoint = "CCameraControlImpl__RunSequence", CharSet=System.Runtime.InteropServices.CharSet.Ansi, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int CCameraControlImpl__RunSequence( [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out]System.Runtime.InteropServices.HandleRef self, int nCameraNumber, global::Vigil.PInvoke.Common.Variant vSequence);


        /// <summary>
        /// EnumKeypadCommand has no members, so whatever int the caller cast into it reaches the
        /// native side unchanged.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("libvigilcameracontrol.so", EntryPoint = "CCameraControlImpl__SendKeypadCommand", CharSet=System.Runtime.InteropServices.CharSet.Ansi, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int CCameraControlImpl__SendKeypadCommand( [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out]System.Runtime.InteropServices.HandleRef self, int nCameraNumber, ATLCAMERACONTROLLib.EnumKeypadCommand eKeypadCommand);


        /// <summary>
        /// The command crosses as its int value; eMenuStop, for example, arrives as 8.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("libvigilcameracontrol.so", EntryPoint = "CCameraControlImpl__SendMenuCommand", CharSet=System.Runtime.InteropServices.CharSet.Ansi, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int CCameraControlImpl__SendMenuCommand( [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out]System.Runtime.InteropServices.HandleRef self, int nCameraNumber, EnumMenuCommand eMenuCommand);


        /// <summary>
        /// Takes the aux command only as an int, unlike SetAuxEx.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("libvigilcameracontrol.so", EntryPoint = "CCameraControlImpl__SetAux", CharSet=System.Runtime.InteropServices.CharSet.Ansi, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int CCameraControlImpl__SetAux( [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out]System.Runtime.InteropServices.HandleRef self, int nCameraNumber, int nAux);


        /// <summary>
        /// vAuxCmd carries either an aux command number or its name, matching both SetAuxEx
        /// overloads.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("libvigilcameracontrol.so", EntryPoint = "CCameraControlImpl__SetAuxEx", CharSet=System.Runtime.InteropServices.CharSet.Ansi, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int CCameraControlImpl__SetAuxEx( [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out]System.Runtime.InteropServices.HandleRef self, int nCameraNumber, global::Vigil.PInvoke.Common.Variant vAuxCmd);


        /// <summary>
        /// The preset is a Variant holding a number or a name, and the new name follows as a
        /// separate string argument.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("libvigilcameracontrol.so", EntryPoint = "CCameraControlImpl__SetPreset", CharSet=System.Runtime.InteropServices.CharSet.Ansi, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int CCameraControlImpl__SetPreset( [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out]System.Runtime.InteropServices.HandleRef self, int nCameraNumber, global::Vigil.PInvoke.Common.Variant vPreset, string sNewPresetName);


        /// <summary>
        /// vPattern carries either the pattern number or its name, matching both StartPattern
        /// overloads.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("libvigilcameracontrol.so", EntryPoint = "CCameraControlImpl__StartPattern", CharSet=System.Runtime.InteropServices.CharSet.Ansi, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int CCameraControlImpl__StartPattern( [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out]System.Runtime.InteropServices.HandleRef self, int nCameraNumber, global::Vigil.PInvoke.Common.Variant vPattern);


        /// <summary>
        /// Takes the camera number and five int speeds, one per axis named in its parameters, each
        /// passed as given.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("libvigilcameracontrol.so", EntryPoint = "CCameraControlImpl__StartPTZIF", CharSet=System.Runtime.InteropServices.CharSet.Ansi, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int CCameraControlImpl__StartPTZIF( [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out]System.Runtime.InteropServices.HandleRef self, int nCameraNumber, int nPanSpeed, int nTiltSpeed, int nZoomSpeed, int nIrisSpeed, int nFocusSpeed);


        /// <summary>
        /// vSequence carries either the sequence number or its name, matching both StartSequence
        /// overloads.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("libvigilcameracontrol.so", EntryPoint = "CCameraControlImpl__StartSequence", CharSet=System.Runtime.InteropServices.CharSet.Ansi, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int CCameraControlImpl__StartSequence( [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out]System.Runtime.InteropServices.HandleRef self, int nCameraNumber, global::Vigil.PInvoke.Common.Variant vSequence);


        /// <summary>
        /// Returns nothing, so whether the tour started cannot be read from this call.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("libvigilcameracontrol.so", EntryPoint = "CCameraControlImpl__StartTour", CharSet=System.Runtime.InteropServices.CharSet.Ansi, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern void CCameraControlImpl__StartTour( [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out]System.Runtime.InteropServices.HandleRef self, int nCameraNumber);


        /// <summary>
        /// Takes no pattern identifier, only the camera number and the new name string.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("libvigilcameracontrol.so", EntryPoint = "CCameraControlImpl__StopPattern", CharSet=System.Runtime.InteropServices.CharSet.Ansi, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int CCameraControlImpl__StopPattern( [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out]System.Runtime.InteropServices.HandleRef self, int nCameraNumber, string sNewPatternName);


        /// <summary>
        /// Takes only the camera number and carries no speed values, unlike StartPTZIF.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("libvigilcameracontrol.so", EntryPoint = "CCameraControlImpl__StopPTZIF", CharSet=System.Runtime.InteropServices.CharSet.Ansi, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int CCameraControlImpl__StopPTZIF( [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out]System.Runtime.InteropServices.HandleRef self, int nCameraNumber);


        /// <summary>
        /// Takes the sequence as a number-or-name Variant and the new name as a separate string.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("libvigilcameracontrol.so", EntryPoint = "CCameraControlImpl__StopSequence", CharSet=System.Runtime.InteropServices.CharSet.Ansi, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int CCameraControlImpl__StopSequence( [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out]System.Runtime.InteropServices.HandleRef self, int nCameraNumber, global::Vigil.PInvoke.Common.Variant vSequence, string sNewSequenceName);


        /// <summary>
        /// Returns nothing, so whether the tour stopped cannot be read from this call.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("libvigilcameracontrol.so", EntryPoint = "CCameraControlImpl__StopTour", CharSet=System.Runtime.InteropServices.CharSet.Ansi, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern void CCameraControlImpl__StopTour( [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out]System.Runtime.InteropServices.HandleRef self, int nCameraNumber);


        /// <summary>
        /// Takes only the camera number and returns an int that can be cast to EnumCCResult, like
        /// the other command entries.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("libvigilcameracontrol.so", EntryPoint = "CCameraControlImpl__SyncTime", CharSet=System.Runtime.InteropServices.CharSet.Ansi, CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int CCameraControlImpl__SyncTime( [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out]System.Runtime.InteropServices.HandleRef self, int nCameraNumber);
    }
}
