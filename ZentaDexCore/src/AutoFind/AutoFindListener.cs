/*
 * Answers UDP discovery requests: it binds port 4111, broadcasts an announcement to port 4112 when
 * it starts, and then replies to each exact request string with the site name, port data and
 * server role. Start calls Stop first, so a restart never leaves an old thread running. Stop sets
 * the stop event and closes the socket to unblock the receiving thread, then joins it.
 */
using Serilog;
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ZentaDex.Core.AutoFind
{
    internal class AutoFindListener
    {
        private const int LISTEN_PORT = 4111;
        private const int BROADCAST_PORT = 4112;
        /// <summary>
        /// Checked only between receives; because Receive blocks, Stop also closes the socket to
        /// get the loop to exit.
        /// </summary>
        private readonly ManualResetEvent stopEvent = new(false);
        private readonly ZentaDexContext serverContext;
        private Thread listenerThread;
        private UdpClient listener;

        public AutoFindListener(ZentaDexContext serverContext)
        {
            this.serverContext = serverContext;
        }

        public void Start()
        {
            // Stopping first releases the old socket and thread, so the new UdpClient can bind the
            // same port.
            this.Stop();

            this.stopEvent.Reset();
            this.listener = new UdpClient(LISTEN_PORT);

            this.listenerThread = new Thread(this.RunListener) { Name = "Auto Find Listener" };
            this.listenerThread.Start();
        }

        public void Stop()
        {
            if (this.listenerThread != null)
            {
                this.stopEvent.Set();
                // Closing the socket makes the blocked Receive throw a SocketException, which ends
                // RunListener; Join then waits for that thread's finally block to run.
                this.listener.Close();
                this.listenerThread.Join();

                Log.Information("Auto Find listener stopped.");
            }
        }

        private void RunListener()
        {
            try
            {
                Log.Information($"Auto Find listener started on port {LISTEN_PORT}.");

                /* Send a response when we first go active to let the clients know we're here */
                this.SendResponse(new IPEndPoint(IPAddress.Broadcast, BROADCAST_PORT));

                IPEndPoint ep = new(IPAddress.Any, LISTEN_PORT);
                // WaitOne(0) polls the event without blocking, so the stop check adds no delay
                // between datagrams.
                while (!this.stopEvent.WaitOne(0))
                {
                    // ep is passed by ref and overwritten with the sender's address, which
                    // SendResponse then replies to.
                    var recvBuffer = this.listener.Receive(ref ep);
                    if (recvBuffer != null)
                    {
                        string temp = Encoding.Default.GetString(recvBuffer);
                        // The text must match exactly, and requests are ignored until the context
                        // is initialized.
                        if (temp == "VGLAD_C|IP_Request" && this.serverContext.Initialized)
                        {
                            Log.Information($"[{ep.Address}->{LISTEN_PORT}] Auto Find request received");
                            this.SendResponse(ep);
                        }
                    }
                }
            }
            catch (SocketException e)
            {
                if (!this.serverContext.ShuttingDown)
                {
                    /* On shutdown, we can get the 10004 error because another thread called close
                     * on the socket we are listening on. So only log this exception if it
                     * happens while the Auto Find listener is running normally. */
                    Log.Error(e.ToString());
                }
            }
            catch (Exception e)
            {
                Log.Error(e.ToString());
            }
            finally
            {
                // Runs however the loop ends, including after Stop has already closed the same
                // client.
                this.listener.Close();
            }
        }

        private void SendResponse(IPEndPoint remoteEP)
        {
            // Pipe-separated reply starting with "VGLAD_S", followed by the site name, the port
            // data and either REVIEWSTATION or SERVER.
            string response = "VGLAD_S|" + this.serverContext.Settings.SiteName + "|" + this.serverContext.Settings.IPPortData.ToString() + "|" + (this.serverContext.IsReviewStation ? "REVIEWSTATION" : "SERVER");
            byte[] responseData = Encoding.Default.GetBytes(response);
            this.listener.Send(responseData, responseData.Length, remoteEP);
        }
    }
}
