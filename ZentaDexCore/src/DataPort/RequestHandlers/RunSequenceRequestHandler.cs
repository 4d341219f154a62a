namespace ZentaDex.Core.DataPort.RequestHandlers
{
    using ATLPARSERLib;
    using ATLREQUESTLib;
    using System.Net.Sockets;
    using ZentaDex.Core.Utils;

    /// <summary>
    /// Class to handle requests to run or stop sequences
    /// </summary>
    class RunSequenceRequestHandler : RequestHandler
    {
        public RunSequenceRequestHandler(Parser request, Socket socket, ZentaDexContext serverContext) : base(request, socket, serverContext)
        { }

        public override void BuildResponse()
        {
            // A missing or unparsable Monitor becomes 0.
            int.TryParse(Request.Field("Monitor", ""), out int monitor);

            // Any action other than START, in any letter case, is treated as a stop.
            ServerContext.StartStopSequence(monitor, (Request.Field("Action", "").ToUpper() == "START"));

            // Report that it is running or it is in the process of stopping
            Response.AddParam("Status", ServerContext.SequenceRunning(monitor) ? "RUNNING" : "STOPING");
        }
    }
}
