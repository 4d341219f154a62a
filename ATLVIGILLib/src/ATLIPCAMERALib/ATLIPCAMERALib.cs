/*
 * Declares COM dispatch contracts for IP video devices. IMisc takes a type, address, port,
 * credentials and channel and returns a bool. IIPCam returns capability, default-setting and URL
 * data keyed by the type enums below. IONVIF reads and writes one device's relay, digital-input,
 * audio and video settings. The structs carry that data across the COM boundary, and the enums
 * number the camera, audio, talk-back, DIO and board types; since values cross COM as plain
 * integers, each enum's numbering is part of the contract.
 */
using System;
using System.Runtime.InteropServices;

namespace ATLIPCAMERALib;

#region Interfaces

[ComImport,
Guid("E8F1335E-303F-4158-A860-6F924DB82E45"),
InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface IMisc
{
	[DispId(1)]
	bool VerifyConnection(long Type, string IP, long Port, string Username, string Password, long Channel);
}
[ComImport,
Guid("D6BCF007-380A-4BDE-B23D-47954118E2D1"),
InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface IIPCam {
	/// <summary>
	/// The list methods return two untyped out objects each rather than typed arrays, so callers
	/// must cast both results themselves.
	/// </summary>
	[DispId(1)]
	void GetIPCamTypes(out object pVal, out object pVal2);
	/// <summary>
	/// Takes the camera type as long, unlike its neighbours that take EnumIPCameraType, so an enum
	/// value must be cast when passed.
	/// </summary>
	[DispId(2)]
	void GetIPCamStreamTypes(long Type, out object pVal, out object pVal2);
	[DispId(3)]
	IPCameraCapability GetIPCamCapabilities(EnumIPCameraType Type);
	[DispId(4)]
	string GetIPCamURL(EnumIPCameraType CameraType, eIPCameraStreamType StreamType, string newVal, long FPS, long Channel);
	[DispId(5)]
	IPCameraDefaultSettings GetIPCamDefaultSettings(EnumIPCameraType Type);
	[DispId(6)]
	void GetIPAudioTypes(out object pVal1, out object pVal2);
	[DispId(7)]
	string GetIPAudioURL(EnumIPAudioType AudioType);
	[DispId(8)]
	IPAudioCapability GetIPAudioCapabilities(EnumIPAudioType Type);
	[DispId(9)]
	bool IsIPCameraControl(long Type);
	/// <summary>
	/// DeviceType is optional; when it is left out, C# fills in CproDIOBoardNone at the call site,
	/// so only callers that name a board need to pass it.
	/// </summary>
	[DispId(10)]
	DIOCapability GetDIOCapabilities(EnumDIODeviceType Type, EnumCproDIOBoardType DeviceType = EnumCproDIOBoardType.CproDIOBoardNone);
	[DispId(11)]
	void GetIPAudioTalkTypes(out object pVal1, out object pVal2);
	/// <summary>
	/// Returns a raw pointer rather than a string as GetIPAudioURL does, so the caller must marshal
	/// it to text itself; GetStreamURI and GetCproBoardName return pointers the same way.
	/// </summary>
	[DispId(12)]
	IntPtr GetIPAudioTalkURL(EnumIPAudioTalkType AudioTalkType);
	[DispId(13)]
	long GetDIOENDNum();
	[DispId(14)]
	IPCameraStreamCapability GetIPCamStreamCapabilities(EnumIPCameraType Type, eIPCameraStreamType StreamType);
	[DispId(15)]
	IntPtr GetCproBoardName(EnumCproDIOBoardType Type);
}

[ComImport,
Guid("C1388E4D-38CB-4005-8165-B413AAE51109"),
InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface IONVIF
{
	/// <summary>
	/// InitSettings is the only member here that takes address, credentials, port and ID; every
	/// other member takes just tokens, strings or settings structs.
	/// </summary>
	[DispId(1)]
	bool InitSettings(string strIPAddress, string strUserName, string strPassWord, long Port, long ID);
	[DispId(2)]
	IntPtr GetStreamURI(string ProfileToken);
	/// <summary>
	/// The Get methods fill in the caller's settings struct, passed by reference.
	/// </summary>
	[DispId(3)]
	void GetRelayOutputSettings(ref RelayOutputInfo pSettings);
	/// <summary>
	/// Set methods take the struct by value and report success as bool; nothing is written back
	/// into the caller's copy.
	/// </summary>
	[DispId(4)]
	bool SetRelayOutputSettings(SetRelayOutput pSettings);
	[DispId(5)]
	bool TestRelayOutput(string RelayOutputToken, string LogicState);
	[DispId(6)]
	bool SetAudioSourceSettings(AudioSourceConfig pSettings);
	[DispId(7)]
	void GetAudioSourceSettings(string Token, ref AudioSourceConfig pSettings);
	[DispId(8)]
	void GetAudioSourceConfigurationOptions(string AudioSourceToken, ref AudioSourceOptions pOptoins);
	[DispId(9)]
	bool SetAudioEncoderSettings(AudioEncoderConfig pSettings);
	[DispId(10)]
	void GetAudioEncoderSettings(string AudioEncoderToken, ref AudioEncoderConfig pSettings);
	[DispId(11)]
	void GetAudioEncoderConfigurationOptions(string AudioEncoderToken, ref AudioEncoderOptions pOptoins);
	[DispId(12)]
	void GetDigitalInputSettings(ref DigitalInputInfo pSettings);
	[DispId(13)]
	bool SetDigitalInputSettings(SetDigitalInput pSettings);
	[DispId(14)]
	bool TestDigitalInput(string DigitalInputToken);
	[DispId(15)]
	void GetProfileInfo(ref ProfileInfo pInfo);
	[DispId(16)]
	void GetVideoEncoderSettings(string ProfileToken, ref VideoEncoderConfig pSettings);
	[DispId(17)]
	void GetVideoEncoderConfigurationOptions(string ProfileToken, string VideoEncoderToken, ref VideoEncoderOptions pOptions);
	[DispId(18)]
	void GetVideoSourceSettings(string ProfileToken, ref VideoSourceConfig pSettings);
	[DispId(19)]
	void GetVideoSourceConfigurationOptions(string ProfileToken, string VideoSourceToken, ref VideoSourceOptions pOptoins);
	[DispId(20)]
	bool SetVideoSourceSettings(VideoSourceConfig pSettings);
	[DispId(21)]
	bool SetVideoEncoderSettings(VideoEncoderConfig pSettings);
	[DispId(22)]
	void GetAudioEncodersInfo(ref AudioEncodersInfo pInfo);
	[DispId(23)]
	void GetDeviceInfo(ref DeviceInfo pInfo);
}
#endregion
#region Structs

/// <summary>
/// The b-prefixed flags are typed int rather than bool, so they are read and set as integers.
/// eComType holds EnumPeripheralCommPortType values, most of which are negative.
/// </summary>
public struct DIOCapability
{
	public string bstrDeviceName;
	public int nInputNums;
	public int nOutputNums;
	public string bstrDefaultUserName;
	public string bstrDefaultPassword;
	public int nIPPort;
	public EnumPeripheralCommPortType eComType;
	public int nComAddress;
	public int bValiadation;
	public int bIsComDIO;
	public int bIsIPDIO;
	public int bIsLanlanexDIO;
	public int bIsLanlanexUSBDIO;
	public int bIsLanlanexMaster;
	public int bSupportVariableChannels;
	public int bIsPortLocked;
}
public struct IPAudioCapability
{
	public int bRTSPAudio;
	public int nPort;
	public int nDefaultTimeout;
	public string bstrDefaultUserName;
	public string bstrDefaultPassword;
}
public struct AudioCodecInfo
{
	public string sEnabled;
	public string sAudioCodec;
	public string sAudioSampleRate;
	public string sAudioBitRate;
}
public struct AudioEncoderConfig
{
	public string sAudioEncoderToken;
	public string sAudioEncoderName;
	public string sAudioEncoderMode;
	public int nAudioSampleRate;
	public int nAudioBitRate;
}
public struct AudioEncoderOptions
{
	public string sAudioEncoderMode;
	public int nAudioSampleRate;
	public int nAudioBitRate;
}

public struct AudioEncodersInfo
{
	public string sAudioEncoderToken;
	public string sAudioEncoderName;
}

/// <summary>
/// Enabled state and volumes are strings here, while AudioSourceOptions gives the volume bounds as
/// ints, so checking a volume against its range means parsing it first.
/// </summary>
public struct AudioSourceConfig
{
	public string sEnabled;
	public string sAudioSourceToken;
	public string sMicVolume;
	public string sSpeakerVolume;
	public string sAudioSourceMode;
}
public struct AudioSourceInfo
{
	public string sEnabled;
	public string sMicVolume;
	public string sSpeakerVolume;
	public string sAudioSourceMode;
}
public struct AudioSourceOptions
{
	public string sAudioSourceToken;
	public int nMinMicVolume;
	public int nMaxMicVolume;
	public int nMinSpeakerVolume;
	public int nMaxSpeakerVolume;
	public string sAudioSourceMode;
}
public struct DeviceInfo
{
	public string sManufacturer;
	public string sModel;
	public string sFirmwareVersion;
	public string sSerialNumber;
}
public struct DigitalInputInfo
{
	public int nDigitalInputCount;
	public string sDigitalInputToken;
	public string sDigitalInputMode;
}
#endregion

#region enum
/// <summary>
/// Implicit values run from 0 to 4, with CproDIOBoardEnd at 4 after the three boards.
/// </summary>
public enum EnumCproDIOBoardType
{
	CproDIOBoardNone = 0,
	CproDIOBoard0404,
	CproDIOBoard1604,
	CproDIOBoard1616,
	CproDIOBoardEnd
}
/// <summary>
/// Values are implicit and sequential: DIOExternalAlarm is 21 and DIOEnd is 45. Inserting a member
/// anywhere before DIOEnd shifts every later number, moves the aliases with it, and changes the
/// integers that cross COM.
/// </summary>
public enum EnumDIODeviceType
{
	DIODeviceNone = 0,
	DIOLanlaNex,
	DIOLanlaNexUSB,
	DIOADAM4068,
	DIOADAM6060,
	DIOLanlaNexOnBoard,
	DIOADAM4052,
	DIOACTiEncoder,
	DIOLoopbackDevice,
	DIODCtrls7616,
	DIOHikIPCamera,
	DIOBoschIP,
	DIOACTiCamera,
	DIOArecont,
	DIOONVIF,
	DIOPSIA,
	DIOExternalServer,
	DIOAxis,
	DIOCNB,
	DIOSamsung,
	DIOSamsungNew,
	DIOExternalAlarm,
	DIOSanyo,
	DIOVivotek,
	DIOBrickcom,
	DIOAirLive,
	DIOHikIPCamera2,
	DIOVideoIQ,
	DIOIkegami,
	DIOInovonics,
	DIORaytec,
	DIOVirtualSonitrolModule,
	DIOHunt,
	DIOSMBus,
	DIODS1H03,
	DIODC1204,
	DIOV250,
	DIOBeward,
	DIOV500,
	DIOV250_16POE,
	DIOV250_8POE,
	DIOCPro,
	DIOCProOnBoard,
	DIOCProV250,
	DIOADAM6050,
	DIOEnd,
	// Names 001 uses for the values above; the device whose inputs carry alarm messages and IDs
	// is the external alarm.
	COMARTLAN = DIOLanlaNex,
	NumberOfTypes = DIOEnd,
	DIODEVICETYPE_CPRODIOBOX = DIOCPro,
	/// <summary>
	/// eDIOCustom and DIO_DVR both equal 21, so a switch cannot list them as separate cases.
	/// </summary>
	eDIOCustom = DIOExternalAlarm,
	DIO_DVR = DIOExternalAlarm
}
public enum EnumAsyncDIORequestType
{
	AsyncGetDI = 0,
	AsyncGetDO,
	AsyncSetDO,
	AsyncQueryDIOHealth,
	AsyncEnd
}
public enum EnumCaptureCardFamily
{
	CaptureCardFamilyNone = 0,
	CaptureCardFamilyLanlaNexOnBoardDIO,
	CaptureCardFamilyLanlaNexExternalDIO,
	CaptureCardFamilyACTI,
	CaptureCardFamilyEnd
}
public enum EnumIPAudioTalkType
{
	ipAudioTalkNone = 0,
	ipAudioTalkHik,
	ipAudioTalkMobotix,
	ipAudioTalkIQeye,
	ipAudioTalkNA702T,
	ipAudioTalkSanyo,
	ipAudioTalkBrickcom,
	ipAudioTalkHik2,
	ipAudioTalkActi,
	ipAudioTalkONVIF,
	ipAudioTalkBeward,
	ipAudioTalkSIP,
	ipAudioTalkCpro,
	ipLastAudioTalk,
	// Names 001 uses; the two after the list end have no native type.
	WEB_VOIP_SIP = ipAudioTalkSIP,
	/// <summary>
	/// ipLastAudioTalk is 13, so these sit at 14 and 15; adding a native talk type before
	/// ipLastAudioTalk would push it to 14, equal to AXIS_VAPIX_47.
	/// </summary>
	AXIS_VAPIX_47 = 14,
	PELCO = 15
}
public enum EnumIPAudioType
{
	ipAudioNone = 0,
	ipAudioAxis,
	ipAudioSonyRZ25,
	ipAudioPanasonicNP1004,
	ipAudioMessoa,
	ipAudioHikVision,
	ipAudioONVIF,
	ipAudioPSIA,
	ipAudioSanyo,
	ipAudioCNB,
	ipAudioSamsung,
	ipAudioOpenEye,
	ipAudioIQeye,
	ipAudioHunt,
	ipAudioMobotix,
	ipAudioActi,
	ipAudioRTSP,
	ipAudioVivotek,
	ipAudioBrickcom,
	ipAudioAirLive,
	ipAudioHikVision2,
	ipAudioVideoIQ,
	ipAudioIkegami,
	ipAudioBosch,
	ipAudioFlexwatch,
	ipAudioArecont,
	ipAudioUDP,
	ipAudioUDP2,
	ipAudioV250,
	ipAudioBeward,
	ipAudioCpro,
	ipAudioAxis2,
	ipLastAudio
}
/// <summary>
/// Implicit values run from 0 to ipLastCam at 76; for example ipHikVision is 22, ipONVIF 40, ipUDP
/// 46 and ipCpro 73.
/// </summary>
public enum EnumIPCameraType
{
	ipHTTP = 0,
	ipAxis,
	ipActi,
	ipHTTPServerPush,
	ipIQEye,
	ipPanasonicNP1004,
	ipArecont,
	ipPanasonicNM100,
	ipPanasonicNW474S,
	ipImagia,
	ipSanyo,
	ipBosch,
	ipJVC,
	ipSony,
	ipToshiba,
	ipMessoa,
	ipMeritLilin,
	ipCanonVBC50x,
	ipSanyoP95,
	ipVigil,
	ipVivoTek,
	ipArecontHTTP,
	ipHikVision,
	ipPelcoIP110,
	ipASoni,
	ipStarDot,
	ipLumenera,
	ipSentry360,
	ipFileStream,
	ipMobotix,
	ipFuHo,
	ipAvTech,
	ipWin4Net,
	ipCamTron,
	ipRTSP,
	ipDLink,
	ipGSP,
	ipMultipleCameras,
	ipPelcoSarix,
	ipPSIA,
	ipONVIF,
	ipUSB,
	ipBoschVIP1600,
	ipGKB,
	ipDLink5300,
	ipArktan,
	ipUDP,
	ipCNB,
	ipSamsung,
	ipOpenEye,
	ipPanasonicSF336,
	ipHunt,
	ipSanyoHD4600,
	ipSamsungNew,
	ipActiNew,
	ipActiACD2000,
	ipBrickcom,
	ipKinect,
	ipAirLive,
	ipHikVision2,
	ipVideoIQ,
	ipIkegami,
	ipFlexwatch,
	ipEYEsurv,
	ipUbiquiti,
	ipPanasonicHCM581,
	ipDedicatedMicros,
	ipHeightStrip,
	ipCentralStation,
	ipUDP2,
	ipBeward,
	ipAlarmStation,
	ipViion,
	ipCpro,
	ipAxis2,
	ipVivoTekNew,
	ipLastCam,
	// Names 001 uses for the types above (the VISIX-IP cameras by their analytics device).
	AXIS_CAMERA = ipAxis,
	ONVIF_CAMERA = ipONVIF,
	/// <summary>
	/// ONVIF_CAMERA and IPCAM_ONVIF both equal 40, and IPCam_Hikvision and eIPCAMERA_TYPE_HIK both
	/// equal 22. Each pair is one value, so a switch may list only one name of a pair, and ToString
	/// may return either.
	/// </summary>
	IPCAM_ONVIF = ipONVIF,
	IPCam_Hikvision = ipHikVision,
	IPCam_Vigil = ipVigil,
	IP_VIDEOIQ = ipVideoIQ,
	IP_VISIXIP_A = ipUDP,
	IP_VISIXIP_A_LOGIC = ipUDP2,
	IP_VISIXIP = ipHikVision2,
	IP_VISIXIPB = ipCpro,
	eIPCAMERA_TYPE_ACM = ipActi,
	eIPCAMERA_TYPE_HIK = ipHikVision,
	eIPCAMERA_TYPE_AXIS = ipAxis,
	// Types 001 names that the list lacks; past ipLastCam, so no native type.
	IPCam_Dahua = 77,
	Couchtech = 78
}
/// <summary>
/// Values are explicit and zero or negative; ePeripheralCommPortTypeEnd at -256 lies below all the
/// others, and the Dummy and IpNetwork aliases equal 0 and -128.
/// </summary>
public enum EnumPeripheralCommPortType
{
	eNoPeripheralCommPort = 0,
	eLanlanexMasterPeripheralCommPort = -1,
	eLanlanexUSBPeripheralCommPort = -2,
	eIPSerialPort = -128,
	ePeripheralCommPortTypeEnd = -256,
	ePeripheralCommPortDummy = eNoPeripheralCommPort,
	ePeripheralCommPortIpNetwork = eIPSerialPort
}
#endregion
