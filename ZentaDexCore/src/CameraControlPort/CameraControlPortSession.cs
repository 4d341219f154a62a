/*
 * Serves one camera-control client connection on its own thread. Run reads parsed requests in a
 * loop and passes each one to HandleRequest, which maps the Command field to a camera control
 * call. Unless the request is marked Async, the reply carries Result, NumRows and one Name
 * parameter per returned name, framed with a byte-count header. Process starts the thread and
 * Abort closes the socket from outside; Active reports whether the thread is still running.
 */
using ATLCAMERACONTROLLib;
using ATLPARSERLib;
using ATLREQUESTLib;
using Serilog;
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ZentaDex.Core.Utils;

namespace ZentaDex.Core.CameraControlPort
{
    internal class CameraControlPortSession
    {
        private readonly Thread thread;
        private readonly Socket socket;
        private readonly ZentaDexContext serverContext;

        /// <summary>
        /// False both before Process is called and after Run has returned.
        /// </summary>
        public bool Active => thread.IsAlive;

        public CameraControlPortSession(Socket socket, ZentaDexContext serverContext)
        {
            this.socket = socket;
            this.serverContext = serverContext;
            this.thread = new Thread(this.Run) { Name = "Camera Control Port Session" };
        }

        public void Process()
        {
            this.thread.Start();
        }

        /// <summary>
        /// Closing the socket makes a blocked receive in Run throw, so the session thread leaves
        /// its loop and disposes the socket in its finally block.
        /// </summary>
        public void Abort()
        {
            try
            {
                this.socket.Close();
            }
            catch (Exception e)
            {
                Log.Warning(e.ToString());
            }
        }

        private void Run()
        {
            try
            {
                // Endpoints are read only for logging; the casts assume an IP socket.
                string remoteAddress = ((IPEndPoint)this.socket.RemoteEndPoint).Address.ToString();
                int remotePort = ((IPEndPoint)this.socket.RemoteEndPoint).Port;
                int localPort = ((IPEndPoint)this.socket.LocalEndPoint).Port;
                Log.Information($"[{remoteAddress}:{remotePort}->{localPort}] Client connected");

                // The loop normally ends by an exception from the receive or send once the peer
                // disconnects or Abort closes the socket, because Connected reflects only the last
                // operation.
                while (this.socket.Connected)
                {
                    Parser requestData = NetworkUtil.ReceiveParser(this.socket);
                    this.HandleRequest(requestData);
                }
            }
            catch (Exception e)
            {
                // An error is logged only if the socket is still connected and unread data is
                // waiting, so ordinary disconnects and aborts end quietly; a NetworkStream built
                // with this constructor does not own the socket, so disposing it leaves the socket
                // open.
                if (socket.Connected)
                {
                    using (NetworkStream stream = new(socket))
                    {
                        if (stream.DataAvailable)
                        {
                            Log.Error(e.ToString());
                        }
                    }
                }
            }
            finally
            {
                // Runs on every exit path, so the socket is released even when the loop ends on an
                // exception.
                this.socket.Dispose();
            }
        }

