/*
 * Gathers what this server and its installed components support into one ZentaDexCaps object for a
 * remote settings client. It starts with board and host values, then queries the recorder, the IP
 * camera component, camera control, external analytics, POS, access control, local drives, the POS
 * database, the audio sources, the DIO devices and the input devices in turn. Each section fills
 * its own members of the same caps object, and one IPCam instance serves the IP camera, audio,
 * talk and DIO queries. Only the disk drive section catches exceptions, so a failure in any other
 * section ends the call with that exception.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

using Serilog;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using ATLIPCAMERALib;
using ATLVIGILLib;
using ATLCAMERACONTROLLib;
using ATLEXTERNALANALYTICSLib;


using eAudioSource = ATLVIGILLib.tagAudioSource;
using Vigil.Core;
using Vigil.Localization;

using ZentaDex.Settings.Capabilities;
using EnumPOSConnectionType = ZentaDex.Settings.Support.EnumPOSConnectionType;

using ZentaDex.Core;
using ZentaDex.Core.Analytics.External;
using ZentaDex.Core.Licensing;
using ZentaDex.Core.Users;
using ZentaDex.Core.Utils;


namespace ZentaDex.Core.DataPort.RequestHandlers
{
	internal partial class RemoteServerSettingsRequestHandler
		: RequestHandler
	{
		private ZentaDexCaps GetCapabilities()
		{
			#region Initialization

			// The stream name and type outputs are declared once and overwritten by each camera
			// type's GetIPCamStreamTypes call inside the loop.
			object ipCamNames, ipCamTypes, ipCamStreamNames = null, ipCamStreamTypes = null;
			// These receive the channel indexes from the permission checks below; they are
			// declared outside that loop, so each row records whatever values they hold after its
			// two calls.
			int permIdx = 0, audIdx = 0;

			string boardID = ServerContext.Master.HardwareId;

			// Several flags come only from the board type and the monitor count. For example,
			// SupportsMultiplexer is true for VPOST50 with MaxMonitors 2 but false with 1, and
			// true for CPROMAX or cPROMax_E with MaxMonitors 1.
			var caps = new ZentaDexCaps
			{
				BoardTypeID              = (int)ServerContext.BoardType,
				HardwareID               = boardID,
				HikSoftEncodeThreshold   = Global.GetHikSoftEncodeThreshold(),
				HikHardwareCodec         = Global.HikHardwareCodec(),
				Hik43xxCardSlotNum       = ServerContext.Master.Hik43xxCardSlotNum,
				Hik43xxCardChannelTotalNum = ServerContext.Master.Hik43xxCardChannelTotalNum,
				HikSupportNonRealTime    = ServerContext.Master.HikSupportNonRealTime,
				SerialNumber             = ServerContext.Master.GUID,
				ServerVersion            = ServerContext.ServerVersionString,
				VigilFolderPathX86       = Global.VigilFolderPathX86(),
				MaxMonitors              = ServerContext.Master.MaxMonitors,
				SupportSequenceVGA       = ServerContext.BoardType == eLanlanexBoard.VPOST50,
				HasWatchDog              = ServerContext.BoardType != eLanlanexBoard.VPOST50 &&
												ServerContext.BoardType != eLanlanexBoard.IFVAULT,
				SupportsSequence         = ServerContext.BoardType != eLanlanexBoard.IFVAULT,
				SupportsMultiplexer      = (ServerContext.BoardType == eLanlanexBoard.VPOST50 &&
												ServerContext.Master.MaxMonitors > 1) ||
											((ServerContext.BoardType == eLanlanexBoard.CPROMAX ||
												ServerContext.BoardType == eLanlanexBoard.cPROMax_E) &&
												ServerContext.Master.MaxMonitors > 0),
				LocalNetworkAdapterIPAddresses = GetLocalNetworkAdapterIPs(),
				IsLinux                  = OperatingSystem.IsLinux(),
				DirectorySeparator       = Path.DirectorySeparatorChar,
				InvalidFileChars         = Path.GetInvalidFileNameChars(),
			};
			#endregion
			#region Active Cameras

			int[] activeCameras = ServerContext.Recorder.get_ActiveCameras(true);

			// The loop starts at index 1 and runs through the upper bound, so element 0 is never
			// read. List entry k describes element k+1; an upper bound of 16 gives 16 flags.
			for(int i = 1; i <= activeCameras.GetUpperBound(0); i++)
			{
				caps.ActiveAnalogChannels.Add(activeCameras[i] != 0);
			}

			#endregion
			#region IP Cameras

			IPCam ipCam = new IPCam();

			ipCam.GetIPCamTypes(out ipCamNames, out ipCamTypes);

			// The bound runs from 1 to Length inclusive, so the name and type arrays are expected
			// to be indexed from 1. A length of N then reads indices 1 through N, and the two
			// arrays are read in step.
			for(int i = 1; i <= (ipCamNames as Array).Length; i++)
			{
				EnumIPCameraType ipCamType = (EnumIPCameraType)(ipCamTypes as Array).GetValue(i);
				IPCameraCapability camCaps = ipCam.GetIPCamCapabilities(ipCamType);
				// The camera detection flag is set for ONVIF, AXIS, Couchtech, the type with value
				// 69 and the value -1; every other type reports false.
				bool supportsDetectCameras = ipCamType == EnumIPCameraType.ONVIF_CAMERA || ipCamType == EnumIPCameraType.AXIS_CAMERA ||
					ipCamType == (EnumIPCameraType)69 || ipCamType == EnumIPCameraType.Couchtech || (int)ipCamType == -1;

				// SupportsOnboardAnalytics below treats NumberOfTypes as the result for a camera
				// type that has no analytics device.
				var analyticsDeviceType = ExternalAnalytics.GetDeviceTypeByIPCameraType(ipCamType);

				// Entries are keyed by the numeric camera type, so the stream type and default
				// settings steps below write into this same object.
				caps.IPCameraCaps[(int)ipCamType] = new VigilIPCameraCaps
				{
					TypeID                  = (int)ipCamType,
					Name                    = ipCamType.ToString(),
					DisplayName             = (ipCamNames as Array).GetValue(i) as string,
					SupportsDetectCameras   = supportsDetectCameras,
					AnalyticsDeviceType     = (int)analyticsDeviceType,
					SupportsOnboardAnalytics = analyticsDeviceType != eAnalyticsDeviceType.NumberOfTypes,
					AddressEnabled          = camCaps.bAddressEnabled != 0,
					AudioEnabled            = camCaps.bAudioEnabled != 0,
					AudioTalkEnabled        = camCaps.bAudioTalkEnabled != 0,
					AudioTalkType           = camCaps.eAudioTalkType,
					AudioType               = camCaps.eAudioType,
					CameraControlEnabled    = camCaps.bCameraControlEnabled != 0,
					CameraControlType       = camCaps.eCameraControlType,
					ChannelEnabled          = camCaps.bChannelEnabled != 0,
					CmdURLEnabled           = camCaps.bCmdURLEnabled != 0,
					CmdWebEnabled           = camCaps.bCmdWebEnabled != 0,
					DIODeviceType           = camCaps.eDIODeviceType,
					DIOEnabled              = camCaps.bDIOEnabled != 0,
					FastDecompressEnabled   = camCaps.bFastDecompressEnabled != 0,
					IsJPEG                  = camCaps.bIsJPEG != 0,
					IsMPEG4                 = camCaps.bIsMPEG4 != 0,
					PasswordEnabled         = camCaps.bPasswordEnabled != 0,
					RecompressEnabled       = camCaps.bRecompressEnabled != 0,
					StreamTypeEnabled       = camCaps.bStreamTypeEnabled != 0,
					SubStreamEnabled        = camCaps.bSubStreamEnabled != 0,
					SupportAudioRTSP        = camCaps.bSupportAudioRTSP != 0,
					SupportHTTP             = camCaps.bSupportHTTP != 0,
					SupportRTSP             = camCaps.bSupportRTSP != 0,
					SupportWebInterface     = camCaps.bSupportWebInterface != 0,
					TimeoutEnabled          = camCaps.bTimeoutEnabled != 0,
					URLCaption              = camCaps.bstrURLCaption,
					URLEnabled              = camCaps.bURLEnabled != 0,
					WebCaption              = camCaps.bstrWebCaption,
				};

				// Get stream types
				ipCam.GetIPCamStreamTypes((int)ipCamType, out ipCamStreamNames, out ipCamStreamTypes);

				// If the component returns no stream names, the as-cast gives null and the lifted
				// comparison is false, so the loop does not run. Otherwise it reads indices 1
				// through Length, like the camera type loop.
				for(int j = 1; j <= (ipCamStreamNames as Array)?.Length; j++)
				{
					eIPCameraStreamType streamType = (eIPCameraStreamType)(ipCamStreamTypes as Array).GetValue(j);

					// SupportsRTSP is true only for values from 0x10000000 up to but not including
					// 0x30000000, minus the single value 0x10000001. For example, 0x20000000 gives
					// true and 0x10000001 gives false.
					caps.IPCameraCaps[(int)ipCamType].StreamTypes[(int)streamType] = new VigilIPCameraCaps.VigilStreamType()
					{
						TypeID       = (int)streamType,
						Name         = streamType.ToString(),
						DisplayName  = (ipCamStreamNames as Array).GetValue(j) as string,
						SupportsRTSP = (int)streamType >= 0x10000000 &&
										(int)streamType < 0x30000000 &&
										(int)streamType != 0x10000001,
					};
				}

				// Get Default Settings

				IPCameraDefaultSettings defaults = ipCam.GetIPCamDefaultSettings(ipCamType);

				// This replaces the defaults on the entry created above for the same camera type.
				// COM-style integer flags become booleans by comparing them with zero.
				caps.IPCameraCaps[(int)ipCamType].DefaultSettings = new VigilIPCameraCaps.VigilIPCameraDefaultSettings()
				{
					Audio           = defaults.bAudio != 0,
					AudioTalk       = defaults.bAudioTalk != 0,
					CameraControl   = defaults.bCameraControl != 0,
					CameraNumber    = defaults.nCameraNumber,
					DataPort        = defaults.nDataPort,
					DefaultPassword = defaults.bstrDefaultPassword,
					DefaultTimeout  = defaults.nDefaultTimeout,
					DefaultUserName = defaults.bstrDefaultUserName,
					DIO             = defaults.bDIO != 0,
					FastDecompress  = defaults.bFastDecompress != 0,
					Recompress      = defaults.bRecompress != 0,
					RTSPOverTCP     = defaults.bRTSPOverTCP != 0,
					RTSPPort        = defaults.nRTSPPort,
					SubStream       = defaults.bSubStream != 0,
					VerifyURL       = defaults.bVerifyURL != 0,
				};
			}
			#endregion
			#region Camera Control

			string[] cameraControlDisplayNames = ServerContext.CameraControl.GetCameraControlDisplayNames();

			// Index 0 of the display names is skipped, and each later index is used both as the
			// type ID and as an EnumCameraType value.
			for(int i = 1; i < cameraControlDisplayNames.Length; i++)
			{
				// The address limit defaults to 32; types 4, 8 and 12 get 4 and types 17 and 18
				// get 6. These same five indexes count as matrix types below.
				int maxAddress = 32;

				switch(i)
				{
					case 4:
					case 8:
					case 12:
						maxAddress = 4;
						break;
					case 17:
					case 18:
						maxAddress = 6;
						break;
				}

				// IsMatrix also covers DVTEL and SENSORMATIC, which are the only types marked as
				// needing a login.
				caps.CameraControlCaps[i] = new VigilCameraControlCaps()
				{
					TypeID         = i,
					Name           = ((EnumCameraType)i).ToString(),
					DisplayName    = cameraControlDisplayNames[i],
					IsIP           = ipCam.IsIPCameraControl(i),
					IsDewarp       = i == (int)EnumCameraType.Immervision || i == (int)EnumCameraType.ONVIF_PACKET,
					IsMatrix       = i == 4 || i == 8 || i == 12 || i == 17 || i == 18 ||
										i == (int)EnumCameraType.DVTEL || i == (int)EnumCameraType.SENSORMATIC,
					MaxAddress     = maxAddress,
					RequiresLogin  = i == (int)EnumCameraType.DVTEL || i == (int)EnumCameraType.SENSORMATIC,
					SupportsCamera = i == (int)EnumCameraType.CAMERA,
					IsDigitalPTZ   = i == (int)EnumCameraType.DIGITAL_PTZ,
				};
			}
			#endregion
			#region Analytics

			// Every analytics device type from 0 up to NumberOfTypes, exclusive, is described,
			// keyed by its numeric value.
			for(int i = 0; i < (int)eAnalyticsDeviceType.NumberOfTypes; i++)
			{
				var dev = ExternalAnalytics.GetDeviceProperties((eAnalyticsDeviceType)i);

				caps.AnalyticsDeviceCaps[i] = new VigilAnalyticsDeviceCaps
				{
					DeviceTypeID        = i,
					DeviceName          = dev.DeviceName,
					DeviceNameShort     = dev.DeviceNameShort,
					VigilIPCameraTypeID = (int)dev.VigilIPCameraType,
					SupportsCounters    = dev.SupportsCounters,
					SupportsDataURL     = dev.SupportsDataURL,
					SupportsDelayFrame  = dev.SupportsDelayFrame,
					SupportsHTTP        = dev.SupportsHTTP,
					SupportsHTTPS       = dev.SupportsHTTPS,
					SupportsUsername    = dev.SupportsUsername,
					SupportsPassword    = dev.SupportsPassword,
					SupportsStatistics  = dev.SupportsStatistics,
					SupportsVideo       = dev.SupportsVideo,
					SupportsManualRules = dev.SupportsManualRules,
				};
			}
			#endregion
			#region POS

			// Parser names are fetched separately for serial, TCP server and UDP listener
			// connections, and each list fills its own caps member.
			Array posParserTypesSerial        = ServerContext.POS.GetPOSTerminalTypesByConnection((int)EnumPOSConnectionType.POS_SERIAL),
				  posParserTypesTCPServer     = ServerContext.POS.GetPOSTerminalTypesByConnection((int)EnumPOSConnectionType.POS_TCP_SERVER),
				  posParserTypesUDPListener   = ServerContext.POS.GetPOSTerminalTypesByConnection((int)EnumPOSConnectionType.POS_UDP_SERVER);

			// These loops use the array's own lower and upper bounds, so they work whatever base
			// the array has. Null or non-string entries are stored as empty strings.
			for(int i = posParserTypesSerial.GetLowerBound(0); i <= posParserTypesSerial.GetUpperBound(0); i++)
			{
				caps.POSParserTypesSerial[i] = (posParserTypesSerial.GetValue(i) as string) ?? "";
			}

			for(int i = posParserTypesTCPServer.GetLowerBound(0); i <= posParserTypesTCPServer.GetUpperBound(0); i++)
			{
				caps.POSParserTypesTCPServer[i] = (posParserTypesTCPServer.GetValue(i) as string) ?? "";
			}

			for(int i = posParserTypesUDPListener.GetLowerBound(0); i <= posParserTypesUDPListener.GetUpperBound(0); i++)
			{
				caps.POSParserTypesUDPListener[i] = (posParserTypesUDPListener.GetValue(i) as string) ?? "";
			}
			#endregion
			#region Permissions

			// Each permission row becomes one entry in row order. The description is looked up
			// through the language table by the row's description ID, and that ID is also kept as
			// a string.
			using(var dtPermissions = AccessControl.AccessControlGet("Permissions", "", ""))
			{
				foreach(DataRow row in dtPermissions.Rows)
				{
					int permID = ((int)row["permission_id"]);

					// Both checks take their index by ref. The values left after the calls are
					// stored as CameraChannel and AudioChannel, even for rows where the matching
					// flag is false.
					bool isCameraPermission = Permissions.IsCameraPermission(permID, ref permIdx);
					bool isAudioPermission  = Permissions.IsAudioChannelPermission(permID, ref audIdx);

					caps.UserPermissions.Add(new VigilPermissionCaps()
					{
						ID               = permID,
						LanguageID       = ((int)row["permission_desc_id"]).ToString(),
						Description      = Languages.GetLanString((uint)(int)row["permission_desc_id"], false),
						IsCameraChannel  = isCameraPermission,
						CameraChannel    = permIdx,
						IsAudioChannel   = isAudioPermission,
						AudioChannel     = audIdx,
						NestingLevel     = Permissions.GetPermissionNestingLevel(permID),
					});
				}
			}
			#endregion

			// Each drive is read inside its own try. A drive whose size, free space or label can't
			// be read, such as a not-ready drive, is logged as a warning and left out, while the
			// rest are still listed.
			foreach(var drive in DriveInfo.GetDrives())
			{
				try
				{
					// The initializer reads every property before Add runs, so an exception leaves
					// no partly filled entry in the list.
					caps.DiskDrives.Add(new VigilDiskDriveCaps
					{
						DriveName      = drive.Name,
						DriveType      = drive.DriveType,
						DiskSizeBytes  = drive.TotalSize,
						DiskFreeBytes  = drive.AvailableFreeSpace,
						VolumeLabel    = drive.VolumeLabel,
					});
				}
				catch(Exception ex)
				{
					Log.Warning(ex.ToString());
				}
			}

			#region POS Items

			// The using declaration keeps the POS database connection open until the method
			// returns. The two readers below run one after the other, and each is disposed before
			// the next command runs.
			using var dbConnVPos = DatabaseUtil.GetVigilPosDB();

			using(var cmd = new SqlCommand("select exception_idx, exception_description from Exception", dbConnVPos))
			using(var reader = cmd.ExecuteReader())
			{
				while(reader.Read())
				{
					// The casts expect non-null integer and string columns; a DBNull value would
					// raise InvalidCastException and end the method.
					caps.VPOSExceptions[(int)reader["exception_idx"]] = (string)reader["exception_description"];
				}
			}

			using(var cmd = new SqlCommand("select idx, name from AlarmFlag", dbConnVPos))
			using(var reader = cmd.ExecuteReader())
			{
				while(reader.Read())
				{
					caps.VPOSAlarmFlags[(int)reader["idx"]] = (string)reader["name"];
				}
			}

			// The player path is set only when the executable exists under the Software folder;
			// otherwise DVPlayerFile keeps its default.
			if(File.Exists(Path.Combine(Global.VigilFolderPathX86(), "Software\\DV Player.exe")))
			{
				caps.DVPlayerFile = Path.Combine(Global.VigilFolderPathX86(), "Software\\DV Player.exe");
			}

			// Only Autorun.exe is checked for existence. When it is present, the result joins
			// three paths separated by semicolons: the exe, Autorun.inf and Player.ico.
			if(File.Exists(Path.Combine(Global.VigilFolderPathX86(), "Software\\Autorun.exe")))
			{
				caps.AutoRunFiles =
					  Path.Combine(Global.VigilFolderPathX86(), "Software\\Autorun.exe") + ";"
					+ Path.Combine(Global.VigilFolderPathX86(), "Software\\Autorun.inf") + ";"
					+ Path.Combine(Global.VigilFolderPathX86(), "Software\\Player.ico");
			}

			// The count is raised to at least 1, so a license count of 0 reports 1.
			caps.MediaDriveLicenseCount = Math.Max(1, Registration.GetLicenseCount((int)Vigil.Core.Licenses.LicensedFeatures.MEDIA_DRIVE));

			#endregion
			#region Audio

			// The IP audio source is always the first entry in the channel list, ahead of every
			// hardware source.
			caps.AllAudioChannels.Add(new VigilAudioChannelCaps
			{
				Source = (int)eAudioSource.AUDIO_IP,
			});

			var audioDevices = ServerContext.Master.AudioDevices();

			// Device 0 of the list is skipped, and each remaining device adds sub-channels 0 and
			// 1. Three device names therefore yield four soundcard entries.
			for(int i = 1; i < audioDevices.Length; i++)
			{
				for(int j = 0; j <= 1; j++)
				{
					caps.AllAudioChannels.Add(new VigilAudioChannelCaps()
					{
						Source     = (int)eAudioSource.AUDIO_SOUNDCARD,
						SubChannel = j,
						DeviceDesc = audioDevices[i],
					});
				}
			}

			for(int i = 0; i < ServerContext.Master.HWCameraCount; i++)
			{
				caps.AllAudioChannels.Add(new VigilAudioChannelCaps()
				{
					Source = (int)eAudioSource.AUDIO_CAMPRO,
					SubChannel = i,
				});
			}

			for(int i = 0; i < ServerContext.Master.HikChannelCount; i++)
			{
				caps.AllAudioChannels.Add(new VigilAudioChannelCaps()
				{
					Source = (int)eAudioSource.AUDIO_HIKSOFT,
					SubChannel = i,
				});
			}

			// Four V250 analog channels are added only when the analog support utility reports
			// online; otherwise the bound is 0 and none are added.
			for(int i = 0; i < (ZentaDex.Core.Utils.V250Util.IsAnalogSupportUtilityOnline() ? 4 : 0); i++)
			{
				caps.AllAudioChannels.Add(new VigilAudioChannelCaps
				{
					Source = (int)eAudioSource.AUDIO_V250_ANALOG,
					SubChannel = i,
				});
			}

			// Populate IP Audio types after all other audio types, so they get their own unique list of audio types for the UI
			ipCam.GetIPAudioTypes(out object ipAudTypes, out object ipAudTypeIDs);

			var ipAudTypesArray = ipAudTypes as Array;
			var ipAudTypeIDsArray = ipAudTypeIDs as Array;

			for(int i = ipAudTypeIDsArray.GetLowerBound(0); i <= ipAudTypeIDsArray.GetUpperBound(0); i++)
			{
				// A null type ID becomes 0 before the cast to EnumIPAudioType.
				var ipAudioType = (EnumIPAudioType)((int?)ipAudTypeIDsArray.GetValue(i) ?? 0);
				var ipAudioCapability = ipCam.GetIPAudioCapabilities(ipAudioType);

				// Entries are keyed by audio type ID, with a null display name stored as an empty
				// string.
				caps.IPAudioCaps[(int)ipAudioType] = new VigilIPAudioCaps()
				{
					TypeID          = (int)ipAudioType,
					Name            = ipAudioType.ToString(),
					DisplayName     = (ipAudTypesArray.GetValue(i) as string) ?? "",
					RTSPAudio       = ipAudioCapability.bRTSPAudio != 0,
					DefaultURL      = ipCam.GetIPAudioURL(ipAudioType),
					Port            = ipAudioCapability.nPort,
					DefaultUserName = ipAudioCapability.bstrDefaultUserName,
					DefaultPassword = ipAudioCapability.bstrDefaultPassword,
					DefaultTimeout  = ipAudioCapability.nDefaultTimeout,
				};
			}

			// Walks the audio source enum from AUDIO_VPRO through AUDIO_CAMPRO inclusive, and
			// records a name only for sources whose device name is non-empty.
			for(eAudioSource i = eAudioSource.AUDIO_VPRO; i <= eAudioSource.AUDIO_CAMPRO; i++)
			{
				if(!string.IsNullOrEmpty(ServerContext.GetAudioDeviceName(i)))
				{
					caps.AudioSourceNames[(int)i] = ServerContext.GetAudioDeviceName(i);
				}
			}

			// The numeric IDs of the IP and soundcard sources are sent alongside the channel list.
			caps.AudioSourceIP = (int)eAudioSource.AUDIO_IP;
			caps.AudioSourceSoundcard = (int)eAudioSource.AUDIO_SOUNDCARD;

			ipCam.GetIPAudioTalkTypes(out object ipAudioTalkTypes, out object ipAudioTalkTypeIDs);

			var ipAudTalkTypesArray   = ipAudioTalkTypes as Array;
			var ipAudTalkTypeIDsArray = ipAudioTalkTypeIDs as Array;

			for(int i = ipAudTalkTypeIDsArray.GetLowerBound(0); i <= ipAudTalkTypeIDsArray.GetUpperBound(0); i++)
			{
				// Talk types with an empty or null display name are skipped entirely.
				string dispName = ipAudTalkTypesArray.GetValue(i) as string ?? "";

				if(!string.IsNullOrEmpty(dispName))
				{
					// A null ID becomes 0 before the cast to EnumIPAudioTalkType.
					var type = (EnumIPAudioTalkType)(ipAudTalkTypeIDsArray.GetValue(i) ?? 0);

					// The protocol flags depend only on the type. For example, WEB_VOIP_SIP gets
					// SIP and HTTP but not RTSP, AXIS_VAPIX_47 gets none of the three, and only
					// PELCO gets HTTP authentication.
					caps.AudioTalkDeviceCaps[(int)type] = new VigilAudioTalkCaps
					{
						TypeID         = (int)type,
						Name           = type.ToString(),
						DisplayName    = dispName,
						SupportsSIP    = type == EnumIPAudioTalkType.WEB_VOIP_SIP,
						SupportsHTTP   = type != EnumIPAudioTalkType.AXIS_VAPIX_47,
						SupportsRTSP   = type != EnumIPAudioTalkType.AXIS_VAPIX_47 && type != EnumIPAudioTalkType.WEB_VOIP_SIP,
						SupportsHTTPAuth = type == EnumIPAudioTalkType.PELCO,
					};
				}
			}
			#endregion
			#region DIO

			// Every DIO type from COMARTLAN up to NumberOfTypes, exclusive, is queried using the
			// default board type. Types whose device name is null or equals "Unknown" are skipped.
			for(EnumDIODeviceType i = EnumDIODeviceType.COMARTLAN; i < EnumDIODeviceType.NumberOfTypes; i++)
			{
				var ioCaps = ipCam.GetDIOCapabilities(i, default(EnumCproDIOBoardType));

				if(ioCaps.bstrDeviceName is null || ioCaps.bstrDeviceName == "Unknown")
					continue;

				// Null default credentials are stored as empty strings, and the integer flags
				// become booleans by comparing them with zero.
				caps.DIODeviceCaps[(int)i] = new VigilDIOCaps
				{
					TypeID               = (int)i,
					Name                 = i.ToString(),
					DisplayName          = ioCaps.bstrDeviceName,
					InputCount           = ioCaps.nInputNums,
					OutputCount          = ioCaps.nOutputNums,
					DefaultUsername      = ioCaps.bstrDefaultUserName ?? "",
					DefaultPassword      = ioCaps.bstrDefaultPassword ?? "",
					IPPort               = ioCaps.nIPPort,
					COMType              = (int)ioCaps.eComType,
					COMAddress           = ioCaps.nComAddress,
					SupportsAuth         = ioCaps.bValiadation != 0,
					IsSerialDIO          = ioCaps.bIsComDIO != 0,
					IsNetworkDIO         = ioCaps.bIsIPDIO != 0,
					IsLanlanexDIO          = ioCaps.bIsLanlanexDIO != 0,
					IsLanlanexUSBDIO       = ioCaps.bIsLanlanexUSBDIO != 0,
					IsLanlanexMaster       = ioCaps.bIsLanlanexMaster != 0,
					SupportsVariableChannels = ioCaps.bSupportVariableChannels != 0,
					IsPortLocked         = ioCaps.bIsPortLocked != 0,
				};
			}
			#endregion
			#region Input Devices

			// Input device names are copied from index 0, so entry i matches position i in the
			// returned array.
			var amInputDevice = new ATLINPUTDEVICELib.InputDevice();
			var inputDevNames = amInputDevice.GetDeviceNames();

			for(int i = 0; i < inputDevNames.Length; i++)
			{
				caps.InputDeviceNames[i] = inputDevNames[i];
			}
			#endregion

			// The caps object is returned without any checks on the sections that came back empty.
			return caps;
		}
	}
}
