/*
 * Exposes camera operations (presets, patterns, sequences, tours, aux outputs, pan/tilt/zoom
 * moves, keypad and menu commands) as a managed class that forwards its working members to one
 * native camera-control object. The native create and delete functions go to the base wrapper, and
 * each call passes the inherited m_oNativeHandle first, usually with a camera number. A preset,
 * pattern, sequence or aux command can be chosen by number or by name. Either way it is put in a
 * one-element int[] or string[] and serialized into a Variant, so one native entry point receives
 * both forms. Name lists come back as Variants and are deserialized into string arrays. Integer
 * results are cast to EnumCCResult or EnumCameraType.
 */
using System;
using Vigil.PInvoke;
using Vigil.PInvoke.Common;
using Variant = Vigil.PInvoke.Common.Variant;
using System.Runtime.InteropServices;

namespace ATLCAMERACONTROLLib {
    public class CameraControl : AbstractNativeObjectWrapper, ICameraControl {
        /// <summary>
        /// Gives the base wrapper the native create and delete functions rather than a ready
        /// handle; m_oNativeHandle used by every method below comes from that base.
        /// </summary>
        public CameraControl()
            : base(
                CameraControlPInvoke.CCameraControlImpl__new,
                CameraControlPInvoke.CCameraControlImpl__delete
            ) { }

        /// <summary>
        /// Reads the count for one camera straight from the native object; CameraNumber is not
        /// range-checked on this side.
        /// </summary>
        public int get_NumTourPresets(int CameraNumber) {
            return CameraControlPInvoke.CCameraControlImpl__get_NumTourPresets(m_oNativeHandle, CameraNumber);
        }

        /// <summary>
        /// Returns the native string as is; this wrapper does not parse or interpret the state
        /// text.
        /// </summary>
        public string get_State(int CameraNumber) {
            return CameraControlPInvoke.CCameraControlImpl__get_State(m_oNativeHandle, CameraNumber);
        }

        /// <summary>
        /// Tour presets and state are per camera: use get_NumTourPresets and get_State.
        /// </summary>
        public int NumTourPresets => throw new NotImplementedException();

        public string State => throw new NotImplementedException();

        /// <summary>
        /// The native int result is cast to EnumCCResult without checking that it names a defined
        /// member, so an unknown code comes through as that raw value; the same holds for every
        /// EnumCCResult method here.
        /// </summary>
        public EnumCCResult ClearAux(int CameraNumber, int Aux) {
            return (EnumCCResult)CameraControlPInvoke.CCameraControlImpl__ClearAux(this.m_oNativeHandle, CameraNumber, Aux);
        }

        /// <summary>
        /// EnhancementType crosses as its underlying integer value and On as a bool; nothing is
        /// validated here.
        /// </summary>
        public EnumCCResult EnhanceImage(int CameraNumber, EnumEnhancement EnhancementType, bool On) {
            return (EnumCCResult)CameraControlPInvoke.CCameraControlImpl__EnhanceImage(this.m_oNativeHandle, CameraNumber, EnhancementType, On);
        }

        /// <summary>
        /// The native call returns a Variant holding the names; Deserialize turns it into an
        /// object, and its two out values are not needed here. The cast to string[] throws
        /// InvalidCastException if that object is some other non-null type.
        /// </summary>
        public string[] GetAuxCmdNames(int CameraNumber) {
            return (string[])VariantSerializer.Deserialize(CameraControlPInvoke.CCameraControlImpl__GetAuxCmdNames(this.m_oNativeHandle, CameraNumber), out _, out _);
        }

        /// <summary>
        /// The camera type is supplied by the caller rather than looked up here; GetCameraType
        /// returns a value of the same enum type.
        /// </summary>
        public CameraControlCapability GetCameraControlCapabilities(EnumCameraType Type, int CameraNumber) {
            return CameraControlPInvoke.CCameraControlImpl__GetCameraControlCapabilities(this.m_oNativeHandle, Type, CameraNumber);
        }

