/*
 * Runs the audit-log operation named by the Operation field. AddEntry records the client's
 * message, level, function name, state and error code and description, tagged with the client's
 * address. HasUnacknowledgedErrors returns that flag as text. No initialization check is made
 * here.
 */
using System.Net.Sockets;
using ATLAUDITLib;
using ATLPARSERLib;
using Vigil.Utils;
using ZentaDex.Core.Logging;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    /// <summary>
    /// Adds an entry to the server's audit log, or tells whether it holds unacknowledged errors.
    /// An unknown operation gets "FAIL".
    /// </summary>
    class AuditLogCommandRequestHandler : RequestHandler
    {
        public AuditLogCommandRequestHandler(Parser request, Socket socket, ZentaDexContext serverContext) : base(request, socket, serverContext) { }

        public override void BuildResponse()
        {
            // Only the default branch clears this.
            bool success = true;
            switch (Request.Field("Operation", ""))
            {
                case "AddEntry":
                    // A missing or non-numeric ErrorLevel becomes eInfo, and a missing or
                    // non-numeric ErrorCode becomes 0.
                    AuditLog.AddEntry(Request.Field("Message", ""),
                        (eErrorLevel)NoneExceptionConvert.ToInt32WithDefault(Request.Field("ErrorLevel", ""), (int)eErrorLevel.eInfo),
                        Request.Field("FunctionName", ""),
                        Request.Field("State", ""),
                        NoneExceptionConvert.ToInt32WithDefault(Request.Field("ErrorCode", ""), 0),
                        Request.Field("ErrorDescription", ""),
                        GetRemoteHostIP());
                    break;
                case "HasUnacknowledgedErrors":
                    Response.AddParam("HasUnacknowledgedErrors", AuditLog.HasUnacknowledgedErrors().ToString());
                    break;
                default:
                    success = false;
                    break;
            }

            // Result is added on every path, including an unknown operation.
            Response.AddParam("Result", success ? "OK" : "FAIL");
        }
    }
}
