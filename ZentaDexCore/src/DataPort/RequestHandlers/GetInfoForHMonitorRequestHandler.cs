/*
 * Logs the request, then, once the server is initialized, fills the reply with uptime, site and
 * version, CPU and memory figures and the camera count. A series of RequestHelper sections
 * follows, and Result OK comes last.
 */
using System.Net.Sockets;
using ATLPARSERLib;
using ATLREQUESTLib;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    /// <summary>
    /// Health monitor information: when the server came up, load, footage ranges, archive and
    /// scavenger state, and the current server issues and critical errors.
    /// </summary>
    class GetInfoForHMonitorRequestHandler : RequestHandler
    {
        public GetInfoForHMonitorRequestHandler(Parser request, Socket socket, ZentaDexContext serverContext) : base(request, socket, serverContext) { }

        public override void BuildResponse()
        {
            // The entry is logged before the Initialized check, so requests made while the server
            // isn't ready are still recorded but get an empty reply.
            ServerContext.LogServerItem(Global.GetServerLogItem(GetRemoteHostIP(), Response.CommandString(eCommand.eGetInfoforHMonitor), Request.Data.Length, ""), GetRemoteHostIP());
            if (!ServerContext.Initialized)
                return;

            // A year-month-day pattern with a 24-hour clock and seconds, but no time zone.
            Response.AddParam("UpSince", ServerContext.UpSince.ToString("yyyy-MM-dd HH:mm:ss"));
            Response.AddParam("SiteName", ServerContext.Settings.SiteName);
            Response.AddParam("ServerVersion", ServerContext.ServerVersionString);
            Response.AddParam("CPUUsage", ServerContext.GetCPUUsage());
            Response.AddParam("MemUsage", ServerContext.GetMemUsage());
            Response.AddParam("MemTotal", ServerContext.GetMemTotal());
            Response.AddParam("camera_count", ServerContext.CameraCount.ToString());
            // Each helper appends its own parameters to the same Response in this order, and
            // Result is added only after all of them.
            RequestHelper.AddFootageStats(Response, ServerContext);
            RequestHelper.AddLastScavengedInfo(Response);
            RequestHelper.AddVigilArchiveInfo(Response);
            RequestHelper.AddServerIssues(Response);
            RequestHelper.AddHardDriveErrorInfo(Response, ServerContext);
            RequestHelper.AddServerCriticalErrors(Response, ServerContext);
            RequestHelper.AddTimeInfo(Response);
            Response.AddParam("Result", "OK");
        }
    }
}
