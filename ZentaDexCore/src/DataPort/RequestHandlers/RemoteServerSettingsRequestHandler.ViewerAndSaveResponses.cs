/*
 * Each handler here reads named fields from Request, acts through ServerContext (recorder, remote
 * viewer, settings or a loopback service) and reports back by adding named parameters to Response.
 * GetStillShotResponse checks the camera and its capture state, then returns a base64 still image
 * with optional motion data. RemoteFileViewerResponse sends an Operation field to session info,
 * local port or disconnect handling, and session info is gathered from one of three sources
 * depending on the daemon kind. SetServerSettingsResponse parses a JSON settings tree, saves it
 * section by section, updates the kiosk registry values if kiosk mode changed, and records the
 * change time in the registry.
 */
#pragma warning disable SA1649 // File name should match first type name

using ATLPARSERLib;
using ATLREQUESTLib;
using ATLVIGILLib;
using static ZentaDex.Core.Global;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Vigil.Utils;
using ZentaDex.Core.Utils;
using ZentaDex.Core.VigilServices;
using System.Xml.XPath;
using System.Xml.Serialization;
using ZentaDex.Settings.Configuration;
using ZentaDex.Core.DataPort.RequestHandlers;

namespace ZentaDex.Core.DataPort.RequestHandlers {
    internal partial class RemoteServerSettingsRequestHandler : RequestHandler {

        private void ClearAnalogOutMultiplexerChannelResponse() {
            // Missing or non-numeric fields fall back to 0, so a malformed request acts on monitor
            // 0, channel 0 instead of being rejected.
            int key = NoneExceptionConvert.ToInt32WithDefault(Request.Field(@"MonitorNumber"), 0);
            int channel = NoneExceptionConvert.ToInt32WithDefault(Request.Field(@"MultiplexerChannel"), 0);

            ServerContext.Recorder.ClearAnalogOutMultiplexerChannel(key, channel);
        }

        private void StopAnalogOutMultiplexerChannelResponse() {
            int key = NoneExceptionConvert.ToInt32WithDefault(Request.Field(@"MonitorNumber"), 0);
            int channel = NoneExceptionConvert.ToInt32WithDefault(Request.Field(@"MultiplexerChannel"), 0);

            ServerContext.Recorder.StopAnalogOutMultiplexerChannel(key, channel);
        }

        private bool GetStillShotResponse() {
            // A default of -1 sends a missing or unparsable Camera field into the invalid-camera
            // branch, while camera 0 is still accepted.
            int camera = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Camera"), -1);
            if (camera < 0) {
                Response.AddParam("Error", "Invalid camera");

                return false;
            }

            if (!ServerContext.Recorder.IsChannelCapturing(camera)) {
                Response.AddParam("Error", "Not capturing");

                return false;
            }

            int quality = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Quality"), 90);
            // Clamps quality to 0..100: 150 becomes 100, -5 becomes 0, and a missing field keeps
            // 90.
            quality = Math.Max(0, Math.Min(quality, 100));

            try {
                using MemoryStream stream = new MemoryStream(ServerContext.Recorder.StillShot(camera, local: false, quality: quality));
                // A buffer shorter than 10 bytes counts as no image; an empty array has length 0
                // and yields the "Image not available" error.
                if (stream.Length < 10) {
                    Response.AddParam("Error", "Image not available");

                    return false;
                }
                else {
                    Response.AddParam("ImageBytes", Convert.ToBase64String(stream.ToArray()));
                }

                // Motion data is added only when the WithMotion field converts to true, after
                // ImageBytes is already in the response.
                if (NoneExceptionConvert.ToBooleanVerboseWithDefault(Request.Field("WithMotion"))) {
                    Response.AddParam("Motion", ServerContext.Recorder.GetMotion(camera));
                }

                return true;
            }
            catch (Exception ex) {
                Response.AddParam("Error", ex.Message);
                Log.Warning(ex.ToString());
            }

            return false;
        }

