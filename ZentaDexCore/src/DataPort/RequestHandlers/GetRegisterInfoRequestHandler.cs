using System.Net.Sockets;
using ATLPARSERLib;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    /// <summary>
    /// Lists the enabled POS connections with their connection type, terminal name and register
    /// number.
    /// </summary>
    class GetRegisterInfoRequestHandler : RequestHandler
    {
        public GetRegisterInfoRequestHandler(Parser request, Socket socket, ZentaDexContext serverContext) : base(request, socket, serverContext) { }

        public override void BuildResponse()
        {
            if (!ServerContext.Initialized)
                return;

            RequestHelper.AddPOSInfo(Response, ServerContext);

            // Numbered the same way as AddPOSInfo: the n-th enabled connection.
            bool[] enabled = ServerContext.Settings.POSEnabled;
            int[] registerNumbers = ServerContext.Settings.POSRegisterNumbers;
            int pos = 0;
            for (int i = 1; i < enabled.Length; i++)
            {
                if (enabled[i])
                {
                    pos++;
                    Response.AddParam("POSRegister" + pos, (i < registerNumbers.Length ? registerNumbers[i] : 0).ToString());
                }
            }
            Response.AddParam("Result", "OK");
        }
    }
}
