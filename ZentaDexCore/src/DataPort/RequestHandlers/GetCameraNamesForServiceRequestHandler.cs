/*
 * Answers a camera-list request with each channel's name, active, capturing, audio-talk,
 * sub-stream and IP-camera flags. Names and record speeds come from ServerContext.Settings and
 * channel status from ServerContext.Recorder. No credentials are checked, so every channel in the
 * name list is reported. If the context is not initialized, nothing is added, not even Result.
 */
using System.Net.Sockets;
using ATLPARSERLib;
using ATLVIGILLib;
using ZentaDex.Core.Audio;
using ZentaDex.Core.DigitalPresets;
using ZentaDex.Core.Users;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    class GetCameraNamesForServiceRequestHandler : RequestHandler
    {
        public GetCameraNamesForServiceRequestHandler(Parser request, Socket socket, ZentaDexContext serverContext)
            : base(request, socket, serverContext)
        {
        }

        #region Overrides of RequestHandler

        public override void BuildResponse()
        {
            // If the server isn't running, we can't respond to this request
            if (!ServerContext.Initialized)
            {
                return;
            }

            string[] saNames = ServerContext.Settings.CameraNames;
            int[] iStatus = ServerContext.Recorder.ActiveCameras;
            string[] strSpeeds = ServerContext.Settings.RecordSpeeds;
            // Settings arrays are read from slot 1 up, so channel cam uses index cam+1. For
            // example, a names array of length 17 has upper bound 16, so cam runs 0 to 15 and
            // reads slots 1 to 16.
            for (int cam = 0; cam < saNames.GetUpperBound(0); cam++)
            {
                Response.AddParam("Channel" + cam + "Name", saNames[cam + 1]);
                // A channel counts as active only if its recorder status passes IsCameraActive and
                // its record speed is not the string "-1".
                Response.AddParam("Channel" + cam + "Active", (ServerContext.IsCameraActive((eCameraStatus)iStatus[cam + 1]) && strSpeeds[cam + 1] != "-1").ToString());
                Response.AddParam("Channel" + cam + "Capturing", ServerContext.Recorder.IsChannelCapturing(cam).ToString());
                Response.AddParam("AudioTalk" + cam, AudioTalk.IsSupportAudioTalk(cam, ServerContext).ToString());
                Response.AddParam("SubStream" + cam, ServerContext.Recorder.IsSubStreamRunning[cam].ToString());                
                Response.AddParam("Channel" + cam + "IPCameraEnabled", ServerContext.Settings.get_IPCameraSettings(cam, false).bEnable != 0 ? "True" : "False");
            }
            // camera_count is taken from CameraCount rather than from the loop bound.
            Response.AddParam("camera_count", ServerContext.CameraCount.ToString());
            Response.AddParam("Result", "OK");
        }

        #endregion
    }
}
