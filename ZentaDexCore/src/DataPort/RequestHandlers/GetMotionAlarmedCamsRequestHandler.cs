/*
 * Once the server is initialized, asks the recorder for each camera's motion alarm state and sends
 * one flag per camera plus the camera count.
 */
using System.Net.Sockets;
using ATLPARSERLib;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    /// <summary>
    /// Reports for each camera whether its motion alarm is currently raised.
    /// </summary>
    class GetMotionAlarmedCamsRequestHandler : RequestHandler
    {
        public GetMotionAlarmedCamsRequestHandler(Parser request, Socket socket, ZentaDexContext serverContext) : base(request, socket, serverContext) { }

        public override void BuildResponse()
        {
            if (!ServerContext.Initialized)
                return;

            for (int cam = 0; cam < ServerContext.CameraCount; cam++)
            {
                // Names are built from the zero-based index, so camera 0 gives
                // Channel0MotionAlarmed with True or False.
                Response.AddParam("Channel" + cam + "MotionAlarmed", ServerContext.Recorder.MotionAlarmed(cam).ToString());
            }
            Response.AddParam("camera_count", ServerContext.CameraCount.ToString());
            Response.AddParam("Result", "OK");
        }
    }
}
