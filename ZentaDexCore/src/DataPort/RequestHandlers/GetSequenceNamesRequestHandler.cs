/*
 * For each monitor up to the master's MaxMonitors, sends the sequence camera count and auto-start
 * flag from settings and the running state from the server context. The names follow the pattern
 * Mon0Count, and Result OK comes last.
 */
using System.Net.Sockets;
using ATLPARSERLib;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    /// <summary>
    /// Reports each monitor's sequence: its camera count, whether it starts on its own, and
    /// whether it is running now.
    /// </summary>
    class GetSequenceNamesRequestHandler : RequestHandler
    {
        public GetSequenceNamesRequestHandler(Parser request, Socket socket, ZentaDexContext serverContext) : base(request, socket, serverContext) { }

        public override void BuildResponse()
        {
            if (!ServerContext.Initialized)
                return;

            // MonitorCount is the master's maximum, not the number of monitors that have a
            // sequence.
            int monCount = ServerContext.Master.MaxMonitors;
            Response.AddParam("MonitorCount", monCount.ToString());
            for (int i = 0; i < monCount; i++)
            {
                // Monitor indexes are zero-based. SaveServerSettings range-checks them against the
                // same MaxMonitors.
                Response.AddParam("Mon" + i + "Count", ServerContext.Settings.SequenceCameraCount[i].ToString());
                Response.AddParam("Mon" + i + "AutoStart", ServerContext.Settings.SequenceEnabled[i].ToString());
                Response.AddParam("Mon" + i + "Running", ServerContext.SequenceRunning(i).ToString());
            }
            Response.AddParam("Result", "OK");
        }
    }
}
