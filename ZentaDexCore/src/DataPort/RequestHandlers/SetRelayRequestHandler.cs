/*
 * Switches one relay output on or off and replies OK when the output change succeeds.
 */
using System.Net.Sockets;
using ATLVIGILLib;
using Vigil.Utils;
using ZentaDex.Core.Utils;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    class SetRelayRequestHandler: RequestHandler
    {
        #region constructor

        public SetRelayRequestHandler(ATLPARSERLib.Parser request, Socket socket, ZentaDexContext serverContext) : base(request, socket, serverContext)
        {
        }

        #endregion


        public override void BuildResponse()
        {
            int relayNo = NoneExceptionConvert.ToInt32WithDefault(Request.Field("RelayNo"), 0);
            bool enabled = NoneExceptionConvert.ToBooleanVerboseWithDefault(Request.Field("Enabled"), false);


            // RelayNo is one-based, so a missing or non-numeric value becomes 0 and is passed as
            // -1. When the call fails, no Result is added.
            if (ServerContext.SetDigitalOutput(relayNo - 1, enabled, eDOTriggerMode.DOT_SCRIPT, false, GetRemoteHostIP(), Request.Field("Username")))
            {
                Response.AddParam("Result", "OK");
            }
        }

    }
}
