/*
 * Wraps one native IP-camera catalogue object and forwards each query with the wrapper's handle.
 * Enum arguments are cast to int before crossing, while long arguments go through unchanged.
 * Results come back in three shapes: structs returned directly, strings, and pairs of variants
 * decoded by VariantSerializer into plain objects through out parameters. Two of the strings hold
 * hex numbers that are turned into IntPtr.
 */
using System;
using System.Runtime.InteropServices;
using ATLIPCAMERALib;
using Vigil.PInvoke;
using Vigil.PInvoke.Common;
using Vigil.PInvoke.Interfaces;

namespace ATLIPCAMERALib
{
	public class IPCam : AbstractNativeObjectWrapper, IIPCam
	{
		#region CONSTRUCTORS
		public IPCam()
			: base(IPCamPInvoke.CIPCam__new, IPCamPInvoke.CIPCam__delete)
		{
		}
		#endregion
		#region METHODS
		/// <summary>
		/// The native side returns a hex string that is turned into a pointer. Parsing follows
		/// the process pointer size and throws on text that is not hex or on null.
		/// </summary>
		public IntPtr GetCproBoardName(EnumCproDIOBoardType Type)
        {
            string pVal = IPCamPInvoke.CIPCam__GetCproBoardName(m_oNativeHandle, (int)Type);
            // Example: "1A" becomes 26 in either branch. In a 32-bit process "FFFFFFFF" parses to
            // -1, because Convert.ToInt32 with base 16 reads the text as two's complement.
            return IntPtr.Size == 8 ? new IntPtr(Convert.ToInt64(pVal, 16)) : new IntPtr(Convert.ToInt32(pVal, 16));
        }

        /// <summary>
        /// DeviceType defaults to CproDIOBoardNone, so callers that only give the DIO device type
        /// can leave it out.
        /// </summary>
        public DIOCapability GetDIOCapabilities(EnumDIODeviceType Type, EnumCproDIOBoardType DeviceType = EnumCproDIOBoardType.CproDIOBoardNone)
        {
            return IPCamPInvoke.CIPCam__GetDIOCapabilities(m_oNativeHandle, (int)Type, (int)DeviceType);
        }

        public long GetDIOENDNum()
        {
            return IPCamPInvoke.CIPCam__GetDIOENDNum(m_oNativeHandle);

        }

        public IPAudioCapability GetIPAudioCapabilities(EnumIPAudioType Type)
        {
            return IPCamPInvoke.CIPCam__GetIPAudioCapabilities(m_oNativeHandle, (int)Type);
        }
        
        /// <summary>
        /// Both variants start empty and are filled by the native call through ref. Each is then
        /// decoded on its own, and the VariantEnum type details that VariantSerializer reports are
        /// dropped, so callers see only the decoded objects.
        /// </summary>
        public void GetIPAudioTalkTypes(out Object pVal1, out Object pVal2)
        {
            Variant pVal1Variant = new Variant() , pVal2Variant = new Variant();
            IPCamPInvoke.CIPCam__GetIPAudioTalkTypes(m_oNativeHandle, ref pVal1Variant, ref pVal2Variant);
            pVal1 = VariantSerializer.Deserialize(pVal1Variant, out VariantEnum _, out VariantEnum _);
            pVal2 = VariantSerializer.Deserialize(pVal2Variant, out VariantEnum _, out VariantEnum _);
        }

        /// <summary>
        /// Returns a pointer parsed from a hex string, with the same pointer-size parsing and exceptions as
        /// GetCproBoardName.
        /// </summary>
        public IntPtr GetIPAudioTalkURL(EnumIPAudioTalkType AudioTalkType)
        {
            string pVal = IPCamPInvoke.CIPCam__GetIPAudioTalkURL(m_oNativeHandle, (int)AudioTalkType);
            return IntPtr.Size == 8 ? new IntPtr(Convert.ToInt64(pVal, 16)) : new IntPtr(Convert.ToInt32(pVal, 16));
        }

