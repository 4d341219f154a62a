/*
 * Serves one accepted data-port connection on its own thread. It reads a single request from the
 * socket, maps the request's Command field to a handler object, runs that handler and then
 * disposes the socket. The constructor only prepares the thread, Process starts it, and Abort
 * closes the socket from outside so that a pending read or write fails and the session ends.
 * Recognised dispatch failures are logged and answered with an empty response that echoes the
 * command. Other exceptions are answered, logged and audited only while the server is not shutting
 * down.
 */
using System;
using System.Data.SqlClient;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ATLAUDITLib;
using ATLPARSERLib;
using ATLREQUESTLib;
using ZentaDex.Core.DataPort.RequestHandlers;
using ZentaDex.Core.Logging;
using ZentaDex.Core.Utils;
using Serilog;

namespace ZentaDex.Core.DataPort
{
	/// <summary>
	/// Each instance handles exactly one request and then releases its socket.
	/// </summary>
	internal class DataPortSession
	{
		/// <summary>
		/// IsAlive is false both before Process starts the thread and after Run returns, so a
		/// session that has not been started also reports inactive.
		/// </summary>
		public bool Active
		{
			get
			{
				return thread.IsAlive;
			}
		}

		public Socket Socket
		{
			get
			{
				return socket;
			}
		}

		/// <summary>
		/// Records local time (DateTime.Now) at construction, not at the moment Process starts the
		/// thread.
		/// </summary>
		public DateTime CreationTime
		{
			get
			{
				return creationTime;
			}
		}

		/// <summary>
		/// The thread is created here but not started; the session owns the socket from now on,
		/// because Run disposes it when it finishes.
		/// </summary>
		public DataPortSession(Socket socket, ZentaDexContext serverContext)
		{
			this.socket = socket;
			this.serverContext = serverContext;
			creationTime = DateTime.Now;
			thread = new Thread(Run) {Name = "Data Port Session"};
		}

		/// <summary>
		/// Thread.Start may only be called once, so a second call to Process throws
		/// ThreadStateException.
		/// </summary>
		public void Process()
		{
			thread.Start();
		}

		/// <summary>
		/// Closes the socket instead of stopping the thread, so any socket call blocked in Run
		/// throws and the thread unwinds through Run's catch and finally. A failure while closing
		/// is only logged as a warning.
		/// </summary>
		public void Abort()
		{
			try
			{
				socket.Close();
			}
			catch (Exception exception)
			{
				Log.Warning(exception.ToString());
			}
		}

		/// <summary>
		/// Receives and handles exactly one request. The finally block disposes the socket whether
		/// the receive, the dispatch or the handler succeeded or threw.
		/// </summary>
		private void Run()
		{
			try
			{
				Parser requestParser = NetworkUtil.ReceiveParser(socket);
				HandleRequest(requestParser);
			}
			catch (Exception exception)
			{
				// While the server is shutting down, exceptions here are not logged at all,
				// including those caused by Abort closing the socket.
				if (!serverContext.ShuttingDown)
				{
					Log.Error(exception.ToString());
				}
			}
			finally
			{
				socket.Dispose();
			}
		}

		/// <summary>
		/// The endpoint casts assume an IP socket; the address and ports are used for the
		/// connection log line and the audit entry.
		/// </summary>
		private void HandleRequest(Parser request)
		{
			string remoteAddress =	((IPEndPoint)socket.RemoteEndPoint).Address.ToString();
			int remotePort = ((IPEndPoint) socket.RemoteEndPoint).Port;
			int localPort = ((IPEndPoint) socket.LocalEndPoint).Port;
			
			Log.Information(
				$"[{remoteAddress}:{remotePort}->{localPort}] Client connected");

			// The command is read before the try block, with an empty-string default when the
			// field is missing, so every catch branch can echo it back.
			string command = request.Field("Command", "");
			try
			{
				// GetRequestHandler throws the three command exceptions caught below; otherwise
				// the handler's Process does the work and sends its own reply.
				RequestHandler requestHandler = GetRequestHandler(request);
				requestHandler.Process();
			}
			catch (UnsupportedCommandException exception)
			{
				Log.Warning("The request is unsupported (" + exception.Command + ").");
				SendEmptyResponse(command, request.WasEncrypted());
			}
			catch (UnhandledCommandException exception)
			{
				Log.Warning("Request handler does not exist (" + exception.Command + ").");
				SendEmptyResponse(command, request.WasEncrypted());
			}
			catch (UnknownCommandException exception)
			{
				Log.Warning("Unknown command received (" + exception.Command + ").");
				SendEmptyResponse(command, request.WasEncrypted());
			}
			catch (SqlException exception)
			{
				string err =
					$"An exception was thrown when attempting a database query: {exception.ToString()}";
				Log.Error(err);
				AppEventLog.LogError(err, false);
				SendEmptyResponse(command, request.WasEncrypted());
			}
			catch (Exception exception)
			{
				// During shutdown this branch does nothing: no log entry, no reply and no audit
				// entry.
				if (!serverContext.ShuttingDown)
				{
					Log.Error(exception.ToString());
					SendEmptyResponse(command, request.WasEncrypted());

					// The audit entry records the command and the client address, so failed
					// requests can be traced per client.
					AuditLog.AddEntry("Error processing server command", eErrorLevel.eMediumError, 
						"DataPortSession.HandleRequet", "Command = " + command, 0, "", remoteAddress, false);
				}
			}
		}

