/*
 * Logs the request with the client address, then acknowledges all acknowledgeable audit-log errors
 * and answers OK. No initialization check is made, so this runs even before the server is
 * initialized.
 */
using System.Net.Sockets;
using ATLPARSERLib;
using ATLREQUESTLib;
using ZentaDex.Core.Logging;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    /// <summary>
    /// Acknowledges every acknowledgeable error kept in the audit log.
    /// </summary>
    class ClearAcknowledgeableErrorsRequestHandler : RequestHandler
    {
        public ClearAcknowledgeableErrorsRequestHandler(Parser request, Socket socket, ZentaDexContext serverContext) : base(request, socket, serverContext) { }

        public override void BuildResponse()
        {
            ServerContext.LogServerItem(Global.GetServerLogItem(GetRemoteHostIP(), Response.CommandString(eCommand.eClearAcknowledgeableErrors), Request.Data.Length, ""), GetRemoteHostIP());

            AuditLog.AcknowledgeAllErrors();
            Response.AddParam("Result", "OK");
        }
    }
}
