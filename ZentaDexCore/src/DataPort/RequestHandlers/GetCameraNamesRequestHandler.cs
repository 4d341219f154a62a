/*
 * Builds the camera-list reply for a user resolved from the UserName and Password request fields,
 * listing only the channels that user has permission for. Digital presets are loaded once up front
 * and appended for channels that use digital PTZ. If the context is not initialized or no user is
 * returned, no parameters are added, including Result.
 */
using System.Net.Sockets;
using ATLPARSERLib;
using ATLVIGILLib;
using ZentaDex.Core.Audio;
using ZentaDex.Core.DigitalPresets;
using ZentaDex.Core.Users;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    class GetCameraNamesRequestHandler : RequestHandler
    {
        /// <summary>
        /// Passed as the last argument of User.GetUser when resolving the requesting user.
        /// </summary>
        public bool IgnoreUserValidation { get; set; }
        public GetCameraNamesRequestHandler(Parser request, Socket socket, ZentaDexContext serverContext)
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
            var user = User.GetUser(Request.Field("UserName", ""), Request.Field("Password", ""), false, IgnoreUserValidation);

            var manager = new DigitalPresetsManager(ServerContext);
            manager.LoadDigitalPresets();
            if (user != null)
            {
                var stSubStreamInfo = ServerContext.Settings.SubStreamSettings;
                // This uses the same slot-from-1 indexing: channel cam reads index cam+1, and the
                // loop stops one short of the upper bound.
                for (int cam = 0; cam <= saNames.GetUpperBound(0) - 1; cam++)
                {
                    // The permission id is 100 plus 100 per channel, with an extra 1000000 from
                    // channel 32 up. For example, channel 2 checks 300 and channel 33 checks
                    // 1003400.
                    if (user.HasPermission((cam < 32 ? 0 : 1000000) + 100 + cam * 100))
                    {
                        Response.AddParam("Channel" + cam + "Name", saNames[cam + 1]);
                        Response.AddParam("Channel" + cam + "Active", (ServerContext.IsCameraActive((eCameraStatus)iStatus[cam + 1]) && strSpeeds[cam + 1] != "-1").ToString());
                        Response.AddParam("Channel" + cam + "Capturing", ServerContext.Recorder.IsChannelCapturing(cam).ToString());
                        Response.AddParam("AudioTalk" + cam, AudioTalk.IsSupportAudioTalk(cam, ServerContext).ToString());
                        tagIPCameraSettings pIPCameraSettings = ServerContext.Settings.get_IPCameraSettings(cam, false);
                        Response.AddParam("Channel" + cam + "IPCameraEnabled", (pIPCameraSettings.bEnable != 0).ToString());
                        Response.AddParam("IPCameraType" + cam, pIPCameraSettings.nType.ToString());
                        // An enabled IP camera reports its own sub-stream flag. Other channels
                        // fall back to whether the shared sub-stream resolution is nonzero.
                        Response.AddParam("SubStream" + cam, pIPCameraSettings.bEnable != 0 ? (pIPCameraSettings.bSubStream != 0).ToString() : (stSubStreamInfo.nResolution != 0).ToString());
                        if (ServerContext.IsDigitalPTZ(cam))
                        {
                            RequestHelper.AddDigitalPresetsToParam(manager, cam, Response);
                        }
                    }
                }
                Response.AddParam("camera_count", ServerContext.CameraCount.ToString());
                Response.AddParam("Result", "OK");
            }
        }

        #endregion
    }
}