        /// <summary>
        /// Not tied to a camera: the list belongs to the whole control object and follows the same
        /// Variant-to-string[] path as GetAuxCmdNames.
        /// </summary>
        public string[] GetCameraControlDisplayNames() {
            return (string[])VariantSerializer.Deserialize(CameraControlPInvoke.CCameraControlImpl__GetCameraControlDisplayNames(this.m_oNativeHandle), out _, out _);
        }

        public EnumCameraType GetCameraType(int CameraNumber) {
            return (EnumCameraType)CameraControlPInvoke.CCameraControlImpl__GetCameraType(this.m_oNativeHandle, CameraNumber);
        }

        /// <summary>
        /// Takes a channel rather than a camera number and returns the native value unchanged.
        /// </summary>
        public int GetInactivityDuration(int Channel) {
            return CameraControlPInvoke.CCameraControlImpl__GetInactivityDuration(this.m_oNativeHandle, Channel);
        }

        /// <summary>
        /// Pattern, preset and sequence name lists all go through the same deserialize-and-cast
        /// step as GetAuxCmdNames.
        /// </summary>
        public string[] GetPatternNames(int CameraNumber) {
            return (string[])VariantSerializer.Deserialize(CameraControlPInvoke.CCameraControlImpl__GetPatternNames(this.m_oNativeHandle, CameraNumber), out _, out _);
        }

        public string[] GetPresetNames(int CameraNumber) {
            return (string[])VariantSerializer.Deserialize(CameraControlPInvoke.CCameraControlImpl__GetPresetNames(this.m_oNativeHandle, CameraNumber), out _, out _);
        }

        public string[] GetSequenceNames(int CameraNumber) {
            return (string[])VariantSerializer.Deserialize(CameraControlPInvoke.CCameraControlImpl__GetSequenceNames(this.m_oNativeHandle, CameraNumber), out _, out _);
        }

        /// <summary>
        /// nMatrixCamera goes across as a plain int, unlike presets and patterns, which are wrapped
        /// in Variants.
        /// </summary>
        public EnumCCResult GotoMatrixCamera(int CameraNumber, int nMatrixCamera) {
            return (EnumCCResult)CameraControlPInvoke.CCameraControlImpl__GotoMatrixCamera(this.m_oNativeHandle, CameraNumber, nMatrixCamera);
        }

        /// <summary>
        /// Wraps the preset number in a one-element int[] so a Variant can carry it; for example,
        /// Preset 3 travels as [3]. The string overload below sends [name] to the same native entry
        /// point.
        /// </summary>
        public EnumCCResult GotoPreset(int CameraNumber, int Preset) {
            Variant vtPreset = VariantSerializer.Serialize(new int[] { Preset });
            return (EnumCCResult)CameraControlPInvoke.CCameraControlImpl__GotoPreset(this.m_oNativeHandle, CameraNumber, vtPreset);
        }

        /// <summary>
        /// Same native call as the numeric overload, with the preset picked by name inside a
        /// one-element string[].
        /// </summary>
        public EnumCCResult GotoPreset(int CameraNumber, string Preset) {
            Variant vtPreset = VariantSerializer.Serialize(new string[] { Preset });
            return (EnumCCResult)CameraControlPInvoke.CCameraControlImpl__GotoPreset(this.m_oNativeHandle, CameraNumber, vtPreset);
        }

        /// <summary>
        /// Both Variants start empty and are filled by the native call through ref. Each is then
        /// deserialized into a plain object for the out parameters, and its runtime type is
        /// whatever the native side stored.
        /// </summary>
        public void LoadPresetTour(int CameraNumber, out object vtPreset, out object vtDwell) {
            Variant _vtPreset = new Variant(), _vtDwell = new Variant();
            CameraControlPInvoke.CCameraControlImpl__LoadPresetTour(this.m_oNativeHandle, CameraNumber, ref _vtPreset, ref _vtDwell);
            vtPreset = VariantSerializer.Deserialize(_vtPreset, out _, out _);
            vtDwell = VariantSerializer.Deserialize(_vtDwell, out _, out _);
        }

