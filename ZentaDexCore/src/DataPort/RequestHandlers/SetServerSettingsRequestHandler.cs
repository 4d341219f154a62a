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

        /// <summary>
        /// Saves the configuration sent as SettingsJSON, as RemoteServerSettings SETSERVERSETTINGS
        /// does.
        /// </summary>
        public override void BuildResponse()
        {
            if (!ServerContext.Initialized)
                return;

            RemoteServerSettingsRequestHandler handler = new RemoteServerSettingsRequestHandler(Request, socket, ServerContext);
            Response.AddParam("Result", handler.SetServerSettings() ? "OK" : "FAIL");
        }
    }
}
