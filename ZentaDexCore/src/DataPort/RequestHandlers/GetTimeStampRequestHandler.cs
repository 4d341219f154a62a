/*
 * Handles a timestamp request by filling the response solely through RequestHelper.AddTimeInfo,
 * the same helper the login reply uses, with no logging or initialization check.
 */
using ATLPARSERLib;
using ATLREQUESTLib;
using System.Net.Sockets;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    class GetTimeStampRequestHandler : RequestHandler
    {
        public GetTimeStampRequestHandler(Parser request, Socket socket, ZentaDexContext serverContext)
            : base(request, socket, serverContext)
        {
        }

        public override void BuildResponse()
        {
            RequestHelper.AddTimeInfo(Response);
        }
    }
}