        private bool RemoteFileViewerResponse() {
            // ToUpper makes the operation match case-insensitive. An unrecognised operation adds
            // nothing, and the method still returns true.
            switch (Request.Field("Operation").ToUpper()) {
                case ("SESSIONINFO"): {
                    SessionInfoResponse();

                    break;
                }

                case ("LOCALPORT"): {
                    LocalPortResponse();

                    break;
                }

                case ("DISCONNECT"): {
                    DisconnectResponse();

                    break;
                }
            }

            return true;
        }

        private void DisconnectResponse() {
            // The integer field is cast straight to the enum, so any number, including the default
            // 0, becomes a daemon value without a range check.
            EnumIPDaemon edmn = (EnumIPDaemon) NoneExceptionConvert.ToInt32WithDefault(Request.Field("EnumIPDaemon"), 0);
            int connectionId = NoneExceptionConvert.ToInt32WithDefault(Request.Field("ConnectionID"), 0);

            ServerContext.RemoteViewer.Disconnect(edmn, connectionId);
        }

        private void LocalPortResponse() {
            EnumIPDaemon edmn = (EnumIPDaemon) NoneExceptionConvert.ToInt32WithDefault(Request.Field("EnumIPDaemon"), 0);

            if (Request.Field("Action").ToUpper() == "GET") {
                // LocalPort is indexed by daemon kind. Only the GET action writes a parameter; any
                // other action leaves the response unchanged.
                Response.AddParam("LocalPort", ServerContext.RemoteViewer.LocalPort[edmn].ToString());
            }
        }

