/*
 * Runs the operation named in the Operation field, and only SaveAutoLogon is recognised. It stores
 * the given credentials through AutoLogon, or removes the stored auto-logon when UserName is
 * empty. Any other operation returns Result=Invalid, while SaveAutoLogon returns OK in both of its
 * branches because the AutoLogon calls return no status.
 */
using ATLREQUESTLib;
using System.ServiceProcess;
using ATLPARSERLib;
using System.Net.Sockets;
using Newtonsoft.Json;
using System.Net.NetworkInformation;
using ZentaDex.Core.Users;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    class IntegrityCommandRequestHandler : RequestHandler
    {
        public IntegrityCommandRequestHandler(Parser request, Socket socket, ZentaDexContext serverContext)
            : base(request, socket, serverContext) { }

        public override void BuildResponse()
        {
            bool success = true;
            if (Request.Field("Operation", "") == "SaveAutoLogon")
            {
                if (!string.IsNullOrEmpty(Request.Field("UserName", "")))
                    AutoLogon.SaveAutoLogon(Request.Field("UserName", ""), Request.Field("Password", ""));
                else
                    AutoLogon.DeleteAutoLogon();
            }
            else
            {
                success = false;
            }

            Response.AddParam("Result", success ? "OK" : "Invalid");
        }
    }
}