        /// <summary>
        /// Sequence and Preset are each wrapped in a one-element array, while Point, Dwell and
        /// Speed go across as plain ints.
        /// </summary>
        public EnumCCResult ModifySequence(int CameraNumber, int Sequence, int Point, string Preset, int Dwell, int Speed) {
            Variant _Sequence = VariantSerializer.Serialize(new int[] { Sequence });
            Variant _Preset = VariantSerializer.Serialize(new string[] { Preset });
            return (EnumCCResult)CameraControlPInvoke.CCameraControlImpl__ModifySequence(this.m_oNativeHandle, CameraNumber, _Sequence, Point, _Preset, Dwell, Speed);
        }

        /// <summary>
        /// Differs from the overload above only in naming the sequence by string instead of by
        /// number.
        /// </summary>
        public EnumCCResult ModifySequence(int CameraNumber, string Sequence, int Point, string Preset, int Dwell, int Speed) {
            Variant _Sequence = VariantSerializer.Serialize(new string[] { Sequence });
            Variant _Preset = VariantSerializer.Serialize(new string[] { Preset });
            return (EnumCCResult)CameraControlPInvoke.CCameraControlImpl__ModifySequence(this.m_oNativeHandle, CameraNumber, _Sequence, Point, _Preset, Dwell, Speed);
        }

        /// <summary>
        /// Run, Start and Stop calls for patterns and sequences share this shape: the identifier is
        /// wrapped in a one-element array, and the resulting Variant goes to the matching native
        /// entry point.
        /// </summary>
        public EnumCCResult RunPattern(int CameraNumber, int Pattern) {
            Variant _Pattern = VariantSerializer.Serialize(new int[] { Pattern });
            return (EnumCCResult)CameraControlPInvoke.CCameraControlImpl__RunPattern(this.m_oNativeHandle, CameraNumber, _Pattern);
        }

        public EnumCCResult RunPattern(int CameraNumber, string Pattern) {
            Variant _Pattern = VariantSerializer.Serialize(new string[] { Pattern });
            return (EnumCCResult)CameraControlPInvoke.CCameraControlImpl__RunPattern(this.m_oNativeHandle, CameraNumber, _Pattern);
        }

        public EnumCCResult RunSequence(int CameraNumber, int Sequence) {
            Variant _Sequence = VariantSerializer.Serialize(new int[] { Sequence });
            return (EnumCCResult)CameraControlPInvoke.CCameraControlImpl__RunSequence(this.m_oNativeHandle, CameraNumber, _Sequence);
        }

        public EnumCCResult RunSequence(int CameraNumber, string Sequence) {
            Variant _Sequence = VariantSerializer.Serialize(new string[] { Sequence });
            return (EnumCCResult)CameraControlPInvoke.CCameraControlImpl__RunSequence(this.m_oNativeHandle, CameraNumber, _Sequence);
        }

        /// <summary>
        /// The preset names (string[]) and dwells (int[]) go to the native side as arrays.
        /// </summary>
        public void SavePresetTour(int CameraNumber, object vtPreset, object vtDwell) {
            // Both casts run before any native call. If vtPreset is not a string[] or vtDwell is
            // not an int[], an InvalidCastException is thrown and nothing is sent. A null passes
            // the cast unchanged.
            Variant _vtPreset = VariantSerializer.Serialize((string[])vtPreset);
            Variant _vtDwell = VariantSerializer.Serialize((int[])vtDwell);
            // No result is returned; the native call's outcome is not reported to the caller.
            CameraControlPInvoke.CCameraControlImpl__SavePresetTour(this.m_oNativeHandle, CameraNumber, _vtPreset, _vtDwell);
        }

