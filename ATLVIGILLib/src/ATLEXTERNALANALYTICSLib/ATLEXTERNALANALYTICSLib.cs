/*
 * Declares the COM dispatch contracts for an external analytics client and a scavenger, plus the
 * analytics device type enumeration they share. Both interfaces are IDispatch-only, so each call
 * resolves by its DispId attribute rather than by member position. The client pairs connection
 * settings (ports, HTTPS switch, credentials, data URL) with an event listener. The listener is
 * started against a client ID and notification window handle, queried through
 * IsEventListenerRunning, IsReceivingEvents and GetNotificationData, and ended with
 * StopEventListener.
 */
using System;
using System.Runtime.InteropServices;

namespace ATLEXTERNALANALYTICSLib;

#region Interfaces

[ComImport,
Guid("19F6BB1E-F664-4586-8061-C2A9F3ED41AD"),
InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface IExternalAnalyticsClient
{
	/// <summary>
	/// DispIds need not follow declaration order: DeviceType is 7 yet sits after 22, so any edit
	/// must keep each attribute value paired with its member.
	/// </summary>
	[DispId(4)]
	int VigilCameraNumber { get; set; }
	[DispId(8)]
	int HTTPPort { get; set; }
	[DispId(9)]
	bool UseHTTPS { get; set; }
	[DispId(10)]
	int HTTPSPort { get; set; }
	[DispId(11)]
	string Username { get; set; }
	[DispId(12)]
	string Password { get; set; }
	[DispId(13)]
	bool CollectCounters { get; set; }
	[DispId(15)]
	bool CollectStatistics { get; set; }
	[DispId(16)]
	bool CollectedDataIsPrivate { get; set; }
	[DispId(17)]
	bool DiagnosticMode { get; set; }
	[DispId(18)]
	string DataURL { get; set; }
	[DispId(22)]
	bool DisplayCountersInVigil { get; set; }
	[DispId(7)]
	eAnalyticsDeviceType DeviceType { get; set; }
	[DispId(20)]
	int AlarmEventSendDelay { get; set; }
	[DispId(21)]
	bool UseUserSettings { get; set; }

	[DispId(23)]
	void AddRuleMapping(int VigilRuleID, string RuleName, bool Silent);
	[DispId(24)]
	void StartEventListener(int ClientID, int NotificationHwnd);
	[DispId(25)]
	void StopEventListener();
	[DispId(26)]
	string GetNotificationData();
	[DispId(27)]
	bool IsEventListenerRunning();
	[DispId(28)]
	bool IsReceivingEvents();
	[DispId(29)]
	bool GetRules(out string Rules);
	[DispId(30)]
	void Initialize(eAnalyticsDeviceType Type);
	[DispId(31)]
	void StartVideoPlayer(IntPtr wndVideo);
	[DispId(32)]
	void StopVideoPlayer();
	[DispId(33)]
	bool IsRecoveringCounterData();
	[DispId(34)]
	bool IsOnboardLicenced();
}

[ComImport,
Guid("BC293485-65C4-45E4-8C04-990E5016CC75"),
InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface IScavenger
{
	[DispId(2)]
	void Start();
	[DispId(3)]
	void Stop();
}
#endregion

#region enums
/// <summary>
/// Members without explicit values count from 0, so eAnalyticsDevicebelbeTecExEx is 7 and
/// eAnalyticsDeviceLast is 8. The aliases reuse those numbers: INVALID, eUnknownAnalytics and
/// NumberOfTypes are all 8, and ePivot equals VIDEOIQ_CES at 0. ToString on such a value may return
/// any of its names.
/// </summary>
public enum eAnalyticsDeviceType
{
	eAnalyticsDeviceVideoIQ,
	eAnalyticsDeviceUDPTechnology,
	eAnalyticsDeviceSenTechCrossPoint,
	eAnalyticsDevicebelbeTec,
	eAnalyticsDevicebelbeTecEx,
	eAnalyticsDeviceHikvision,
	eAnalyticsDeviceCpro,
	eAnalyticsDevicebelbeTecExEx,
	eAnalyticsDeviceLast,
	// Names 001 uses for the values above; INVALID is the end value, which 001 reads as "no analytics".
	VIDEOIQ_CES = eAnalyticsDeviceVideoIQ,
	VISIXIPA_UDP = eAnalyticsDeviceUDPTechnology,
	CROSSPOINT_SENTECH = eAnalyticsDeviceSenTechCrossPoint,
	VISIXIPA_LOGIC = eAnalyticsDevicebelbeTec,
	VISIXIP_LOGIC = eAnalyticsDevicebelbeTecEx,
	VISIXIP_HIK = eAnalyticsDeviceHikvision,
	VISIXIPB_CPRO = eAnalyticsDeviceCpro,
	VISIXIPB_LOGIC = eAnalyticsDevicebelbeTecExEx,
	ePivot = eAnalyticsDeviceVideoIQ,
	eUnknownAnalytics = eAnalyticsDeviceLast,
	NumberOfTypes = eAnalyticsDeviceLast,
	INVALID = eAnalyticsDeviceLast
}
#endregion
