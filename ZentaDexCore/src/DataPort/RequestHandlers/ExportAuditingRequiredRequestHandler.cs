/*
 * Logs the request in the server log, then answers whether exports are audited and which directory
 * holds the audit files.
 */
using System.Net.Sockets;
using ATLPARSERLib;
using ATLREQUESTLib;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    /// <summary>
    /// Tells the client whether exports must be audited and where the audit files go.
    /// </summary>
    class ExportAuditingRequiredRequestHandler : RequestHandler
    {
        public ExportAuditingRequiredRequestHandler(Parser request, Socket socket, ZentaDexContext serverContext) : base(request, socket, serverContext) { }

        public override void BuildResponse()
        {
            // The log entry is written before the Initialized check, so it is recorded even when
            // the server isn't ready; the reply then carries no Result.
            ServerContext.LogServerItem(Global.GetServerLogItem(GetRemoteHostIP(), Response.CommandString(eCommand.eExportAuditingRequired), Request.Data.Length, ""), GetRemoteHostIP());
            if (!ServerContext.Initialized)
                return;

            Response.AddParam("ExportAuditingRequired", ServerContext.Settings.ExportAuditing.ToString());
            Response.AddParam("ExportAuditFileDir", ServerContext.Settings.ExportAuditFileDir);
            Response.AddParam("Result", "OK");
        }
    }
}
