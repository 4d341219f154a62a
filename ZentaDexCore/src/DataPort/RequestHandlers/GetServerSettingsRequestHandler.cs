using System.Net.Sockets;
using ATLPARSERLib;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    /// <summary>
    /// Answers the configuration as SettingsJSON (and CapabilitiesJSON when IncludeCaps is set),
    /// as RemoteServerSettings GETSERVERSETTINGS does.
    /// </summary>
    class GetServerSettingsRequestHandler : RequestHandler
    {
        public GetServerSettingsRequestHandler(Parser request, Socket socket, ZentaDexContext serverContext) : base(request, socket, serverContext) { }

        public override void BuildResponse()
        {
            if (!ServerContext.Initialized)
                return;

            RemoteServerSettingsRequestHandler handler = new RemoteServerSettingsRequestHandler(Request, socket, ServerContext);
            bool success = handler.GetServerSettings();
            Response = handler.Response;
            Response.AddParam("Result", success ? "OK" : "FAIL");
        }
    }
}
