namespace ZentaDex.Core.DataPort.RequestHandlers
{
    partial class VCMCommandRequestHandler : RequestHandler
    {
        /// <summary>
        /// Sends the server's current information to VIGIL Connect, as an access-control change
        /// does.
        /// </summary>
        private void UpdateVigilConnect()
        {
            ServerContext.VigilConnect.ReportInformation();
        }
    }
}