        private void HandleRequest(Parser request)
        {
            // A missing Command yields "", which falls through to the default case.
            string sCommand = request.Field("Command", "");

            string remoteAddress = ((IPEndPoint)this.socket.RemoteEndPoint).Address.ToString();
            int remotePort = ((IPEndPoint)this.socket.RemoteEndPoint).Port;
            int localPort = ((IPEndPoint)this.socket.LocalEndPoint).Port;
            Log.Information($"[{remoteAddress}:{remotePort}->{localPort}] Received request ({sCommand})");

            // The reply is encrypted exactly when the request was.
            Request response = new Request()
            {
                EncryptData = request.WasEncrypted()
            };
            response.ServerCommand = response.CommandEnum(sCommand);
            // When Async is true, the command still runs but no reply is sent at all, not even its
            // result.
            bool async = Vigil.Utils.NoneExceptionConvert.ToBooleanVerboseWithDefault<string>(request.Field("Async", ""), false);
            // A missing or non-numeric CameraNumber becomes -1 and is passed to camera control
            // unchecked.
            int nCamera = Vigil.Utils.NoneExceptionConvert.ToInt32WithDefault(request.Field("CameraNumber", ""), -1);
            // The Preset field serves as the preset index or name for GotoPreset and SetPreset,
            // and as the preset name for ModifySequence.
            string cOldOrNewName = request.Field("Preset", "");
            string cPattern = request.Field("Pattern", "");
            string cOldOrNewSeqName = request.Field("Sequence", "");
            string cNewName = request.Field("NewName", "");
            int nAuxNumber = Vigil.Utils.NoneExceptionConvert.ToInt32WithDefault(request.Field("AuxNumber", ""), 0);

            // Commands that never assign result, such as the name lists, GetCameraType, the tour
            // calls and the aux on/off calls, send this failure value in Result.
            EnumCCResult result = EnumCCResult.CC_RESULT_FAILURE;
            // Starts empty, so NumRows is 0 unless a listing command fills it.
            string[] names = new string[0];

            switch (response.ServerCommand)
            {
                case eCommand.eCmdEnhanceImage:
                    {
                        // A missing EnhancementType or On value becomes 0 or false before the cast
                        // and call.
                        EnumEnhancement enhancement = (EnumEnhancement)Vigil.Utils.NoneExceptionConvert.ToInt32WithDefault(request.Field("EnhancementType", ""), 0);
                        bool on = Vigil.Utils.NoneExceptionConvert.ToBooleanVerboseWithDefault<string>(request.Field("On", ""), false);
                        result = this.serverContext.CameraControl.EnhanceImage(nCamera, enhancement, on);
                        break;
                    }
                case eCommand.eCmdGetPatternNames:
                    names = this.serverContext.CameraControl.GetPatternNames(nCamera);
                    break;
                case eCommand.eCmdGetAuxCmdNames:
                    names = this.serverContext.CameraControl.GetAuxCmdNames(nCamera);
                    break;
                case eCommand.eCmdGetPresetNames:
                    names = this.serverContext.CameraControl.GetPresetNames(nCamera);
                    break;
                case eCommand.eCmdGotoPreset:
                    // All text that parses as an integer selects by index, anything else selects
                    // by name; for example "3" goes to preset 3 and "Door" to the preset with that
                    // name. The pattern and sequence cases below use the same rule.
                    if (int.TryParse(cOldOrNewName, out int nPreset))
                    {
                        result = this.serverContext.CameraControl.GotoPreset(nCamera, nPreset);
                    }
                    else
                    {
                        result = this.serverContext.CameraControl.GotoPreset(nCamera, cOldOrNewName);
                    }
                    break;
                case eCommand.eCmdSetAuxEx:
                    {
                        string auxCommand = request.Field("AuxName", "");
                        if (int.TryParse(auxCommand, out int nAuxCmdIndex))
                        {
                            result = this.serverContext.CameraControl.SetAuxEx(nCamera, nAuxCmdIndex);
                        }
                        else
                        {
                            result = this.serverContext.CameraControl.SetAuxEx(nCamera, auxCommand);
                        }
                        break;
                    }
                case eCommand.eCmdRunPattern:
                    if (int.TryParse(cPattern, out int nPatternIndex))
                    {
                        result = this.serverContext.CameraControl.RunPattern(nCamera, nPatternIndex);
                    }
                    else
                    {
                        result = this.serverContext.CameraControl.RunPattern(nCamera, cPattern);
                    }
                    break;
                case eCommand.eCmdSendMenuCommand:
                    {
                        EnumMenuCommand cmd = (EnumMenuCommand)Vigil.Utils.NoneExceptionConvert.ToInt32WithDefault(request.Field("MenuCommand", ""), 0);
                        result = this.serverContext.CameraControl.SendMenuCommand(nCamera, cmd);
                        break;
                    }
                case eCommand.eCmdSetPreset:
                    // nPreset is declared in the GotoPreset case and reused here, which the shared
                    // switch scope allows; NewName supplies the name to store.
                    if (int.TryParse(cOldOrNewName, out nPreset))
                    {
                        result = this.serverContext.CameraControl.SetPreset(nCamera, nPreset, cNewName);
                    }
                    else
                    {
                        result = this.serverContext.CameraControl.SetPreset(nCamera, cOldOrNewName, cNewName);
                    }
                    break;
                case eCommand.eCmdStartPattern:
                    if (int.TryParse(cPattern, out nPatternIndex))
                    {
                        result = this.serverContext.CameraControl.StartPattern(nCamera, nPatternIndex);
                    }
                    else
                    {
                        result = this.serverContext.CameraControl.StartPattern(nCamera, cPattern);
                    }
                    break;
                case eCommand.eCmdStartPTZIF:
                    {
                        int pan_speed = Vigil.Utils.NoneExceptionConvert.ToInt32WithDefault(request.Field("PanSpeed", ""), 0);
                        int tilt_speed = Vigil.Utils.NoneExceptionConvert.ToInt32WithDefault(request.Field("TiltSpeed", ""), 0);
                        int zoom_speed = Vigil.Utils.NoneExceptionConvert.ToInt32WithDefault(request.Field("ZoomSpeed", ""), 0);
                        int iris_speed = Vigil.Utils.NoneExceptionConvert.ToInt32WithDefault(request.Field("IrisSpeed", ""), 0);
                        int focus_speed = Vigil.Utils.NoneExceptionConvert.ToInt32WithDefault(request.Field("FocusSpeed", ""), 0);
                        result = this.serverContext.CameraControl.StartPTZIF(nCamera, pan_speed, tilt_speed, zoom_speed, iris_speed, focus_speed);
                        break;
                    }
                case eCommand.eCmdStopPattern:
                    // NewName, not Pattern, is passed here.
                    result = this.serverContext.CameraControl.StopPattern(nCamera, cNewName);
                    break;
                case eCommand.eCmdStopPTZIF:
                    result = this.serverContext.CameraControl.StopPTZIF(nCamera);
                    break;
                case eCommand.eCmdGetCameraType:
                    EnumCameraType cameraType = this.serverContext.CameraControl.GetCameraType(nCamera);
                    response.AddParam("CameraType", ((int)cameraType).ToString());
                    break;
                case eCommand.eCmdGetCameraControlCapabilities:
                    CameraControlCapability capabilities = this.serverContext.CameraControl.GetCameraControlCapabilities(
                        this.serverContext.CameraControl.GetCameraType(nCamera), nCamera);
                    response.AddParam("PushButtonMode", capabilities.bPushButtonMode != 0 ? "Yes" : "No");
                    response.AddParam("SupportAuxCmd", capabilities.bSupportAuxCmd != 0 ? "Yes" : "No");
                    response.AddParam("DigitalPTZ", capabilities.bIsDigitalPTZ != 0 ? "Yes" : "No");
                    response.AddParam("HasMatrixCam", capabilities.bHasMatrixCam != 0 ? "Yes" : "No");
                    response.AddParam("SupportPattern", capabilities.bSupportPattern != 0 ? "Yes" : "No");
                    response.AddParam("SupportTours", capabilities.bSupportTours != 0 ? "Yes" : "No");
                    response.AddParam("SupportEnhancement", capabilities.bSupportEnhancement != 0 ? "Yes" : "No");
                    response.AddParam("SupportMenu", capabilities.bSupportMenu != 0 ? "Yes" : "No");
                    response.AddParam("SupportZoom", capabilities.bSupportZoom != 0 ? "Yes" : "No");
                    response.AddParam("SupportFocus", capabilities.bSupportFocus != 0 ? "Yes" : "No");
                    response.AddParam("SupportIris", capabilities.bSupportIris != 0 ? "Yes" : "No");
                    response.AddParam("SupportPresets", capabilities.bSupportPresets != 0 ? "Yes" : "No");
                    response.AddParam("SupportPanTilt", capabilities.bSupportPanTilt != 0 ? "Yes" : "No");
                    response.AddParam("AbsoluteSliders", capabilities.bAbsoluteSliders != 0 ? "Yes" : "No");
                    response.AddParam("HasControlPad", capabilities.bHasControlPad != 0 ? "Yes" : "No");
                    break;
                case eCommand.eCmdStartSequence:
                    if (int.TryParse(cOldOrNewSeqName, out int nSeqIndex))
                    {
                        result = this.serverContext.CameraControl.StartSequence(nCamera, nSeqIndex);
                    }
                    else
                    {
                        result = this.serverContext.CameraControl.StartSequence(nCamera, cOldOrNewSeqName);
                    }
                    break;
                case eCommand.eCmdModifySequence:
                    {
                        int point = Vigil.Utils.NoneExceptionConvert.ToInt32WithDefault(request.Field("Point", ""), 0);
                        int dwell = Vigil.Utils.NoneExceptionConvert.ToInt32WithDefault(request.Field("Dwell", ""), 0);
                        int speed = Vigil.Utils.NoneExceptionConvert.ToInt32WithDefault(request.Field("Speed", ""), 0);
                        // Sequence selects the sequence by index or name; Point, Dwell and Speed
                        // default to 0, and the Preset field supplies the preset name for that
                        // point.
                        if (int.TryParse(cOldOrNewSeqName, out int nIndex))
                        {
                            result = this.serverContext.CameraControl.ModifySequence(nCamera, nIndex, point, cOldOrNewName, dwell, speed);
                        }
                        else
                        {
                            result = this.serverContext.CameraControl.ModifySequence(nCamera, cOldOrNewSeqName, point, cOldOrNewName, dwell, speed);
                        }
                        break;
                    }
                case eCommand.eCmdStopSequence:
                    if (int.TryParse(cOldOrNewSeqName, out nSeqIndex))
                    {
                        // NewName is passed as the third argument in both branches.
                        result = this.serverContext.CameraControl.StopSequence(nCamera, nSeqIndex, cNewName);
                    }
                    else
                    {
                        result = this.serverContext.CameraControl.StopSequence(nCamera, cOldOrNewSeqName, cNewName);
                    }
                    break;
                case eCommand.eCmdRunSequence:
                    if (int.TryParse(cOldOrNewSeqName, out int nIndex2))
                    {
                        result = this.serverContext.CameraControl.RunSequence(nCamera, nIndex2);
                    }
                    else
                    {
                        result = this.serverContext.CameraControl.RunSequence(nCamera, cOldOrNewSeqName);
                    }
                    break;
                case eCommand.eCmdGetSequenceNames:
                    names = this.serverContext.CameraControl.GetSequenceNames(nCamera);
                    break;
                case eCommand.eCmdKeypadCommand:
                    {
                        EnumKeypadCommand cmd = (EnumKeypadCommand)Vigil.Utils.NoneExceptionConvert.ToInt32WithDefault(request.Field("KeypadCommand", ""), 0);
                        result = this.serverContext.CameraControl.SendKeypadCommand(nCamera, cmd);
                        break;
                    }
                case eCommand.eCmdGotoMatrixCamera:
                    {
                        int matrixCamera = Vigil.Utils.NoneExceptionConvert.ToInt32WithDefault(request.Field("MatrixCamera", ""), 0);
                        result = this.serverContext.CameraControl.GotoMatrixCamera(nCamera, matrixCamera);
                        break;
                    }
                case eCommand.eCmdGetPTZTourPresetsNumber:
                    int tourCount = this.serverContext.CameraControl.get_NumTourPresets(nCamera);
                    response.AddParam("NumPTZTourPresets", tourCount.ToString());
                    break;
                case eCommand.eCmdSavePTZTourPresets:
                    // The arrays are sized RecordCount + 1, and records are read from the first
                    // one until EOF or an empty TourPreset, so unused slots stay null or 0; for
                    // example 3 filled records give arrays of length 4 with the last slot empty.
                    int[] presetDwells = new int[request.RecordCount + 1];
                    string[] presetNames = new string[request.RecordCount + 1];
                    request.MoveFirst();
                    int numPresets = 0;
                    while (!request.IsEOF() && request.Field("TourPreset", "").Length > 0)
                    {
                        presetNames[numPresets] = request.Field("TourPreset", "");
                        presetDwells[numPresets] = Vigil.Utils.NoneExceptionConvert.ToInt32WithDefault(request.Field("TourDwell", ""), 0);
                        numPresets++;
                        request.MoveNext();
                    }
                    // With no presets, arrays of length 1 are sent rather than empty arrays.
                    if (numPresets == 0)
                    {
                        presetDwells = new int[1];
                        presetNames = new string[1];
                    }
                    this.serverContext.CameraControl.SavePresetTour(nCamera, presetNames, presetDwells);
                    break;
                case eCommand.eCmdLoadPTZTourPresets:
                    // The second out value holds the dwells; it becomes the Name rows as decimal
                    // strings, and names stays empty when it is not an int[].
                    this.serverContext.CameraControl.LoadPresetTour(nCamera, out object presetNamesArray, out object presetDwellsArray);
                    if (presetDwellsArray is int[] presetDwellsList)
                    {
                        names = presetDwellsList
                            .ToList()
                            .ConvertAll(d => d.ToString())
                            .ToArray();
                    }
                    break;
                case eCommand.eCmdGetPTZTourPresetsNames:
                    // Here the first out value is cast to string[] and returned as names; a null
                    // value passes through the cast, while an object of another type throws, which
                    // ends the session in Run's catch.
                    this.serverContext.CameraControl.LoadPresetTour(nCamera, out object presetDwellsArray2, out presetNamesArray);
                    names = (string[])presetDwellsArray2;
                    break;
                case eCommand.eCmdStartTourPTZIF:
                    this.serverContext.CameraControl.StartTour(nCamera);
                    break;
                case eCommand.eCmdStopTourPTZIF:
                    this.serverContext.CameraControl.StopTour(nCamera);
                    break;
                case eCommand.eCmdSetCameraPTZIFClock:
                    this.serverContext.CameraControl.SyncTime(nCamera);
                    break;
                case eCommand.eCmdGetCameraControlState:
                    // The state comes back as a parameter rather than in Result.
                    response.AddParam("State", this.serverContext.CameraControl.get_State(nCamera));
                    break;
                case eCommand.eCmdTurnAuxOn:
                    this.serverContext.CameraControl.SetAux(nCamera, nAuxNumber);
                    break;
                case eCommand.eCmdTurnAuxOff:
                    this.serverContext.CameraControl.ClearAux(nCamera, nAuxNumber);
                    break;
                default:
                    // Unknown commands are only logged; unless the request is async, a reply with
                    // the failure result and zero rows is still sent.
                    Log.Warning($"Unknown camera control command ({sCommand})");
                    break;
            }

            if (!async)
            {
                response.AddParam("Result", ((int)result).ToString());
                // Guards against the null that the cast in the tour-names case can produce.
                int cnt = names != null ? names.Length : 0;
                response.AddParam("NumRows", cnt.ToString());
                if (cnt > 0)
                {
                    foreach (string oneName in names)
                    {
                        response.AddParam("Name", oneName);
                    }
                }
                this.SendResponse(response);
            }
        }

        private void SendResponse(Request response)
        {
            string sData = response.Data();
            // The frame is "[[", a ten-digit zero-padded byte count, "]]" and then the payload,
            // for example "[[0000000042]]" before a 42-byte payload; the count and the sent bytes
            // use the same encoding, so they agree.
            string sNewBuffer = $"[[{System.Text.Encoding.Default.GetByteCount(sData):0000000000}]]{sData}";

            byte[] pSendData = System.Text.Encoding.Default.GetBytes(sNewBuffer);
            // A send failure propagates through HandleRequest to Run's catch, which ends the
            // session.
            this.socket.Send(pSendData);
        }
    }
}
