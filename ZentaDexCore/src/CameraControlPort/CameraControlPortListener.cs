/*
 * Runs a TCP accept loop on its own thread for the camera control port. Each admitted socket is
 * wrapped in a CameraControlPortSession, and the sessions still tracked are aborted when the loop
 * exits. Start calls Stop first, so each instance has at most one listener thread. Stop signals
 * the event, disposes the socket to break the blocking Accept, and then joins the thread.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace ZentaDex.Core.CameraControlPort
{
	class CameraControlPortListener
	{
		//
		// Thread managemenet
		//
		private Thread listenerThread;
		private Socket listener;
		private readonly ManualResetEvent stopEvent = new ManualResetEvent(false);

		private readonly ZentaDexContext serverContext;

		public CameraControlPortListener(ZentaDexContext serverContext)
		{
			this.serverContext = serverContext;
		}

		public void Start()
		{
			Stop();

			// Stop leaves the event set, so without this reset the new loop would exit before its
			// first Accept.
			stopEvent.Reset();
			listener = new Socket(IPAddress.Any.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
			listenerThread = new Thread(RunListener) { Name = "Camera Control Port Listener" };
			listenerThread.Start();
		}

		public void Stop()
		{
			if (listenerThread != null)
			{
				stopEvent.Set();
				listener.Dispose();
				listenerThread.Join();
				Log.Information("Camera Control Port listener stopped.");
			}
		}

		private void RunListener()
		{
			List<CameraControlPortSession> sessions = new();
			try
			{
				var endpoint = new IPEndPoint(IPAddress.Any, serverContext.Settings.IPPortCameraControl);
				listener.Bind(endpoint);
				listener.Listen(100);
				Log.Information($"Camera Control Port listener started on port {serverContext.Settings.IPPortCameraControl}.");

				int maxConnectionsFromSettings = serverContext.Settings.MaxDefaultConnections;
				while (!stopEvent.WaitOne(0))
				{
					Socket clientSocket = listener.Accept();

					if (serverContext.ShuttingDown)
					{
						clientSocket.Dispose();
						break;
					}

					serverContext.GetConsolidatedConnectionCount(out _, out _, out int totalConnections);

					// The comparison is strict: with a limit of 10, a count of 10 still admits the
					// socket and a count of 11 refuses it.
					if (totalConnections > maxConnectionsFromSettings)
					{
						Log.Warning("Camera Control Port: Connection dropped due to max connections reached.");
						clientSocket.Dispose();
						continue;
					}

					var session = new CameraControlPortSession(clientSocket, serverContext);
					session.Process();
					sessions.Add(session);
					// Finished sessions are pruned after each add, so the list holds only active
					// sessions for the abort in the finally block.
					sessions = sessions.Where(s => s.Active).ToList();
				}
			}
			catch (SocketException socketException)
			{
				// Disposing the socket during shutdown is expected to make Accept fail, so that
				// error is not logged.
				if (!serverContext.ShuttingDown)
					Log.Error(socketException.ToString());
			}
			catch (Exception exception)
			{
				Log.Error(exception.ToString());
			}
			finally
			{
				sessions.ForEach(s => s.Abort());
				listener.Dispose();
			}
		}
	}
}
