using System.Net.Sockets;
using ATLPARSERLib;
using ATLREQUESTLib;
using Vigil.Utils;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    /// <summary>
    /// Closes the recorder file of one channel, or of every channel when Channel is missing or
    /// negative, and waits for each close to complete.
    /// </summary>
    class CloseChannelFileRequestHandler : RequestHandler
    {
        public CloseChannelFileRequestHandler(Parser request, Socket socket, ZentaDexContext serverContext) : base(request, socket, serverContext) { }

        public override void BuildResponse()
        {
            ServerContext.LogServerItem(Global.GetServerLogItem(GetRemoteHostIP(), Response.CommandString(eCommand.eCloseChannelFile), Request.Data.Length, ""), GetRemoteHostIP());
            if (!ServerContext.Initialized)
                return;

            int channel = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Channel", ""), -1);
            if (channel >= 0)
            {
                ServerContext.Recorder.CloseChannelFile(channel, true);
            }
            else
            {
                for (int i = 0; i <= ServerContext.Master.CameraCount - 1; i++)
                    ServerContext.Recorder.CloseChannelFile(i, true);
            }

            Response.AddParam("Result", "OK");
        }
    }
}
