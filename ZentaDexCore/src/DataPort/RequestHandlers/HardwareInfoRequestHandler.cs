/*
 * Reports recorder hardware and system details read from ServerContext.Master as string
 * parameters. The request is logged first. If the server context is not initialized, the response
 * is left with no parameters at all.
 */
using ATLREQUESTLib;
using ATLPARSERLib;
using System.Net.Sockets;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    class HardwareInfoRequestHandler : RequestHandler
    {
        public HardwareInfoRequestHandler(Parser request, Socket socket, ZentaDexContext serverContext) : base(request, socket, serverContext) { }

        public override void BuildResponse()
        {
            ServerContext.LogServerItem(Global.GetServerLogItem(GetRemoteHostIP(), Response.CommandString(eCommand.CMD_REQ_GET_HARDWARE_INFO), Request.Data.Length, ""), GetRemoteHostIP());
            // An uninitialized server sends no fields and no Result value, rather than an error
            // result.
            if (ServerContext.Initialized)
            {
                Response.AddParam("HardwareID", ServerContext.Master.HardwareId);
                Response.AddParam("BoardRevisionID", ServerContext.Master.BoardRevisionId);
                Response.AddParam("MaxChannels", ServerContext.Master.MaxVCapChannels.ToString());
                Response.AddParam("WindowsVersion", ServerContext.Master.WindowsVersion);
                Response.AddParam("Ram", ServerContext.Master.Ram.ToString());
                Response.AddParam("CPUInfo", ServerContext.Master.CPUInfo);
                Response.AddParam("SerialNo", ServerContext.Master.SerialNo);
                Response.AddParam("ModelNo", ServerContext.Master.ModelNo);
            }
        }
    }
}
