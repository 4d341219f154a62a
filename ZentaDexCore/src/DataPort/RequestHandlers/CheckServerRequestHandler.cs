using System.Net.Sockets;
using ATLPARSERLib;
using ATLREQUESTLib;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    /// <summary>
    /// Answers a reachability check. Result is OK only once the server is initialized.
    /// </summary>
    class CheckServerRequestHandler : RequestHandler
    {
        public CheckServerRequestHandler(Parser request, Socket socket, ZentaDexContext serverContext) : base(request, socket, serverContext) { }

        public override void BuildResponse()
        {
            ServerContext.LogServerItem(Global.GetServerLogItem(GetRemoteHostIP(), Response.CommandString(eCommand.eCheckServer), Request.Data.Length, ""), GetRemoteHostIP());
            if (!ServerContext.Initialized)
                return;

            Response.AddParam("Result", "OK");
        }
    }
}