		/// <summary>
		/// The reply carries only the Command parameter. Its EncryptData flag copies whether the
		/// incoming request was encrypted, so the reply matches the request's encryption state.
		/// </summary>
		private void SendEmptyResponse(string command, bool encrypt)
		{
			Request response = new Request
			{
				EncryptData = encrypt
			};
			response.AddParam("Command", command);
			// The send goes through the same shared RequestHandler.SendResponse path that handlers
			// use.
			RequestHandler.SendResponse(socket, response);
		}

		/// <summary>
		/// Converts the command name to an enum value and then back to a string. A name that does
		/// not reproduce itself is treated as unknown, so only exact command names reach the
		/// switch. For example, any name that converts back to a different string throws
		/// UnknownCommandException.
		/// </summary>
		private RequestHandler GetRequestHandler(Parser request)
		{
			string commandString = request.Field("Command", "");
			// This Request instance exists only to reach the CommandEnum and CommandString
			// conversions; it is never sent.
			Request requestTemp = new Request();
			eCommand commandEnum = requestTemp.CommandEnum(commandString);
			if (requestTemp.CommandString(commandEnum) != commandString)
			{
				throw new UnknownCommandException(commandString);
			}
			// Every handler receives the same three arguments: the parsed request, this socket and
			// the shared server context.
			switch (commandEnum)
			{
				case eCommand.ePingServerRequest:
					return new PingServerRequestHandler(request, socket, serverContext);
				case eCommand.eLoginUserRequest:
					return new LoginRequestHandler(request, socket, serverContext);
				case eCommand.eCheckServerSettingsRequest:
					return new CheckServerRequestHandler(request, socket,serverContext);
				case eCommand.eSetServerSettingsRequest:
					return new SetServerSettingsRequestHandler(request, socket, serverContext);
				case eCommand.eGetServerSettingsRequest:
					return new GetServerSettingsRequestHandler(request, socket, serverContext);
				case eCommand.eStartStopChannelRecordingRequest:
					return new StartStopChannelRecordingRequestHandler(request, socket, serverContext);
				case eCommand.eGetCameraNamesRequest:
					return new GetCameraNamesRequestHandler(request, socket, serverContext);
				case eCommand.eSearchFootageRequest:
					return new SearchFootageRequestHandler(request, socket, serverContext);
				case eCommand.eGetCameraNamesForSearchRequest:
					return new GetCameraNamesForSearchRequestHandler(request, socket,
						serverContext);
				case eCommand.eRebootRequest:
					return new SystemRebootRequestHandler(request, socket, serverContext);
				// A recognised command that is rejected; the resulting UnsupportedCommandException
				// makes HandleRequest send an empty reply.
				case eCommand.eMuxDetailsRequest:
					throw new UnsupportedCommandException(commandString);
				case eCommand.eSearchPOSRequest:
					return new SearchPOSRequestHandler(request, socket, serverContext);
				case eCommand.eLiveFramePOSRequest:
					return new LivePOSRequestHandler(request, socket, serverContext);
				case eCommand.eGetInfoForHMonitorRequest:
					return new GetInfoForHMonitorRequestHandler(request, socket, serverContext);
				case eCommand.eAdjustRecordingToMaxIPSRequest:
					return new AdjustRecordingToMaxIPSRequestHandler(request, socket, serverContext);
				case eCommand.eAdjustRecordingToDefaultIPSRequest:
					return new AdjustRecordingToDefaultIPSRequestHandler(request, socket, serverContext);
				case eCommand.eGetCameraInfoRequest:
					return new GetCameraInfoRequestHandler(request, socket, serverContext);
				case eCommand.eSetCameraInfoRequest:
					return new SetCameraInfoRequestHandler(request, socket, serverContext);
				case eCommand.eIOProcessScheduleRequest:
					return new ProcessScheduleRequestHandler(request, socket, serverContext);
				case eCommand.eOutputMuxRequest:
					return new AnalogOutputRequestHandler(request, socket, serverContext);
				case eCommand.eAnalogMuxRequest:
					return new AnalogMuxRequestHandler(request, socket, serverContext);
				case eCommand.eAccessRequest:
					return new AccessControlRequestHandler(request, socket, serverContext);
				case eCommand.eSavePOSSettingRequest:
					throw new UnsupportedCommandException(commandString);
				case eCommand.eSavePOSMappingRequest:
					return new GetSequenceNamesRequestHandler(request, socket, serverContext);
				case eCommand.eSaveSequenceRequest:
					return new ModifySequenceRequestHandler(request, socket, serverContext);
				case eCommand.eRunSequenceRequest:
					return new RunSequenceRequestHandler(request, socket, serverContext);
				case eCommand.eAutoLoginAuth:
					return new AutoLoginAuthRequestHandler(request, socket, serverContext);
				case eCommand.eGetPortSettings:
					return new GetPortSettingsRequestHandler(request, socket, serverContext);
				// Both of these enum values fall through to the same rejection.
				case eCommand.eSetRelayOutput:
				case eCommand.eIOCardSettings:
					throw new UnsupportedCommandException(commandString);
				case eCommand.eRestartMachinePermission:
					return new HardwareInfoRequestHandler(request, socket, serverContext);
				case eCommand.eAdjustRecordingRequest:
					return new GetRelayStatusRequestHandler(request, socket, serverContext);
				case eCommand.eSetRelayRequest:
					return new SetRelayRequestHandler(request, socket, serverContext);
				case eCommand.eSearchMirageRequest:
					throw new UnsupportedCommandException(commandString);
				case eCommand.eSearchAudioRequest:
					return new SearchAudioRequestHandler(request, socket, serverContext);
				case eCommand.eGetAudioChannelInfoRequest:
					return new AudioChannelInfoRequestHandler(request, socket, serverContext);
				case eCommand.eCheckAuditPriviliges:
					return new ExportAuditingRequiredRequestHandler(request, socket, serverContext);
				case eCommand.eSaveExportEntry:
					return new RemoteExportAuditRequestHandler(request, socket, serverContext);
				case eCommand.eGetFileNameFromDB:
					return new FindFileRequestHandler(request, socket, serverContext);
				case eCommand.eLoadPOSRegisterInfo:
					return new GetRegisterInfoRequestHandler(request, socket, serverContext);
				case eCommand.eLoadPOSPriorityCameras:
					return new GetPOSPriorityCamerasRequestHandler(request, socket, serverContext);
				// All three compression and IPS settings commands fall through to a single
				// rejection.
				case eCommand.eCompressionQuality:
				case eCommand.eCompressionBitrate:
				case eCommand.eIPSModeSettings:
					throw new UnsupportedCommandException(commandString);
				case eCommand.eDeInitializeChannelRequest:
					return new CloseChannelFileRequestHandler(request, socket, serverContext);
				case eCommand.eStartRecordingCommand:
					return new ForceRecordRequestHandler(request, socket, serverContext);
				case eCommand.eStartAudioRecordingCommand:
					return new ForceAudioRecordRequestHandler(request, socket, serverContext);
				case eCommand.eGetCameraFromRegister:
					return new GetCameraFromRegisterRequestHandler(request, socket, serverContext);
				case eCommand.eGetVideoAnalysisSettings:
					return new GetVASettingsRequestHandler(request, socket, serverContext);
				case eCommand.eLoadPOSMap:
					return new GetPOSMappingsRequesthandler(request, socket, serverContext);
				case eCommand.eGetVPOSCommon:
					return new VPOSCommonRequestHandler(request, socket, serverContext);
				case eCommand.eGetIPCameraSettings:
					return new GetIPCameraSettingsRequestHandler(request, socket, serverContext);
				case eCommand.eCheckSettingsChange:
					return new GetSettingsChangeTimeRequestHandler(request, socket, serverContext);
				case eCommand.eSyncTimeRequest:
					return new SyncTimeRequestHandler(request, socket, serverContext);
				case eCommand.eSrvAlarmCommonCmd:
					return new SrvAlarmCommonRequestHandler(request, socket, serverContext);
				case eCommand.eTimeLineCommandID:
					return new TimeLineCommandRequestHandler(request, socket, serverContext);
				case eCommand.eExecuteLocalDbQueryRequestID:
					return new ExecuteLocalDatabaseQueryRequestHandler(request, socket, serverContext);
				case eCommand.eClearAcknowledgeableErrorsRequestID:
					return new ClearAcknowledgeableErrorsRequestHandler(request, socket, serverContext);
				case eCommand.eTagFootageCommandID:
					return new TagFootageCommandRequestHandler(request, socket, serverContext);
				case eCommand.eUserAuditCommandID:
					return new UserAuditCommandRequestHandler(request, socket, serverContext);
				case eCommand.eIntegrityCommand:
					return new IntegrityCommandRequestHandler(request, socket, serverContext);
				case eCommand.eExportCommandID:
					return new ExportCommandRequestHandler(request, socket, serverContext);
				case eCommand.eGetCameraNamesForServiceRequest:
					return new GetCameraNamesForServiceRequestHandler(request, socket, serverContext);
				case eCommand.eGetTimestampRequest:
					return new GetTimeStampRequestHandler(request, socket, serverContext);
				case eCommand.eVGLUpdateCheckCommand:
					return new VGLUpdateCheckRequestHandler(request, socket, serverContext);
				case eCommand.eExternalAnalyticsRequestID:
					return new ExternalAnalyticsRequestHandler(request, socket, serverContext);
				case eCommand.eWebBrowserCommandID:
					return new WebBrowserRequestHandler(request, socket, serverContext);
				case eCommand.eGetMultiViewCommandID:
					return new GetMultiViewRequestHandler(request, socket, serverContext);
				case eCommand.eCloseMultiViewCommandID:
					return new CloseMultiViewRequestHandler(request, socket, serverContext);
				case eCommand.eGetMotionAlarmedCamsCommandID:
					return new GetMotionAlarmedCamsRequestHandler(request, socket, serverContext);
				case eCommand.eVCMCommandID:
					return new VCMCommandRequestHandler(request, socket, serverContext);
				case eCommand.eEmailCommandID:
					return new EmailCommandRequestHandler(request, socket, serverContext);
				case eCommand.eAuditLogCommandID:
					return new AuditLogCommandRequestHandler(request, socket, serverContext);
				case eCommand.eRemoteServerSettingsCommandID:
					return new RemoteServerSettingsRequestHandler(request, socket, serverContext);
				case eCommand.eFootageStatsCommandID:
					return new FootageStatsRequestHandler(request, socket, serverContext);
				case eCommand.eSystemHealthCommandID:
					return new SystemHealthRequestHandler(request, socket, serverContext);
				// Any enum value not listed above ends here, which HandleRequest reports as a
				// missing handler.
				default:
					throw new UnhandledCommandException(commandString);
			}
		}

