using System.Net.Sockets;
using ATLPARSERLib;
using ZentaDex.Core.Users;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    /// <summary>
    /// Hands the client the auto-logon credentials saved through the integrity command, decrypted
    /// on the server so the client holds no key.
    /// </summary>
    class AutoLoginAuthRequestHandler : RequestHandler
    {
        public AutoLoginAuthRequestHandler(Parser request, Socket socket, ZentaDexContext serverContext) : base(request, socket, serverContext) { }

        public override void BuildResponse()
        {
            bool autoLogon = AutoLogon.CheckAutoLogon(out string user, out string password);
            Response.AddParam("AutoLogon", autoLogon.ToString());
            if (autoLogon)
            {
                Response.AddParam("UserName", user);
                Response.AddParam("Password", password);
            }
            Response.AddParam("Result", "OK");
        }
    }
}
