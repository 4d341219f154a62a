/*
 * Logs the reboot request, writes Result OK into the response, and then calls RebootSystem with
 * the Source, User and LoginSessionID fields and whether the request came through a relay server.
 * Unlike the other handlers, it does not check whether the context is initialized.
 */
using System.Net.Sockets;
using ATLPARSERLib;
using ATLREQUESTLib;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    class SystemRebootRequestHandler : RequestHandler
    {
        public SystemRebootRequestHandler( Parser request, Socket socket, ZentaDexContext serverContext ) : base( request, socket, serverContext )
        {
        }

        public override void BuildResponse()
        {
            ServerContext.LogServerItem( Global.GetServerLogItem( GetRemoteHostIP(), Response.CommandString( eCommand.SystemReboot ), Request.Data.Length, "" ), GetRemoteHostIP() );

            Response.AddParam( "Result", "OK" );
            ServerContext.RebootSystem( Request.Field( "Source" ), Request.Field( "User" ), Request.Field( "LoginSessionID" ), IsFromRelayServer() );
        }
    }
}
