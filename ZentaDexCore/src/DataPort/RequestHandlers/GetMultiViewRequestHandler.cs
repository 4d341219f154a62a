/*
 * Hands the request to MultiViewsManager and uses the response it builds in place of the handler's
 * own.
 */
using System.Net.Sockets;
using ATLPARSERLib;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    /// <summary>
    /// Finds, claims or seizes a multi-view channel through the server's MultiViewsManager.
    /// </summary>
    class GetMultiViewRequestHandler : RequestHandler
    {
        public GetMultiViewRequestHandler(Parser request, Socket socket, ZentaDexContext serverContext) : base(request, socket, serverContext) { }

        public override void BuildResponse()
        {
            if (!ServerContext.Initialized)
                return;

            Response = ServerContext.MultiViewsManager.HandleGetMultiViewCommand(Request);
            // The replacement response is encrypted only when the request arrived encrypted.
            Response.EncryptData = Request.WasEncrypted();
        }
    }
}