        private void SessionInfoResponse() {
            EnumIPDaemon edmn = (EnumIPDaemon) NoneExceptionConvert.ToInt32WithDefault(Request.Field("EnumIPDaemon"), 0);

            // For the data and diagnostic daemons, sessions come from this process's own DataPort
            // listeners, picked by the configured port of that daemon.
            if ((edmn == EnumIPDaemon.EDMN_DATA) || (edmn == EnumIPDaemon.EDMN_DIAGNOSTIC)) {
                List<SessionInfo> sessionInfos = ServerContext.GetDataPortSessionInfo((edmn == EnumIPDaemon.EDMN_DATA) ? ServerContext.Settings.IPPortData : ServerContext.Settings.IPPortDiagnostic);

                // A null list adds no SessionCount at all, which differs from a count of 0.
                if (sessionInfos != null) {
                    Response.AddParam("SessionCount", sessionInfos.Count.ToString());

                    int index = 0;
                    foreach (SessionInfo sessionInfo in sessionInfos) {
                        // The index is raised before use, so keys start at Session1, matching the
                        // numbering of the other two branches.
                        index++;

                        Response.AddParam($"Session{index}RemoteHost", sessionInfo.dwRemoteHost.ToString());
                        Response.AddParam($"Session{index}RemotePort", sessionInfo.dwRemotePort.ToString());
                        Response.AddParam($"Session{index}Unchanged", sessionInfo.bUnchanged.ToString());
                        Response.AddParam($"Session{index}LastUpdateYear", sessionInfo.stLastUpdate.wYear.ToString());
                        Response.AddParam($"Session{index}LastUpdateMonth", sessionInfo.stLastUpdate.wMonth.ToString());
                        Response.AddParam($"Session{index}LastUpdateDay", sessionInfo.stLastUpdate.wDay.ToString());
                        Response.AddParam($"Session{index}LastUpdateHour", sessionInfo.stLastUpdate.wHour.ToString());
                        Response.AddParam($"Session{index}LastUpdateMinute", sessionInfo.stLastUpdate.wMinute.ToString());
                        Response.AddParam($"Session{index}LastUpdateSecond", sessionInfo.stLastUpdate.wSecond.ToString());
                    }
                }
            }
            else if ((edmn == EnumIPDaemon.EDMN_PLAYBACK) && !ServerContext.Settings.HostPlaybackInVigil) {
                // Retrieve session info from smart search for the remote viewer area
                Request requestRcvc = new Request {
                    ServerCommand = eCommand.COMMAND_GENERIC_RCV_C
                };

                requestRcvc.AddParam(key: "Operation", value: "SessionInfo");
                requestRcvc.AddParam(key: "Action", value: "Get");
                // Runs synchronously on loopback and can block this handler for up to 30000 ms
                // while waiting for the reply.
                Parser parserSessionInfo = NetworkUtil.SendRequest(requestRcvc, ip: "127.0.0.1", port: ServerContext.Settings.IPPortSmartSearch, receiveTimeout: 30000);

                // On no reply or a Result other than OK, the branch adds nothing and the response
                // has no SessionCount.
                if ((parserSessionInfo != null) && (parserSessionInfo.Field("Result") == "OK")) {
                    // Values are copied as strings without conversion. SessionCount 2 copies the
                    // nine Session1 fields, then the nine Session2 fields.
                    int count = NoneExceptionConvert.ToInt32WithDefault(parserSessionInfo.Field($"SessionCount"), 0);
                    Response.AddParam("SessionCount", count.ToString());

                    for (int index = 1; index <= count; ++index) {
                        Response.AddParam($"Session{index}RemoteHost", parserSessionInfo.Field($"Session{index}RemoteHost"));
                        Response.AddParam($"Session{index}RemotePort", parserSessionInfo.Field($"Session{index}RemotePort"));
                        Response.AddParam($"Session{index}Unchanged", parserSessionInfo.Field($"Session{index}Unchanged"));
                        Response.AddParam($"Session{index}LastUpdateYear", parserSessionInfo.Field($"Session{index}LastUpdateYear"));
                        Response.AddParam($"Session{index}LastUpdateMonth", parserSessionInfo.Field($"Session{index}LastUpdateMonth"));
                        Response.AddParam($"Session{index}LastUpdateDay", parserSessionInfo.Field($"Session{index}LastUpdateDay"));
                        Response.AddParam($"Session{index}LastUpdateHour", parserSessionInfo.Field($"Session{index}LastUpdateHour"));
                        Response.AddParam($"Session{index}LastUpdateMinute", parserSessionInfo.Field($"Session{index}LastUpdateMinute"));
                        Response.AddParam($"Session{index}LastUpdateSecond", parserSessionInfo.Field($"Session{index}LastUpdateSecond"));
                    }

                    return;
                }
            }
            else {
                // Other daemons, including playback hosted in Vigil, are queried through the
                // remote viewer with an unmanaged buffer laid out as SessionList.
                SessionList list = new SessionList();
                // The buffer is filled from a default SessionList first, so the native side
                // receives an initialised structure. Its address is passed as an Int64 through the
                // SessionInfo indexer.
                IntPtr sessionBuffer = Marshal.AllocHGlobal(Marshal.SizeOf(list));
                try {
                    Marshal.StructureToPtr(list, sessionBuffer, false);

                    int count = ServerContext.RemoteViewer.SessionInfo[edmn, sessionBuffer.ToInt64()];

                    Response.AddParam("SessionCount", count.ToString());
                    if (count > 0) {
                        // The structure is read back from unmanaged memory only when the native
                        // call reports at least one session.
                        list = (SessionList) Marshal.PtrToStructure(sessionBuffer, typeof(SessionList));

                        // Scans all MaxLive slots and skips empty ones, while index numbers the
                        // reported sessions without gaps. Occupied slots 0 and 2 become Session1
                        // and Session2.
                        for (int iLoop = 0, index = 1; iLoop < ServerContext.Settings.MaxLive; iLoop++) {
                            // A slot is treated as occupied when its remote host value, turned
                            // into text and parsed, is above zero.
                            if (NoneExceptionConvert.ToLongWithDefault(list.Session[iLoop].dwRemoteHost.ToString(), 0) > 0) {
                                string paramKey = $"Session{index++.ToString()}";
                                Response.AddParam($"{paramKey}RemoteHost", list.Session[iLoop].dwRemoteHost.ToString());
                                Response.AddParam($"{paramKey}RemotePort", list.Session[iLoop].dwRemotePort.ToString());
                                Response.AddParam($"{paramKey}Unchanged", list.Session[iLoop].bUnchanged.ToString());
                                Response.AddParam($"{paramKey}LastUpdateYear", list.Session[iLoop].stLastUpdate.wYear.ToString());
                                Response.AddParam($"{paramKey}LastUpdateMonth", list.Session[iLoop].stLastUpdate.wMonth.ToString());
                                Response.AddParam($"{paramKey}LastUpdateDay", list.Session[iLoop].stLastUpdate.wDay.ToString());
                                Response.AddParam($"{paramKey}LastUpdateHour", list.Session[iLoop].stLastUpdate.wHour.ToString());
                                Response.AddParam($"{paramKey}LastUpdateMinute", list.Session[iLoop].stLastUpdate.wMinute.ToString());
                                Response.AddParam($"{paramKey}LastUpdateSecond", list.Session[iLoop].stLastUpdate.wSecond.ToString());
                            }
                        }
                    }
                }
                finally {
                    // Runs in finally, so the unmanaged buffer is released even if the indexer or
                    // marshalling throws.
                    Marshal.FreeHGlobal(sessionBuffer);
                }
            }
        }

