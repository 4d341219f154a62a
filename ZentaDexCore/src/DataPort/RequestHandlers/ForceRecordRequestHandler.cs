/*
 * Turns forced video recording on or off per channel from zero-based Channel{n}Recording fields.
 * Only the exact values "True" and "False" act, and other values leave the channel unchanged. The
 * request is logged even when the server is not yet initialized, in which case no Result is sent.
 * On success the reply also carries the server's local time as ControlTime.
 */
using System;
using System.Net.Sockets;
using ATLPARSERLib;
using ZentaDex.Core.Utils;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    class ForceRecordRequestHandler : RequestHandler
    {
        public ForceRecordRequestHandler(Parser request, Socket socket, ZentaDexContext serverContext) : base(request, socket, serverContext) { }
        public override void BuildResponse()
        {
            ServerContext.LogServerItem(Global.GetServerLogItem(GetRemoteHostIP(), Response.CommandString(ATLREQUESTLib.eCommand.eGEN_FORCE_RECORD), Request.Data.Length), GetRemoteHostIP());
            if (!ServerContext.Initialized) return;

            for (var I = 0; I < ServerContext.CameraCount; I++)
            {
                switch (Request.Field("Channel" + I.ToString() + "Recording", ""))
                {
                    case "True": ServerContext.Recorder.ChannelForceRecord(I, true); break;
                    case "False": ServerContext.Recorder.ChannelForceRecord(I, false); break;
                }
            }

            Response.AddParam("Result", "OK");
            Response.AddParam("ControlTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
        }
    }
}
