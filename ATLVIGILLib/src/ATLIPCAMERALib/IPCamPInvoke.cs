/*
 * Declares managed mirrors of native camera-settings data and the entry points of
 * libvigilipcamerasettings.so that return it. A caller creates a native object with CIPCam__new
 * and passes that pointer, wrapped in a HandleRef, as self to each query. Results come back as
 * by-value structs, copied ANSI strings, or pairs of ref Variants. The static class holds only
 * extern declarations and keeps no managed state.
 */
using System;
using System.Runtime.InteropServices;
namespace ATLIPCAMERALib
{
	/// <summary>
	/// CIPCam__GetIPCamCapabilities returns this struct by value. With the default sequential
	/// layout, fields map to native memory in declaration order, so adding, removing or reordering
	/// a field shifts every field after it. The string fields are read from native char pointers,
	/// and every prefixed flag or type field is a plain 4-byte int.
	/// </summary>
	public struct IPCameraCapability
	{
		public string bstrWebCaption;
		public string bstrURLCaption;
		public int bURLEnabled;
		public int bCmdURLEnabled;
		public int bCmdWebEnabled;
		public int bTimeoutEnabled;
		public int bStreamTypeEnabled;
		public int bRecompressEnabled;
		public int bFastDecompressEnabled;
		public int bPasswordEnabled;
		public int bAddressEnabled;
		public int bChannelEnabled;
		public int bDIOEnabled;
		public int bAudioEnabled;
		public int bCameraControlEnabled;
		public int bAudioTalkEnabled;
		public int bSubStreamEnabled;
		public int bIsJPEG;
		public int bIsMPEG4;
		public int bSupportHTTP;
		public int bSupportRTSP;
		public int bSupportAudioRTSP;
		public int bSupportWebInterface;
		public int eAudioType;
		public int eAudioTalkType;
		public int eCameraControlType;
		public int eDIODeviceType;
	}

	/// <summary>
	/// CIPCam__GetIPCamDefaultSettings returns this struct, and the same order rule holds. The two
	/// string fields come back as copies of native strings.
	/// </summary>
	public struct IPCameraDefaultSettings
	{
		public int nDataPort;
		public int nRTSPPort;
		public int nCameraNumber;
		public int nDefaultTimeout;
		public string bstrDefaultUserName;
		public string bstrDefaultPassword;
		public int bDIO;
		public int bCameraControl;
		public int bAudio;
		public int bAudioTalk;
		public int bSubStream;
		public int bFastDecompress;
		public int bRecompress;
		public int bVerifyURL;
		public int bRTSPOverTCP;
	}
	/// <summary>
	/// Each member has an explicit value, so renumbering one changes the integer a cast produces.
	/// Related members sit one apart: eIPCameraH264 is 536870912, and its Sub, Ex and SubEx forms
	/// are 536870913 to 536870915.
	/// </summary>
	public enum eIPCameraStreamType
	{
		eIPCameraJPEG = 0,
		eIPCameraJPEG2 = 1,
		eIPCameraJPEG3 = 2,
		eIPCameraMPEG4 = 268435456,
		eIPCameraMPEG4Multicast = 268435457,
		eIPCameraMPEG4Acti20 = 268435458,
		eIPCameraMPEG4Sub = 268435459,
		eIPCameraH263 = 402653184,
		eIPCameraH263Sub = 402653185,
		eIPCameraH264 = 536870912,
		eIPCameraH264Sub = 536870913,
		eIPCameraH264Ex = 536870914,
		eIPCameraH264SubEx = 536870915,
		eIPCameraRTSPJPEG = 553648128,
		eIPCameraJPEG2K = 805306368,
		/// <summary>
		/// This is an alias, not a new value: it equals eIPCameraH264Sub (536870913). A switch
		/// cannot list both as cases, and ToString on that value may return either name.
		/// </summary>
		IPCAM_SUB_STREAM = eIPCameraH264Sub
	}

	/// <summary>
	/// CIPCam__GetIPCamStreamCapabilities returns this struct. Only bSubStreamEnabled has a
	/// descriptive name, but the reserved ints and strings must keep their count and order, because
	/// the whole struct is copied field by field.
	/// </summary>
	public struct IPCameraStreamCapability
	{
		public int bSubStreamEnabled;
		public int bReserved1;
		public int bReserved2;
		public int bReserved3;
		public int bReserved4;
		public int bReserved5;
		public int bReserved6;
		public int bReserved7;
		public int bReserved8;
		public int bReserved9;
		public int bReserved10;
		public int bReserved11;
		public int bReserved12;
		public int bReserved13;
		public int bReserved14;
		public int bReserved15;
		public int bReserved16;
		public int bReserved17;
		public int bReserved18;
		public int bReserved19;
		public int bReserved20;
		public int nReserved1;
		public int nReserved2;
		public int nReserved3;
		public int nReserved4;
		public int nReserved5;
		public string sReserved1;
		public string sReserved2;
		public string sReserved3;
		public string sReserved4;
		public string sReserved5;
	}

