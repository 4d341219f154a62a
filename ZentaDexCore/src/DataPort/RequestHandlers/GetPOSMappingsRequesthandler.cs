/*
 * Sends the stored map strings unparsed. Index 0 of the array is not a terminal and is skipped.
 */
using System.Net.Sockets;
using ATLPARSERLib;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    /// <summary>
    /// Sends the register-to-camera map of each POS terminal as stored, keyed by the one-based
    /// terminal number.
    /// </summary>
    class GetPOSMappingsRequesthandler : RequestHandler
    {
        public GetPOSMappingsRequesthandler(Parser request, Socket socket, ZentaDexContext serverContext) : base(request, socket, serverContext) { }

        public override void BuildResponse()
        {
            if (!ServerContext.Initialized)
                return;

            string[] maps = ServerContext.Settings.POSPriorityCamerasToRegistersMap;
            // Counts terminal slots, not maps sent. An array of 5 gives 4 even if some entries are
            // empty, and an empty array gives 0 rather than -1.
            Response.AddParam("POSMapCount", System.Math.Max(maps.Length - 1, 0).ToString());
            for (int terminal = 1; terminal < maps.Length; terminal++)
            {
                // Empty maps are left out, so the POSMap numbers can have gaps.
                if (!string.IsNullOrEmpty(maps[terminal]))
                    Response.AddParam("POSMap" + terminal, maps[terminal]);
            }
            Response.AddParam("Result", "OK");
        }
    }
}
