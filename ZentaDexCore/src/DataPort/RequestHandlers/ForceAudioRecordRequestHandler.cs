/*
 * Turns forced audio recording on or off per channel from fields named Channel0Recording,
 * Channel1Recording and so on, with channels numbered from zero. The request is logged before the
 * initialization check. An uninitialized server returns with no Result. Only the exact strings
 * "True" and "False" change a channel; any other value leaves it as it is.
 */
using System.Net.Sockets;
using ATLPARSERLib;
using ZentaDex.Core.Utils;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    class ForceAudioRecordRequestHandler : RequestHandler
    {
        public ForceAudioRecordRequestHandler(Parser request, Socket socket, ZentaDexContext serverContext) : base(request, socket, serverContext) { }
        public override void BuildResponse()
        {
            ServerContext.LogServerItem(Global.GetServerLogItem(GetRemoteHostIP(), Response.CommandString(ATLREQUESTLib.eCommand.eGEN_FORCE_AUDIO_RECORD), Request.Data.Length), GetRemoteHostIP());
            if (!ServerContext.Initialized) return;

            for (var I = 0; I < ServerContext.CameraCount; I++)
            {
                switch (Request.Field("Channel" + I.ToString() + "Recording", ""))
                {
                    case "True": ServerContext.AudioRecorder.AudioForceRecord(I, true); break;
                    case "False": ServerContext.AudioRecorder.AudioForceRecord(I, false); break;
                }
            }

            Response.AddParam("Result", "OK");
        }
    }
}
