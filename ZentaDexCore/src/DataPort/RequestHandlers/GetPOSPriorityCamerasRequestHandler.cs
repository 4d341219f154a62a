/*
 * Parses each terminal's map string into entries and sends four parameters per valid entry,
 * followed by Result OK.
 */
using System.Net.Sockets;
using ATLPARSERLib;
using Vigil.Utils;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    /// <summary>
    /// One row per entry of the priority camera map. The map keeps terminals, registers and
    /// cameras one-based; the reply gives them zero-based, as GetCameraFromRegister takes them.
    /// </summary>
    class GetPOSPriorityCamerasRequestHandler : RequestHandler
    {
        public GetPOSPriorityCamerasRequestHandler(Parser request, Socket socket, ZentaDexContext serverContext) : base(request, socket, serverContext) { }

        public override void BuildResponse()
        {
            if (!ServerContext.Initialized)
                return;

            string[] maps = ServerContext.Settings.POSPriorityCamerasToRegistersMap;
            // Index 0 holds no terminal, so slot 1 becomes TerminalNumber 0.
            for (int terminal = 1; terminal < maps.Length; terminal++)
            {
                if (string.IsNullOrEmpty(maps[terminal]))
                    continue;

                // Each entry is "register:camera" or "register:camera:preset".
                foreach (string map in maps[terminal].Split(';'))
                {
                    string[] mapColumns = map.Split(':');
                    // Entries without a colon are skipped, including the empty piece after a
                    // trailing semicolon.
                    if (mapColumns.Length < 2)
                        continue;

                    int camera = NoneExceptionConvert.ToInt32WithDefault(mapColumns[1], 0);
                    // Camera 0, a negative number and text that doesn't parse are all skipped, so
                    // a row is sent only for a camera of 1 or more.
                    if (camera < 1)
                        continue;

                    Response.AddParam("TerminalNumber", (terminal - 1).ToString());
                    // An unreadable register becomes 0 and so -1 in the reply. The entry "3:5:2"
                    // on terminal 2 gives terminal 1, register 2, camera 4 and preset 2.
                    Response.AddParam("RegisterNumber", (NoneExceptionConvert.ToInt32WithDefault(mapColumns[0], 0) - 1).ToString());
                    Response.AddParam("CameraNumber", (camera - 1).ToString());
                    // The preset is sent unshifted, and as 0 when the entry has no third column or
                    // it doesn't parse.
                    Response.AddParam("Preset", (mapColumns.Length > 2 ? NoneExceptionConvert.ToInt32WithDefault(mapColumns[2], 0) : 0).ToString());
                }
            }
            Response.AddParam("Result", "OK");
        }
    }
}
