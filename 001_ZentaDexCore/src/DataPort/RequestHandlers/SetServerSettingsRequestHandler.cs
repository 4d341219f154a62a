using System.Net.Sockets;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    /// <summary>
    /// handler for setServerSettings request
    /// </summary>
    class SetServerSettingsRequestHandler : RequestHandler
    {

        #region constructor

        public SetServerSettingsRequestHandler(ATLPARSERLib.Parser request, Socket socket, ZentaDexContext serverContext) : base(request, socket, serverContext)
        {
        }

        #endregion

    }
}