		/// <summary>
		/// The exception message is left at its default; the command name travels in the Command
		/// property and is read by the log lines in HandleRequest.
		/// </summary>
		public class UnsupportedCommandException : Exception
		{
			public string Command { get; private set; }
			
			public UnsupportedCommandException(string command)
			{
				Command = command;
			}
		}

		/// <summary>
		/// This type is public like UnsupportedCommandException, while UnknownCommandException
		/// below is private to the session.
		/// </summary>
		public class UnhandledCommandException : Exception
		{
			public string Command { get; private set; }
			
			public UnhandledCommandException(string command)
			{
				Command = command;
			}
		}

		/// <summary>
		/// Thrown only by the round-trip check at the start of GetRequestHandler.
		/// </summary>
		private class UnknownCommandException : Exception
		{
			public string Command { get; private set; }

			public UnknownCommandException(string command)
			{
				Command = command;
			}
		}

		/// <summary>
		/// Runs Run; it is created once in the constructor and is never restarted.
		/// </summary>
		private readonly Thread thread;
		/// <summary>
		/// Shared by the session, Abort and every handler; it is disposed when Run ends.
		/// </summary>
		private readonly Socket socket;
		/// <summary>
		/// Passed to every handler. Its ShuttingDown flag decides whether errors are logged and
		/// answered.
		/// </summary>
		private readonly ZentaDexContext serverContext;
		private readonly DateTime creationTime;
	}
}