        /// <summary>
        /// Uses the same fill-then-decode pattern as GetIPAudioTalkTypes, with one
        /// VariantSerializer call per out parameter.
        /// </summary>
        public void GetIPAudioTypes(out Object pVal1, out Object pVal2)
        {
            Variant pVal1Variant = new Variant(), pVal2Variant = new Variant();
            IPCamPInvoke.CIPCam__GetIPAudioTypes(m_oNativeHandle, ref pVal1Variant, ref pVal2Variant);
            pVal1 = VariantSerializer.Deserialize(pVal1Variant, out VariantEnum _, out VariantEnum _);
            pVal2 = VariantSerializer.Deserialize(pVal2Variant, out VariantEnum _, out VariantEnum _);
        }


        public string GetIPAudioURL(EnumIPAudioType AudioType)
        {
            return IPCamPInvoke.CIPCam__GetIPAudioURL(m_oNativeHandle, (int)AudioType);

        }

        public IPCameraCapability GetIPCamCapabilities(EnumIPCameraType Type)
        {
            return IPCamPInvoke.CIPCam__GetIPCamCapabilities(m_oNativeHandle, (int)Type);
        }

        public IPCameraDefaultSettings GetIPCamDefaultSettings(EnumIPCameraType Type)
        {
            return IPCamPInvoke.CIPCam__GetIPCamDefaultSettings(m_oNativeHandle, (int)Type);
        }

        public IPCameraStreamCapability GetIPCamStreamCapabilities(EnumIPCameraType Type, eIPCameraStreamType StreamType)
        {
            return IPCamPInvoke.CIPCam__GetIPCamStreamCapabilities(m_oNativeHandle, (int)Type, (int)StreamType);
        }

        /// <summary>
        /// Type is a long passed straight to native code, unlike the enum-typed queries. The two
        /// out values are decoded the same way as in GetIPCamTypes.
        /// </summary>
        public void GetIPCamStreamTypes(long Type, out Object pVal, out Object pVal2)
        {
            Variant pValVariant = new Variant(), pVal2Variant = new Variant();
            IPCamPInvoke.CIPCam__GetIPCamStreamTypes(m_oNativeHandle, Type, ref pValVariant, ref pVal2Variant);
            pVal = VariantSerializer.Deserialize(pValVariant, out VariantEnum _, out VariantEnum _);
            pVal2 = VariantSerializer.Deserialize(pVal2Variant, out VariantEnum _, out VariantEnum _);
        }

        public void GetIPCamTypes(out Object pVal, out Object pVal2)
        {
            Variant pValVariant = new Variant(), pVal2Variant = new Variant();
            IPCamPInvoke.CIPCam__GetIPCamTypes(m_oNativeHandle, ref pValVariant, ref pVal2Variant);
            pVal = VariantSerializer.Deserialize(pValVariant, out VariantEnum _, out VariantEnum _);
            pVal2 = VariantSerializer.Deserialize(pVal2Variant, out VariantEnum _, out VariantEnum _);
        }

        /// <summary>
        /// newVal, FPS and Channel are forwarded unchanged alongside the two enums cast to int. The
        /// URL string comes straight from the native call.
        /// </summary>
        public string GetIPCamURL(EnumIPCameraType CameraType, eIPCameraStreamType StreamType, string newVal, long FPS, long Channel)
        {
            return IPCamPInvoke.CIPCam__GetIPCamURL(m_oNativeHandle, (int)CameraType, (int)StreamType, newVal, FPS, Channel);
        }

        /// <summary>
        /// Takes the camera type as a raw long, so values outside EnumIPCameraType can be passed
        /// and are judged only by the native side.
        /// </summary>
        public bool IsIPCameraControl(long Type)
        {
            return IPCamPInvoke.CIPCam__IsIPCameraControl(m_oNativeHandle, Type);
        }
        #endregion
    }
}
