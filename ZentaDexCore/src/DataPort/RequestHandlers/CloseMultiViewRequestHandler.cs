using System.Net.Sockets;
using ATLPARSERLib;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    /// <summary>
    /// Closes a multi-view channel and releases its lock through the server's MultiViewsManager.
    /// </summary>
    class CloseMultiViewRequestHandler : RequestHandler
    {
        public CloseMultiViewRequestHandler(Parser request, Socket socket, ZentaDexContext serverContext) : base(request, socket, serverContext) { }

        public override void BuildResponse()
        {
            if (!ServerContext.Initialized)
                return;

            ServerContext.MultiViewsManager.HandleCloseMultiViewCommand(Request, Response);
        }
    }
}
