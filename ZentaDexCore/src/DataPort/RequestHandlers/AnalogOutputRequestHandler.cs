using System.Net.Sockets;
using ATLPARSERLib;
using Vigil.Utils;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    /// <summary>
    /// Puts a camera on a screen of an analog output monitor, in the monitor's current layout and
    /// page, and reports the camera shown there. A missing or negative Camera only reports.
    /// </summary>
    class AnalogOutputRequestHandler : RequestHandler
    {
        public AnalogOutputRequestHandler(Parser request, Socket socket, ZentaDexContext serverContext) : base(request, socket, serverContext) { }

        public override void BuildResponse()
        {
            if (!ServerContext.Initialized)
                return;

            int screen = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Screen", ""), 0);
            int camera = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Camera", ""), -1);

            var multiplexer = ServerContext.AnalogOutMultiplexer;
            int currentMonitor = multiplexer.MonitorNumber;
            multiplexer.MonitorNumber = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Monitor", ""), 0);
            if (camera >= 0)
            {
                multiplexer.SetCamera(multiplexer.CurrentLayout, multiplexer.CurrentPage, screen, camera);
            }

            Response.AddParam("Monitor", multiplexer.MonitorNumber.ToString());
            Response.AddParam("Screen", screen.ToString());
            Response.AddParam("Camera", multiplexer.GetCamera(multiplexer.CurrentLayout, multiplexer.CurrentPage, screen).ToString());
            multiplexer.MonitorNumber = currentMonitor;
            Response.AddParam("Result", "OK");
        }
    }
}
