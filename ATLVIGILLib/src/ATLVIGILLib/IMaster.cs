namespace ATLVIGILLib
{
#if DUPLICATE_COPY // another copy of this type is built (see README)
/// <summary>
/// Values are numbered from zero in declaration order, so new board types must be added at the end
/// or stored values will map to the wrong board.
/// </summary>
public enum eLanlanexBoard
	{
	eLanlanex_Unknown,
	eLanlanex_CDvr03_PCI,
	eLanlanex_CDvr03,
	eLanlanex_CDvr06S,
	eLanlanex_CDvr06,
	eLanlanex_CDvr08,
	eLanlanex_CDvr13,
	eLanlanex_CDvr04
	};

#endif
public interface IMaster 
	{
	int    CameraCount	{ get; }
	int	   AudioChannelCount { get; }
	void   Initialize();
	/// <summary>
	/// The flag decides whether the watchdog is disabled as part of shutdown.
	/// </summary>
	void   Shutdown( bool pbDisableWatchdog );
	eLanlanexBoard DVRBoard { get; }
	void ResetWatchdog();
	void Reboot(bool ShutDown);
	void LiveMonitor(int Channel, string szCameraName, int MonitorNumber, bool SaveMonitorState );
	int		Banks { get; }
	int		MaxFPSPerBank { get; }
	int		MaxFPSHiResPerBank { get; }
	void	TestWatchdog();
	string	AppPath { get; set; }
	void	StopWatchdog();
	int		GetVersion(int MinVersion);
	bool	IsDriveWriteable( string strDrive, bool Async);
	string	HardwareId { get; }
	/// <summary>
	/// Sizes come back as decimal out parameters, and the bool result reports whether the query
	/// succeeded, so ignore the outputs when it is false.
	/// </summary>
	bool	GetDriveFreeSpace(string strDrive, out decimal lpFreeBytesAvailableToCaller, out decimal lpTotalNumberOfBytes, bool Async );
	string	BoardRevisionId { get; }
	int		OverlayBoard { get; }
	bool	TVOutBoard { get; }
	bool	VoiceBoard { get; }
	void	CancelTestServerPushSettings();
	string[]	AudioDevices();
	bool	TestServerPushSettings( string strPath, string strUserName, string strPassword, int Timeout, out string sErrorDesc);
	bool	VFSCacheError { get; }
	bool	 IsOverlayLightInstalled { get; }
	bool	IsHeraInstalled { get; }
	string	FPGARevID { get; }
	/// <summary>
	/// The board's full digitizing capacity, which can exceed CameraCount when the board is only
	/// partly enabled.
	/// </summary>
	int		MaxVCapChannels { get; } // returns the maximum possible digitizing capability of the board. Use CameraCount for current digitizing capability.
	void	LiveMonitorOSD(bool On, int Channel, string szCameraName, int MonitorNumber );
	int		CamerasPerBank { get;}
	int		HikChannelCount { get; } // Number of Hikvision cameras
	string	GUID { get; }
	bool	HikSupportNonRealTime { get; } // Does the current software on the card support non real time feature ?
	bool	HikNonRealTime { get; } // Is the non real time feature enabled ?
	int		MaxMonitors { get; }
	int		ExBanks { get; }
	int		RegIPCameraCount { get; }
	int		RegALCameraCount { get; }
	int		HWCameraCount { get; }
	void	SetUserLoginEvent();
	int		Hik43xxCardSlotNum { get; }
	int		MDITVOutNumbers { get; }
	int		Hik43xxCardChannelTotalNum { get; }
	void	RefreshDrives(bool Async); // updates the hddinfo with the current drives inserted
	int		RegCSCameraCount { get; }
	bool	IsV250AnalogUtilityRunning { get; set; }
	/// <summary>
	/// Returns a bool so the caller can tell whether the second stage of start-up succeeded after
	/// Initialize.
	/// </summary>
	bool	 FinishInitialize();
	string	WindowsVersion { get; }
	int		Ram { get; }
	string	CPUInfo { get; }
	string	SerialNo { get;}
	string	ModelNo { get; }
	}
}
