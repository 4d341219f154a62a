/*
 * Reads the recorder's relay output count and status array, sends RelayCount, then sends one
 * enabled flag per relay.
 */
using System.Net.Sockets;
using ATLPARSERLib;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    /// <summary>
    /// Reports the state of each relay output. Relays are numbered from 1, as SetRelay takes them.
    /// </summary>
    class GetRelayStatusRequestHandler : RequestHandler
    {
        public GetRelayStatusRequestHandler(Parser request, Socket socket, ZentaDexContext serverContext) : base(request, socket, serverContext) { }

        public override void BuildResponse()
        {
            if (!ServerContext.Initialized)
                return;

            int relayCount = ServerContext.Recorder.DigitalOutputs;
            bool[] status = ServerContext.Recorder.DOStatus;
            Response.AddParam("RelayCount", relayCount.ToString());
            for (int relay = 0; relay < relayCount; relay++)
            {
                // A relay beyond the end of the status array reads as False. Relay index 0 is sent
                // as Relay1Enabled.
                Response.AddParam("Relay" + (relay + 1) + "Enabled", (relay < status.Length && status[relay]).ToString());
            }
            Response.AddParam("Result", "OK");
        }
    }
}