	/// <summary>
	/// HandleRef keeps the object it wraps reachable until each call returns, so the garbage
	/// collector cannot reclaim that wrapper during a native call.
	/// </summary>
	public static class IPCamPInvoke
	{
		/// <summary>
		/// This returns the raw pointer that the other entry points take as self, once it is
		/// wrapped in a HandleRef.
		/// </summary>
		[DllImport("libvigilipcamerasettings.so", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		public static extern IntPtr CIPCam__new();
		[DllImport("libvigilipcamerasettings.so", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		public static extern void CIPCam__delete([In, Out] HandleRef self);
		/// <summary>
		/// For a string return, the marshaller copies the native text into a managed string and
		/// then frees the native buffer. The same applies to every string-returning entry point
		/// here.
		/// </summary>
		[DllImport("libvigilipcamerasettings.so", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		public static extern string CIPCam__GetCproBoardName([In, Out] HandleRef self, long eType);
		[DllImport("libvigilipcamerasettings.so", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		public static extern DIOCapability CIPCam__GetDIOCapabilities([In, Out] HandleRef self, long nType, long eDeviceType);
		[DllImport("libvigilipcamerasettings.so", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		public static extern long CIPCam__GetDIOENDNum([In, Out] HandleRef self);
		[DllImport("libvigilipcamerasettings.so", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		public static extern IPAudioCapability CIPCam__GetIPAudioCapabilities([In, Out] HandleRef self, long nType);
		/// <summary>
		/// Both Variants are passed by ref, so the caller supplies initialized storage and the
		/// native side can write into either. The other Get...Types calls follow the same pattern.
		/// </summary>
		[DllImport("libvigilipcamerasettings.so", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		public static extern void CIPCam__GetIPAudioTalkTypes([In, Out] HandleRef self, ref Vigil.PInvoke.Common.Variant pVal1, ref Vigil.PInvoke.Common.Variant pVal2);
		[DllImport("libvigilipcamerasettings.so", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		public static extern string CIPCam__GetIPAudioTalkURL([In, Out] HandleRef self, long nAudioTalkType);
		[DllImport("libvigilipcamerasettings.so", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		public static extern void CIPCam__GetIPAudioTypes([In, Out] HandleRef self, ref Vigil.PInvoke.Common.Variant pVal1, ref Vigil.PInvoke.Common.Variant pVal2);
		[DllImport("libvigilipcamerasettings.so", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		public static extern string CIPCam__GetIPAudioURL([In, Out] HandleRef self, long nAudioType);
		[DllImport("libvigilipcamerasettings.so", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		public static extern IPCameraCapability CIPCam__GetIPCamCapabilities([In, Out] HandleRef self, long nType);
		[DllImport("libvigilipcamerasettings.so", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		public static extern IPCameraDefaultSettings CIPCam__GetIPCamDefaultSettings([In, Out] HandleRef self, long nType);
		[DllImport("libvigilipcamerasettings.so", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		public static extern IPCameraStreamCapability CIPCam__GetIPCamStreamCapabilities([In, Out] HandleRef self, long nType, long nStreamType);
		[DllImport("libvigilipcamerasettings.so", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		public static extern void CIPCam__GetIPCamStreamTypes([In, Out] HandleRef self, long nType, ref Vigil.PInvoke.Common.Variant pVal1, ref Vigil.PInvoke.Common.Variant pVal2);
		[DllImport("libvigilipcamerasettings.so", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		public static extern void CIPCam__GetIPCamTypes([In, Out] HandleRef self, ref Vigil.PInvoke.Common.Variant pVal, ref Vigil.PInvoke.Common.Variant pVal2);
		[DllImport("libvigilipcamerasettings.so", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		public static extern string CIPCam__GetIPCamURL([In, Out] HandleRef self, long nCameraType, long nStreamType, string newVal, long nFPS, long nChannel);
		/// <summary>
		/// With no MarshalAs, the bool return is read as a 4-byte BOOL, so any nonzero native int
		/// becomes true.
		/// </summary>
		[DllImport("libvigilipcamerasettings.so", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		public static extern bool CIPCam__IsIPCameraControl([In, Out] HandleRef self, long nType);
	}
}