        private bool SetServerSettingsResponse() {
            try {
                VigilConfigurationRoot? newSettings = System.Text.Json.JsonSerializer.Deserialize<VigilConfigurationRoot>(Request.Field(@"SettingsJSON"));

                // Missing or unparsable JSON throws (caught below) or gives null, and returns false
                // before anything is changed.
                if (newSettings == null) {
                    return false;
                }

                // Kiosk mode is captured before any section is saved, so a change made by any Save
                // call below can be detected afterwards.
                bool previousKioskMode = ServerContext.Settings.KioskModeEnabled;

                // Sections are applied in this fixed order. An exception partway leaves earlier
                // sections saved and later ones untouched, and the method returns false.
                SaveCameraSettings(newSettings.CameraSetup);

                SaveServerSettings(newSettings.ServerSettings);

                SaveMediaDrivesSettings(newSettings.MediaDrives);

                SaveCOMPortSettings(newSettings.COMPorts);

                SaveUsersSettings(newSettings.Users);

                SaveRelaysAlarmsSettings(newSettings.RelaysAlarms);

                SaveDataSettings(newSettings.Data);

                SaveAudioSettings(newSettings.Audio);

                SaveEmailOverviewSettings(newSettings.EmailOverview);

                SaveExternalAnalyticsSettings(newSettings.ExternalAnalytics);

                // Only a kiosk mode change triggers the integrity command. If sending it fails,
                // the in-memory setting goes back to its previous value, and the returned parser
                // is not used.
                if (previousKioskMode != ServerContext.Settings.KioskModeEnabled) {
                    Request requestSetKioskRegValues = new Request { ServerCommand = eCommand.COMMAND_INTEGRITY_LOADREGISTRYDATA };

                    requestSetKioskRegValues.AddParam("Operation", "SetKioskRegValues");
                    if (IntegrityCommunicator.SendIntegrityCommand(requestSetKioskRegValues, out Parser responseSetKioskRegValues) == false) {
                        ServerContext.Settings.KioskModeEnabled = previousKioskMode;
                    }
                }

                // Stamps local time as year-month-day and 24-hour time. This also happens when the
                // kiosk registry update failed and was reverted.
                RegistryUtil.WriteStringValue(RegConst.keyZENLELIX, RegConst.keyVigilDVR, REG_VALUE_SETTINGS_CHANGE_TIME, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                return true;
            }
            catch (Exception ex) {
                // Any exception during parsing, saving or the registry write is logged as an error
                // and ends in false.
                Log.Error(ex.ToString());
            }

            return false;
        }
    }
}
