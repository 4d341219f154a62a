/*
 * Logs the request, then, once the server is initialized, reads each IP port number and its
 * enabled flag from the server settings. It sends them as pairs of parameters and ends with Result
 * OK. These are the same settings properties that SaveServerSettings writes from IPPortSettings.
 */
using System.Net.Sockets;
using ATLPARSERLib;
using ATLREQUESTLib;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    /// <summary>
    /// Reports the server's IP ports and whether each one is enabled.
    /// </summary>
    class GetPortSettingsRequestHandler : RequestHandler
    {
        public GetPortSettingsRequestHandler(Parser request, Socket socket, ZentaDexContext serverContext) : base(request, socket, serverContext) { }

        public override void BuildResponse()
        {
            // The request is logged before the Initialized check. If the server isn't ready, the
            // reply has no parameters at all, not even Result.
            ServerContext.LogServerItem(Global.GetServerLogItem(GetRemoteHostIP(), Response.CommandString(eCommand.eGetPortSettings), Request.Data.Length, ""), GetRemoteHostIP());
            if (!ServerContext.Initialized)
                return;

            var settings = ServerContext.Settings;
            // Numbers and flags are sent through ToString, so each flag goes out as True or False.
            Response.AddParam("DataPort", settings.IPPortData.ToString());
            Response.AddParam("DataPortEnabled", settings.IPPortDataEnabled.ToString());
            Response.AddParam("LivePort", settings.IPPortLive.ToString());
            Response.AddParam("LivePortEnabled", settings.IPPortLiveEnabled.ToString());
            Response.AddParam("PlaybackPort", settings.IPPortPlayback.ToString());
            Response.AddParam("PlaybackPortEnabled", settings.IPPortPlaybackEnabled.ToString());
            Response.AddParam("RemoteUpdatesPort", settings.IPPortRemoteUpdates.ToString());
            Response.AddParam("RemoteUpdatesPortEnabled", settings.IPPortRemoteUpdatesEnabled.ToString());
            Response.AddParam("CameraControlPort", settings.IPPortCameraControl.ToString());
            Response.AddParam("CameraControlPortEnabled", settings.IPPortCameraControlEnabled.ToString());
            Response.AddParam("RemoteRegPort", settings.IPPortRemoteReg.ToString());
            Response.AddParam("RemoteRegPortEnabled", settings.IPPortRemoteRegEnabled.ToString());
            Response.AddParam("SmartSearchPort", settings.IPPortSmartSearch.ToString());
            Response.AddParam("SmartSearchPortEnabled", settings.IPPortSmartSearchEnabled.ToString());
            Response.AddParam("ChatPort", settings.IPPortChat.ToString());
            Response.AddParam("ChatPortEnabled", settings.IPPortChatEnabled.ToString());
            Response.AddParam("HTTPPort", settings.IPPortHTTP.ToString());
            Response.AddParam("HTTPPortEnabled", settings.IPPortHTTPEnabled.ToString());
            Response.AddParam("WebBrowserPort", settings.IPPortWebBrowser.ToString());
            Response.AddParam("WebBrowserPortEnabled", settings.IPPortWebBrowserEnabled.ToString());
            // DiagnosticPort is the only port sent without an enabled flag.
            Response.AddParam("DiagnosticPort", settings.IPPortDiagnostic.ToString());
            Response.AddParam("Result", "OK");
        }
    }
}
