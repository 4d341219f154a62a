/*
 * Gets or sets the analog output multiplexer settings of the monitors, exchanged as one JSON
 * document in SettingsJSON. Both operations work through the shared AnalogOutMultiplexer, whose
 * MonitorNumber chooses the monitor that its camera calls act on. Each operation saves that choice
 * first and restores it at the end. GetSettings walks monitors, layouts, pages and screens into
 * nested dictionaries, and SetSettings replays them onto the hardware.
 */
using System.Collections.Generic;
using System.Net.Sockets;
using ATLPARSERLib;
using ZentaDex.Settings.Support;
using ZentaDex.Settings.Configuration;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    /// <summary>
    /// Reads or stores the analog output multiplexer of every monitor: layout, output type and the
    /// camera on each screen of each layout page, as kept by AnalogOutMultiplexer.
    /// </summary>
    class AnalogMuxRequestHandler : RequestHandler
    {
        // Layouts 0 to 7 are the shapes AnalogOutMultiplexer.ChangeLayout knows.
        private const int LayoutCount = 8;

        public AnalogMuxRequestHandler(Parser request, Socket socket, ZentaDexContext serverContext) : base(request, socket, serverContext) { }

        public override void BuildResponse()
        {
            // The answer has no Result parameter at all, unlike an unknown operation, which gets
            // FAIL.
            if (!ServerContext.Initialized)
                return;

            bool success = false;
            // A missing Operation reads as "" and ends in FAIL.
            switch (Request.Field("Operation", ""))
            {
                case "GetSettings":
                    success = GetSettings();
                    break;
                case "SetSettings":
                    success = SetSettings();
                    break;
            }
            Response.AddParam("Result", success ? "OK" : "FAIL");
        }

        private bool GetSettings()
        {
            var multiplexer = ServerContext.AnalogOutMultiplexer;
            var settings = new VigilAnalogMultiplexerSettings();
            // Saved so that the query leaves the shared multiplexer on the monitor it was on.
            int currentMonitor = multiplexer.MonitorNumber;

            // On HIK, monitor 0 is reserved, as in StartStopAnalogOutMultiplexer.
            for (int monitor = ServerContext.IsHIK ? 1 : 0; monitor < multiplexer.MaxMonitors; monitor++)
            {
                // GetCamera takes no monitor argument, so the monitor is selected before the
                // camera loops.
                multiplexer.MonitorNumber = monitor;
                var monitorSettings = new VigilAnalogMultiplexerMonitor
                {
                    Layout = multiplexer.Layout(monitor),
                    OutputType = (EnumAnalogMultiplexerOutputType)multiplexer.OutputType(monitor)
                };

                // A monitor that is no mux channel keeps one camera only, shown as layout 0,
                // page 0, screen 0.
                bool isMux = ServerContext.IsMuxChannel(monitor);
                // A mux monitor loops over all 8 layouts, with each layout's own page and screen
                // counts. Any other monitor visits only layout 0, page 0, screen 0.
                for (int layout = 0; layout < (isMux ? LayoutCount : 1); layout++)
                {
                    for (int page = 0; page < (isMux ? multiplexer.GetPagesPerLayout(layout) : 1); page++)
                    {
                        for (int screen = 0; screen < (isMux ? multiplexer.GetScreensPerLayout(layout) : 1); screen++)
                        {
                            int camera = multiplexer.GetCamera(layout, page, screen);
                            // A negative camera is an empty screen. It is left out, so a layout or
                            // page with no cameras gets no entry.
                            if (camera < 0)
                                continue;

                            // The inner dictionaries are created only when their first camera
                            // arrives.
                            if (!monitorSettings.LayoutPageScreenCamera.TryGetValue(layout, out Dictionary<int, Dictionary<int, int>> pages))
                                monitorSettings.LayoutPageScreenCamera[layout] = pages = new Dictionary<int, Dictionary<int, int>>();
                            if (!pages.TryGetValue(page, out Dictionary<int, int> screens))
                                pages[page] = screens = new Dictionary<int, int>();
                            screens[screen] = camera;
                        }
                    }
                }
                // On HIK, monitor 0 gets no entry.
                settings.Monitors[monitor] = monitorSettings;
            }
            // The earlier monitor choice is restored.
            multiplexer.MonitorNumber = currentMonitor;

            Response.AddParam("SettingsJSON", settings.ToJson());
            Response.AddParam("IsSupportMultiplexer", multiplexer.IsSupportMultiplexer.ToString());
            Response.AddParam("MaxMonitors", multiplexer.MaxMonitors.ToString());
            return true;
        }

        private bool SetSettings()
        {
            string json = Request.Field("SettingsJSON", "");
            // With no JSON, nothing is changed and the answer is FAIL.
            if (string.IsNullOrEmpty(json))
                return false;

            var multiplexer = ServerContext.AnalogOutMultiplexer;
            var settings = VigilAnalogMultiplexerSettings.FromJson(json);
            int currentMonitor = multiplexer.MonitorNumber;

            // Only monitors present in the JSON are changed.
            foreach (KeyValuePair<int, VigilAnalogMultiplexerMonitor> monitor in settings.Monitors)
            {
                // The monitor number comes straight from the JSON key.
                multiplexer.MonitorNumber = monitor.Key;
                // The layout is applied first, so the cameras stored below for its first page
                // reach the hardware at once. SetCamera ignores cleared screens (-1).
                multiplexer.ChangeLayout(monitor.Value.Layout, 0, (int)monitor.Value.OutputType);
                // Only screens listed in the JSON are written. Other screens get no SetCamera call
                // here.
                foreach (var layout in monitor.Value.LayoutPageScreenCamera)
                    foreach (var page in layout.Value)
                        foreach (var screen in page.Value)
                            multiplexer.SetCamera(layout.Key, page.Key, screen.Key, screen.Value);
            }
            multiplexer.MonitorNumber = currentMonitor;
            // A parsed document counts as success. The calls above return no result to check.
            return true;
        }
    }
}
