/*
 * Reports each channel's compression, record mode, resolution, record speed and push-button PTZ
 * flag, along with the camera count. The request is logged before the initialization check, and an
 * uninitialized server returns with no Result.
 */
using System.Net.Sockets;
using ATLPARSERLib;
using ATLREQUESTLib;
using Vigil.Utils;
using ZentaDex.Core.Utils;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    class GetCameraInfoRequestHandler : RequestHandler
    {
        public GetCameraInfoRequestHandler(Parser request, Socket socket, ZentaDexContext serverContext) : base(request, socket, serverContext) { }
        public override void BuildResponse()
        {
            ServerContext.LogServerItem(Global.GetServerLogItem(GetRemoteHostIP(), Response.CommandString(ATLREQUESTLib.eCommand.eCONTROL_SETUP), Request.Data.Length), GetRemoteHostIP());
            if (!ServerContext.Initialized) return;
     
            var compressions = ServerContext.Settings.CompressionRatios;
            var modes = ServerContext.Settings.ChannelRecordModes;
            var resolutions = ServerContext.Settings.RecordResolutions;
            var speeds = ServerContext.Settings.RecordSpeeds;
            
            // The loop count comes from Master.CameraCount, while camera_count below reports
            // ServerContext.CameraCount.
            for (var I = 0; I < ServerContext.Master.CameraCount; I++)
            {
                // Parameter names are zero-based, but the four settings arrays are read at I + 1.
                // Channel0 therefore reads slot 1, while PushButtonPTZ is read at I.
                Response.AddParam("Channel" + I.ToString() + "Compression", compressions[I + 1].ToString());
                Response.AddParam("Channel" + I.ToString() + "Mode", modes[I + 1].ToString());
                Response.AddParam("Channel" + I.ToString() + "Resolution", resolutions[I + 1].ToString());
                Response.AddParam("Channel" + I.ToString() + "RecordSpeed", speeds[I + 1].ToString());
                Response.AddParam("Channel" + I.ToString() + "PushButtonPTZEnabled", ServerContext.Settings.PushButtonPTZ[I].ToString());
            }

            Response.AddParam("camera_count", ServerContext.CameraCount.ToString());
            Response.AddParam("Result", "OK");
        }
    }
}
