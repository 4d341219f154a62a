/*
 * Answers a liveness check with Result=OK, without logging, field parsing or an initialization
 * check, so it replies even before the server context is initialized.
 */
using ATLPARSERLib;
using System.Net.Sockets;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    class PingServerRequestHandler : RequestHandler
    {
        public PingServerRequestHandler(Parser request, Socket socket, ZentaDexContext serverContext) : base(request, socket, serverContext) { }

        public override void BuildResponse()
        {
            Response.AddParam("Result", "OK");
        }
    }
}
