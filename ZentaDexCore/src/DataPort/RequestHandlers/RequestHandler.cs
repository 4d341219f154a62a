/*
 * Provides the shared request/response plumbing for data port handlers. The constructor binds the
 * parsed request, socket and server context, and creates a Response already tagged with the
 * request's command and encryption state. Process logs the caller, times the subclass's
 * BuildResponse, which fills Response, and then sends it compressed over the same socket. Response
 * must therefore be complete when BuildResponse returns.
 */
namespace ZentaDex.Core.DataPort.RequestHandlers
{
    using ATLPARSERLib;
    using ATLREQUESTLib;
    using System;
    using System.Net;
    using System.Net.Sockets;
    using ZentaDex.Core.Utils;

    /// <summary>
    /// Base class for the handlers of data port requests
    /// </summary>
    abstract class RequestHandler
    {
        protected Socket socket;

        public abstract void BuildResponse();

        public ZentaDexContext ServerContext { get; private set; }

        public Parser Request { get; private set; }

        public ATLREQUESTLib.Request Response { get; protected set; }

        public RequestHandler(Parser request, Socket socket, ZentaDexContext serverContext)
        {
            this.socket = socket;
            Request = request;
            ServerContext = serverContext;
            Response = new ATLREQUESTLib.Request();
            // The response echoes the request's Command field, and on the next line it encrypts
            // its data only when the request itself arrived encrypted.
            Response.ServerCommand = Response.CommandEnum(Request.Field("Command", ""));
            Response.EncryptData = Request.WasEncrypted();
        }

        /// <summary>
        /// Build the response for the request and send it back over the socket
        /// </summary>
        public void Process()
        {
            // Process relies on a connected socket with IP endpoints, since both endpoints are
            // cast straight to IPEndPoint.
            int remotePort = ((IPEndPoint)socket.RemoteEndPoint).Port;
            int localPort = ((IPEndPoint)socket.LocalEndPoint).Port;
            Serilog.Log.Information($"[{GetRemoteHostIP()}:{remotePort}->{localPort}] Received request ({Request.Field("Command", "")})");

            DateTime startTime = DateTime.UtcNow;
            BuildResponse();
            Serilog.Log.Debug($"BuildResponse ({GetType().Name}) took {(DateTime.UtcNow - startTime).TotalMilliseconds:F3} ms.");

            SendResponse(socket, Response);
        }

        public static void SendResponse(Socket socket, ATLREQUESTLib.Request response)
        {
            byte[] compressedData = response.CompressedDataEx(1);
            // GetUpperBound(0) + 1 is the array length, so the buffer is exactly the size of the
            // compressed data.
            byte[] sendBuffer = new byte[compressedData.GetUpperBound(0) + 1];
            int index = 0;
            foreach (byte value in compressedData)
            {
                sendBuffer[index++] = value;
            }
            socket.Send(sendBuffer);
        }

        protected Parser GetEmbeddedRequest(Parser request, eCommand command)
        {
            ATLREQUESTLib.Request commandRequest = new ATLREQUESTLib.Request();
            // The command enum is turned into its string through a throwaway Request, and that
            // string selects which embedded command's parser is returned.
            return request.GetEmbeddedCmdParserObj(commandRequest.CommandString(command));
        }

        protected void AddEmbeddedResponse(ATLREQUESTLib.Request embeddedResponse)
        {
            Response.AddEmbeddedRequestData(embeddedResponse.ServerCommand, embeddedResponse.Data());
        }

        protected string GetRemoteHostIP()
        {
            // A null socket yields an empty string, which then fails the loopback test in
            // IsFromRelayServer.
            if (socket == null)
            {
                return "";
            }
            return ((IPEndPoint)socket.RemoteEndPoint).Address.ToString();
        }

        /// <summary>
        /// Checks whether the request came from the local stream server process
        /// </summary>
        protected bool IsFromRelayServer()
        {
            // Only the exact IPv4 loopback text passes, so remote callers are rejected before any
            // process lookup.
            if (GetRemoteHostIP() != "127.0.0.1")
            {
                return false;
            }

            int streamServerPid = GetStreamServerPid();
            if (streamServerPid == 0)
            {
                return false;
            }

            int remotePort = ((IPEndPoint)socket.RemoteEndPoint).Port;
            // The caller counts as the relay only if its source port is one of the TCP ports owned
            // by that process.
            foreach (ushort port in NetworkUtil.GetLocalTCPPortsByPid(streamServerPid))
            {
                if (port == remotePort)
                {
                    return true;
                }
            }
            return false;
        }

        private int GetStreamServerPid()
        {
            // When several processes share the name, the first one returned is used, and 0 stands
            // for none found.
            System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcessesByName("SVCStreamServer");
            if (processes.Length != 0)
            {
                return processes[0].Id;
            }
            return 0;
        }
    }
}