        /// <summary>
        /// Keypad and menu commands are enums passed through as their underlying values.
        /// </summary>
        public EnumCCResult SendKeypadCommand(int CameraNumber, EnumKeypadCommand KeypadCommand) {
            return (EnumCCResult)CameraControlPInvoke.CCameraControlImpl__SendKeypadCommand(this.m_oNativeHandle, CameraNumber, KeypadCommand);
        }

        public EnumCCResult SendMenuCommand(int CameraNumber, EnumMenuCommand MenuCommand) {
            return (EnumCCResult)CameraControlPInvoke.CCameraControlImpl__SendMenuCommand(this.m_oNativeHandle, CameraNumber, MenuCommand);
        }

        /// <summary>
        /// The aux number goes as a plain int here, whereas SetAuxEx below wraps it in a Variant.
        /// </summary>
        public EnumCCResult SetAux(int CameraNumber, int Aux) {
            return (EnumCCResult)CameraControlPInvoke.CCameraControlImpl__SetAux(this.m_oNativeHandle, CameraNumber, Aux);
        }

        /// <summary>
        /// The native aux switch takes a number; named aux commands go through SetAuxEx.
        /// </summary>
        public EnumCCResult SetAux(int CameraNumber, string Aux) => throw new NotImplementedException();

        /// <summary>
        /// The aux command is chosen by number and carried in a one-element int[] Variant; the
        /// string overload sends a one-element string[] to the same native entry point.
        /// </summary>
        public EnumCCResult SetAuxEx(int CameraNumber, int AuxCmd) {
            Variant _AuxCmd = VariantSerializer.Serialize(new int[] { AuxCmd });
            return (EnumCCResult)CameraControlPInvoke.CCameraControlImpl__SetAuxEx(this.m_oNativeHandle, CameraNumber, _AuxCmd);
        }

        public EnumCCResult SetAuxEx(int CameraNumber, string AuxCmd) {
            Variant _AuxCmd = VariantSerializer.Serialize(new string[] { AuxCmd });
            return (EnumCCResult)CameraControlPInvoke.CCameraControlImpl__SetAuxEx(this.m_oNativeHandle, CameraNumber, _AuxCmd);
        }

        /// <summary>
        /// Stores the current position under the preset and keeps its name (an empty new name).
        /// </summary>
        public EnumCCResult SetPreset(int CameraNumber, int Preset) => SetPreset(CameraNumber, Preset, string.Empty);

        /// <summary>
        /// The preset is chosen by number inside a Variant, while NewPresetName goes as a plain
        /// string; the two-argument overload above sends an empty name.
        /// </summary>
        public EnumCCResult SetPreset(int CameraNumber, int Preset, string NewPresetName) {
            Variant _Preset = VariantSerializer.Serialize(new int[] { Preset });
            return (EnumCCResult)CameraControlPInvoke.CCameraControlImpl__SetPreset(this.m_oNativeHandle, CameraNumber, _Preset, NewPresetName);
        }

        /// <summary>
        /// Same as the overload above, with the preset picked by name.
        /// </summary>
        public EnumCCResult SetPreset(int CameraNumber, string Preset, string NewPresetName) {
            Variant _Preset = VariantSerializer.Serialize(new string[] { Preset });
            return (EnumCCResult)CameraControlPInvoke.CCameraControlImpl__SetPreset(this.m_oNativeHandle, CameraNumber, _Preset, NewPresetName);
        }

        /// <summary>
        /// Starting a pattern identifies it by number or by name, whereas StopPattern sends only a
        /// new name.
        /// </summary>
        public EnumCCResult StartPattern(int CameraNumber, int Pattern) {
            Variant _Pattern = VariantSerializer.Serialize(new int[] { Pattern });
            return (EnumCCResult)CameraControlPInvoke.CCameraControlImpl__StartPattern(this.m_oNativeHandle, CameraNumber, _Pattern);
        }

        public EnumCCResult StartPattern(int CameraNumber, string Pattern) {
            Variant _Pattern = VariantSerializer.Serialize(new string[] { Pattern });
            return (EnumCCResult)CameraControlPInvoke.CCameraControlImpl__StartPattern(this.m_oNativeHandle, CameraNumber, _Pattern);
        }

