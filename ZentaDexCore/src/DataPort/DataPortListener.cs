/*
 * Accepts TCP connections on one port, wraps each in a DataPortSession, and every five seconds
 * reports the live sessions to the server context. Start creates the socket and two threads: one
 * binds, listens and accepts in a loop, and the other reads the shared activeSessions list under
 * activeSessionsLock. Stop sets stopEvent and disposes the socket so that a blocked Accept throws
 * and the accept loop ends. Stop then joins both threads. When the accept loop ends, the tracked
 * sessions are aborted and the socket is disposed.
 */
using Serilog;
using System.Net;
using System.Net.Sockets;

namespace ZentaDex.Core.DataPort;

internal class DataPortListener
{
    /// <summary>Server listener thread.</summary>
    private Thread listenerThread;

    /// <summary>
    /// The session info updater thread.
    /// </summary>
    private Thread sessionInfoUpdaterThread;

    /// <summary>
    /// A new socket is created on each Start. It is disposed both by Stop and by RunListener's
    /// finally block.
    /// </summary>
    private Socket listener;

    private readonly ZentaDexContext serverContext;

    private readonly string name;
    private readonly int port;
    private readonly bool enforceMaxConnections;

    /// <summary>
    /// Set by Stop and polled by both threads. The updater thread also uses it as a sleep of up to
    /// five seconds that Stop can interrupt.
    /// </summary>
    private readonly ManualResetEvent stopEvent = new(false);

    /// <summary>
    /// This list is replaced by a filtered copy rather than changed in place, so every read or
    /// reassignment must hold activeSessionsLock.
    /// </summary>
    private List<DataPortSession> activeSessions = new();
    private readonly object activeSessionsLock = new();

    /// <summary>
    /// Initializes a new instance of the <see cref="DataPortListener"/> class.
    /// </summary>
    /// <param name="serverContext">The server context.</param>
    /// <param name="name">The name of this listener. Used for logging.</param>
    /// <param name="port">The port on which to terminate connections.</param>
    /// <param name="enforceMaxConnections">
    /// Whether the listener should enforce the MaxConnections setting. 
    /// Means to distinguish legacy port connections from general VMS port connections.
    /// </param>
    public DataPortListener(ZentaDexContext serverContext, string name, int port, bool enforceMaxConnections = true)
    {
        this.serverContext = serverContext;
        this.name = name;
        this.port = port;
        this.enforceMaxConnections = enforceMaxConnections;
    }

    public void Start()
    {
        // A second Start first tears down the previous threads and socket. On the first call
        // listenerThread is null, so Stop does nothing.
        Stop();

        // Stop leaves the event set, so without this Reset both new threads would exit at once.
        stopEvent.Reset();

        listener = new Socket(IPAddress.Any.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
        listenerThread = new Thread(RunListener)
        {
            Name = name + " Listener"
        };
        listenerThread.Start();

        sessionInfoUpdaterThread = new Thread(RunSesssionInfoUpdater)
        {
            Name = name + " SesssionInfoUpdater"
        };
        sessionInfoUpdaterThread.Start();
    }

    public void Stop()
    {
        if (listenerThread != null)
        {
            stopEvent.Set();
            // Disposing the socket makes the pending Accept throw. RunListener then leaves through
            // its SocketException handler, which logs the error unless serverContext.ShuttingDown
            // is true.
            listener.Dispose();
            listenerThread.Join();
            listenerThread = null;

            // The updater only notices stopEvent when its five-second wait ends or is interrupted,
            // so this join returns once that thread leaves its loop.
            sessionInfoUpdaterThread.Join();
            sessionInfoUpdaterThread = null;
            Log.Information(name + " listener stopped.");
        }
    }

    /// <summary>
    /// Implementation of Legacy Port listener.
    /// </summary>
    private void RunListener()
    {
        try
        {
            var localEndpoint = new IPEndPoint(IPAddress.Any, port);
            listener.Bind(localEndpoint);
            listener.Listen(100);

            Log.Information($"{name} listener started on port {port}.");
            // The limit is read once per Start. Int32.MaxValue turns the check off for listeners
            // created with enforceMaxConnections false.
            int maxConnections = enforceMaxConnections ? serverContext.Settings.MaxDefaultConnections : Int32.MaxValue;

            while (!stopEvent.WaitOne(0))
            {
                // Accept blocks, so stopEvent is only checked again after a connection arrives.
                var socket = listener.Accept();
                if (serverContext.ShuttingDown)
                {
                    socket.Dispose();
                    break;
                }

                serverContext.GetConsolidatedConnectionCount(out _, out _, out var consolidatedConnections);
                // The comparison is strict. With a limit of 10, a socket is dropped only when the
                // consolidated count is already 11 or more.
                if (consolidatedConnections > maxConnections)
                {
                    Log.Warning($"Data Port Listener: Connection dropped due to max connections reached.");
                    socket.Dispose();
                    continue;
                }

                var session = new DataPortSession(socket, serverContext);
                session.Process();

                // Keep a reference to all sessions
                lock (activeSessionsLock)
                {
                    // Adding and then filtering on Active removes sessions that have ended. The
                    // new session stays in the list only if it already reports Active.
                    activeSessions.Add(session);

                    // Remove inactive sessions to clean up references.
                    activeSessions = activeSessions.Where(s => s.Active).ToList();
                }
            }
        }
        catch (SocketException ex)
        {
            if (!serverContext.ShuttingDown)
            {
                Log.Error(ex.ToString());
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex.ToString());
        }
        finally
        {
            // The finally block runs on every exit from the loop, including a break, so sessions
            // are aborted whenever accepting stops.
            lock (activeSessionsLock)
            {
                // Give all sessions an opportunity to close.
                activeSessions.ForEach(s => s.Abort());
            }

            listener.Dispose();
        }
    }

    private void RunSesssionInfoUpdater()
    {
        // WaitOne returns false on timeout, so the body first runs five seconds after Start and
        // then every five seconds until stopEvent is set.
        while (!stopEvent.WaitOne(5000))
        {
            List<Global.SessionInfo> l = new();

            lock (activeSessionsLock)
            {
                foreach (var session in activeSessions.Where(s => s.Active))
                {
                    // An error while reading one session is logged at debug level and that session
                    // is skipped, so the others are still reported.
                    try
                    {
                        var remoteEndPoint = (IPEndPoint)session.Socket.RemoteEndPoint;

                        l.Add(new Global.SessionInfo
                        {
                            dwRemoteHost = BitConverter.ToUInt32(remoteEndPoint.Address.GetAddressBytes().Reverse().ToArray(), 0),
                            dwRemotePort = (uint)remoteEndPoint.Port,
                            bUnchanged = true,
                            stLastUpdate = new Global.Stime
                            {
                                wYear = (ushort)session.CreationTime.Year,
                                wMonth = (ushort)session.CreationTime.Month,
                                wDay = (ushort)session.CreationTime.Day,
                                wHour = (ushort)session.CreationTime.Hour,
                                wMinute = (ushort)session.CreationTime.Minute,
                                wSecond = (ushort)session.CreationTime.Second
                            }
                        });
                    }
                    catch(Exception ex)
                    {
                        Log.Debug(ex.ToString());
                    }
                }

                // This call is made on every pass, with an empty list when no session is active,
                // and it is keyed by this listener's port.
                serverContext.SetDataPortSessionInfo(port, l);
            }
        }
    }
}
