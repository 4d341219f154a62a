using System.Runtime.InteropServices;

namespace ATLVIGILLib
{
	/// <summary>
	/// Numbering starts at 1, so 0 is no daemon type. eIPEnd is one past the last type, giving six
	/// types (eIPEnd - 1).
	/// </summary>
	public enum EnumIPDaemon
	{
		eIPData = 1,
		eIPLive,
		eIPPlayback,
		eIPCameraControl,
		eIPHTTP,
		eIPDiagnostic,
		eIPEnd,
		// Names 001 uses for the values above.
		EDMN_DATA = eIPData,
		EDMN_PLAYBACK = eIPPlayback,
		EDMN_DIAGNOSTIC = eIPDiagnostic,
		E_IPDAEMON_LIVE = eIPLive,
		E_IPDAEMON_PLAYBACK = eIPPlayback,
		eIPDaemonLive = eIPLive,
		eIPDaemonPlayback = eIPPlayback
	}

	public enum EnumAudioTalkCamera
	{
		eAudioTalkHik = 0,
		eAudioTalkIQeye,
		eAudioTalkMobotix
	}

	public enum EnumDatabaseLocationType
	{
		eDBVigilDVR = 0,
		eDBVigilPOS,
		eDBVigilAudit,
		eDBVigilVA
	}

	/// <summary>
	/// ePartEnd equals the number of partition types (9), so it can size arrays or bound loops over
	/// them.
	/// </summary>
	public enum EnumPartitionType
	{
		ePartVideoGeneral = 0,
		ePartVideoAlarm,
		ePartVideoPos,
		ePartAudioGeneral,
		ePartPosGeneral,
		ePartVACounter,
		ePartVAAlarms,
		ePartVAPos,
		ePartLockedVideo,
		ePartEnd,
		// Names 001 uses for the values above.
		PART_VID_FOOTAGE = ePartVideoGeneral,
		PART_ALARM_FOOTAGE = ePartVideoAlarm,
		PART_SALE_FOOTAGE = ePartVideoPos,
		PART_AUDIO_FOOTAGE = ePartAudioGeneral,
		PART_SALES = ePartPosGeneral,
		PART_VACNT_FOOTAGE = ePartVACounter,
		PART_VAALARM_FOOTAGE = ePartVAAlarms,
		PART_VAPOS_FOOTAGE = ePartVAPos,
		PART_FOOTAGE_LOCKED = ePartLockedVideo,
		// Settings.PartitionPriority: the partition that has priority (POS when POS space is reserved).
		PPT_LOW_PRIORITY = ePartVideoGeneral,
		PPT_HIGH_PRIORITY = ePartPosGeneral
	}

	/// <summary>
	/// Native code calls this with Cdecl. Keep the delegate instance referenced while native code
	/// may call it, or the garbage collector may reclaim it.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void ConnectionRequestDelegate(EnumIPDaemon eType, string sAddress, out bool pbAllowConnection);