        /// <summary>
        /// The interface takes longs but the native entry point takes ints, so each value is
        /// narrowed with an int cast before the call. StopPTZIF is the matching stop call.
        /// </summary>
        public EnumCCResult StartPTZIF(long CameraNumber, long PanSpeed, long TiltSpeed, long ZoomSpeed, long IrisSpeed, long FocusSpeed) {
            return (EnumCCResult)CameraControlPInvoke.CCameraControlImpl__StartPTZIF(this.m_oNativeHandle, (int)CameraNumber, (int)PanSpeed, (int)TiltSpeed, (int)ZoomSpeed, (int)IrisSpeed, (int)FocusSpeed);
        }

        public EnumCCResult StartSequence(int CameraNumber, int Sequence) {
            Variant _Sequence = VariantSerializer.Serialize(new int[] { Sequence });
            return (EnumCCResult)CameraControlPInvoke.CCameraControlImpl__StartSequence(this.m_oNativeHandle, CameraNumber, _Sequence);
        }

        public EnumCCResult StartSequence(int CameraNumber, string Sequence) {
            Variant _Sequence = VariantSerializer.Serialize(new string[] { Sequence });
            return (EnumCCResult)CameraControlPInvoke.CCameraControlImpl__StartSequence(this.m_oNativeHandle, CameraNumber, _Sequence);
        }

        /// <summary>
        /// Returns nothing: unlike most calls here, no native status is passed back to the caller.
        /// </summary>
        public void StartTour(int CameraNumber) {
            CameraControlPInvoke.CCameraControlImpl__StartTour(this.m_oNativeHandle, CameraNumber);
        }

        /// <summary>
        /// No pattern identifier is sent, only NewPatternName as a plain string next to the camera
        /// number.
        /// </summary>
        public EnumCCResult StopPattern(int CameraNumber, string NewPatternName) {
            return (EnumCCResult)CameraControlPInvoke.CCameraControlImpl__StopPattern(this.m_oNativeHandle, CameraNumber, NewPatternName);
        }

        public EnumCCResult StopPTZIF(int CameraNumber) {
            return (EnumCCResult)CameraControlPInvoke.CCameraControlImpl__StopPTZIF(this.m_oNativeHandle, CameraNumber);
        }

        /// <summary>
        /// Stops the sequence chosen by number and passes NewSequenceName beside it as a plain
        /// string.
        /// </summary>
        public EnumCCResult StopSequence(int CameraNumber, int Sequence, string NewSequenceName) {
            Variant _Sequence = VariantSerializer.Serialize(new int[] { Sequence });
            return (EnumCCResult)CameraControlPInvoke.CCameraControlImpl__StopSequence(this.m_oNativeHandle, CameraNumber, _Sequence, NewSequenceName);
        }

        public EnumCCResult StopSequence(int CameraNumber, string Sequence, string NewSequenceName) {
            Variant _Sequence = VariantSerializer.Serialize(new string[] { Sequence });
            return (EnumCCResult)CameraControlPInvoke.CCameraControlImpl__StopSequence(this.m_oNativeHandle, CameraNumber, _Sequence, NewSequenceName);
        }

        /// <summary>
        /// CameraNum plays the same role as CameraNumber elsewhere; as with StartTour, no result is
        /// returned.
        /// </summary>
        public void StopTour(int CameraNum) {
            CameraControlPInvoke.CCameraControlImpl__StopTour(this.m_oNativeHandle, CameraNum);
        }

        /// <summary>
        /// Takes only the camera number; the native result is returned as EnumCCResult.
        /// </summary>
        public EnumCCResult SyncTime(int CameraNum) {
            return (EnumCCResult)CameraControlPInvoke.CCameraControlImpl__SyncTime(this.m_oNativeHandle, CameraNum);
        }
    }
}
