/*
 * Reads each requested channel's IP camera settings and writes them as a run of parameters per
 * channel, each run starting with Channel, then adds a final Result of OK. Integer flags in the
 * settings are sent as True or False by testing for nonzero.
 */
using System.Net.Sockets;
using ATLPARSERLib;
using ATLVIGILLib;
using Vigil.Utils;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    /// <summary>
    /// One row of IP camera settings per channel: the channel asked for, or every camera when
    /// Channel is missing or negative. Channels are zero-based.
    /// </summary>
    class GetIPCameraSettingsRequestHandler : RequestHandler
    {
        public GetIPCameraSettingsRequestHandler(Parser request, Socket socket, ZentaDexContext serverContext) : base(request, socket, serverContext) { }

        public override void BuildResponse()
        {
            if (!ServerContext.Initialized)
                return;

            // A missing or non-numeric Channel becomes -1, which selects all cameras.
            int channel = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Channel", ""), -1);
            int first = channel >= 0 ? channel : 0;
            // With Channel 2 the loop runs from 2 to 2. With Channel -1 and 8 cameras it runs from
            // 0 to 7. With no cameras, last is -1 and no rows are written.
            int last = channel >= 0 ? channel : ServerContext.CameraCount - 1;
            for (int cam = first; cam <= last; cam++)
            {
                tagIPCameraSettings settings = ServerContext.Settings.get_IPCameraSettings(cam, false);
                // Channel is the zero-based loop index, while CameraChannel below is the settings'
                // own nChannel value.
                Response.AddParam("Channel", cam.ToString());
                Response.AddParam("Enabled", (settings.bEnable != 0).ToString());
                Response.AddParam("Type", settings.nType.ToString());
                Response.AddParam("Address", settings.bstrAddress);
                Response.AddParam("IPPort", settings.nIPPort.ToString());
                Response.AddParam("RTSPPort", settings.nRTSPPort.ToString());
                Response.AddParam("URL", settings.bstrURL);
                Response.AddParam("SubStream", (settings.bSubStream != 0).ToString());
                Response.AddParam("SubStreamURL", settings.bstrSubstreamURL);
                Response.AddParam("StreamType", settings.eStreamType.ToString());
                Response.AddParam("SubStreamType", settings.eSubStreamType.ToString());
                Response.AddParam("UserName", settings.bstrUserName);
                Response.AddParam("Password", settings.bstrPassword);
                Response.AddParam("CameraChannel", settings.nChannel.ToString());
                Response.AddParam("Timeout", settings.nTimeout.ToString());
                Response.AddParam("Resolution", settings.nResolution.ToString());
                Response.AddParam("AudioTalk", (settings.bAudioTalk != 0).ToString());
                Response.AddParam("RTSPOverTCP", (settings.bRTSPOverTCP != 0).ToString());
                Response.AddParam("RemoteWebInterface", (settings.bRemoteWebInterface != 0).ToString());
                Response.AddParam("Model", settings.bstrModel);
                Response.AddParam("GUID", settings.bstrGuid);
            }
            Response.AddParam("Result", "OK");
        }
    }
}