	//
	// Alarm structures
	//	
	public struct AlarmAlertSettings
	{
		/// <summary>
		/// Flags are ints so each stays a 4-byte native BOOL: zero is false, anything else true.
		/// </summary>
		public int                  bEnabled;
		public int                  nRelay;
		public int                  nDwellTimeSeconds;	
		public int                  bPulsed;	
		public int                  nAutoAckTimeout;
		public int					nMonitorOut;						// 1 based - 0 if not enabled
		/// <summary>
		/// SizeConst counts characters including the terminator, so 1001 holds 1000 characters and
		/// longer text is cut off.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1001)]
		public string	sRemoteClientIPs;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1001)]
		public string	sRemoteClientDialups;
		public int					bRemoteNotify;		
		public int					bConnectAll;
		public int					nRemoteRetryAttempts;
		public int					nRemoteRetryPeriod;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 261)]
		public string sServerPushPath;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
		public string sServerPushUserName;
		/// <summary>
		/// Holds 64 characters plus the terminator.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 65)]
		public string sServerPushPassword;
		public int					nServerPushFTPTimeout;
		public int					bServerPushOverlayText;
		public int                  nAudioAlertType;			// 0 - send audio, 1 - player audio alerts, 2 audio is off
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 261)]
		public string   sAudioAlertFile;
		public int					nAlarmRequestCommand;
		/// <summary>
		/// Unlike the fixed buffers above, these strings have no MarshalAs. They are marshalled as
		/// pointers rather than inline buffers.
		/// </summary>
		public string               sAssociatedCameras;			// Record camera information if the alarm was created manually
		public string               sAssociatedAudioChannels;	
		public int					bUseSchedule;
        /// <summary>
        /// The nested struct is laid out inline, so resizing any of its buffers shifts every field
        /// after it.
        /// </summary>
        public EmailSettings        EmailSettings;
		public int                  nPredicateInput;            // Trigger action when input in pattern
		public int					bServerLocalAlarm;
		public string				sMotionAlarmRelatedChannels;
		public string				sVARuleAlarmRelatedChannels;
        public int                  nPriority;
	};
    

	public struct EmailSettings
	{
		public int                  bEnabled;
		public int					bSuppressEmail;
		public int                  bAttachStillShot;
		/// <summary>
		/// Inline buffer of 8192 characters, terminator included. It dominates the size of this
		/// struct and of AlarmAlertSettings.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8192)]
		public string               sBody;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1001)]
		public string               sRecipients;		
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1001)]
		public string               sCCRecipients;			// CC 
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1001)]
		public string               sBccRecipients;			// Bcc
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 65)]
		public string               sFrom;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 800)]
		public string               sFromName;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 65)]
		public string               sSubject;
		public int					bSleepEnabled;
		public int					nSleepTimeout;									// Current minutes until email send
		public int					dtLastSent;										// Time of last email sent
		public int					bAttachPreAlarmVideo;							// Attach Pre-Alarm Video
		public int					nPreAlarmTime;									// # of seconds before the alarm happens to begin capture
		public int eVideoFormat;			// 0 - Compress MJPEG (proprietary), 1 - MPEG4, 2 - AVI, 3 - MPEG2-IPS, 4 - H264 (MP4 format)
	};

	//
	// Analog Video Analytic structures
	//
	public struct AnalVideoCalibrationSettings
	{
		public int nMinWidth;
		public int nMinHeight;
		public int nMaxWidth;
		public int nMaxHeight;
	}


	public struct AnalVideoRuleSettings
	{
		/// <summary>
		/// Reordering or retyping fields changes the native layout, since the fields map by
		/// position.
		/// </summary>
		public int					nEnabled;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 39)]
		public string sID;	
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 101)]
		public string sName;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 101)]
		public string sPoints;
		public AnalVideoRuleType eType;
	};
	
	public enum AnalVideoRuleType
	{
		eTripwire = 0,
		eOccupancy
	}

	//
	// Hikvision API structures
	//
	public struct HikCaptionSettings
	{
		public int bShowCameraName;
		public int bShowTimestamp;
		public int bShowSiteName;
		public int bShowMonitorNumber;
		public int bTransparent;
		public int bInvertColor;
		public int nFontSize;
		public int nCameraNameOffsetX;
		public int nCameraNameOffsetY;
		public int nTimestampOffsetX;
		public int nTimestampOffsetY;
		public int nSiteNameOffsetX;
		public int nSiteNameOffsetY;
		public int nMonitorNumberOffsetX;
		public int nMonitorNumberOffsetY;
	};

	//
	// PTZ Structures
	//

	[StructLayout(LayoutKind.Sequential)]
	public struct HTTPPTZMessage
	{
		public int Camera;
		public int PanSpeed;
		public int TiltSpeed;
		public int ZoomSpeed;
		public int IrisSpeed;
		public int FocusSpeed;
		public int GotoPreset;
		public int SetPreset;
	};

	//
	//	Export Structures
	//
#if DUPLICATE_COPY // another copy of this type is built (see README)
	public enum EnumFrameCueConstants
	{
		/// <summary>
		/// eFrameCueNone is 0, so a default-initialised value means no cue.
		/// </summary>
		eFrameCueNone = 0,
		eFrameCueUIByTimestamp,
		eFrameCueUIByIndex,
		eFrameCueCodeByTimestamp,
		eFrameCueCodeByIndex
	}
#endif
}
