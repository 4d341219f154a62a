/*
 * Reports whether the named file exists on the server as "1" or "0", sending "0" for an empty
 * name, and always adds Result "OK".
 */
using System.Net.Sockets;
using ATLPARSERLib;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    class FindFileRequestHandler : RequestHandler
    {
        public FindFileRequestHandler(Parser request, Socket socket, ZentaDexContext serverContext) : base(request, socket, serverContext) { }
        public override void BuildResponse()
        {
            var filename = Request.Field("Filename", "");
            if (!string.IsNullOrEmpty(filename))
                Response.AddParam("FileExists", System.IO.File.Exists(filename) ? "1" : "0");
            else
                Response.AddParam("FileExists", "0");
            Response.AddParam("Result", "OK");
        }
    }
}
