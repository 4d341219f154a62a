using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Vigil.Dvr.Server;
using ATLVIGILLib;
using ZentaDex.Core.AutoFind;
using ZentaDex.Core.CameraControlPort;
using ZentaDex.Core.DataPort;
using ZentaDex.Core.Destinations;
using ZentaDex.Core.HTTPPort;
using ZentaDex.Core.Logging;
using ZentaDex.Core.Utils;
using ZentaDex.Core.VigilServices;
using Vigil.PInvoke;
using Serilog;

namespace ZentaDex.Core
{
    /// <summary>
    /// Owns the server lifecycle. StartServer runs RunServer on its own thread, and StopServer
    /// signals that thread and waits for it to end.
    /// </summary>
    public class ZentaDexMain
    {
        /// <summary>
        /// stopEvent is set by StopServer. It ends both RunServer and the update loop.
        /// </summary>
        private readonly ManualResetEvent stopEvent = new ManualResetEvent(false);
        /// <summary>
        /// appRunEvent is set by RunServer once startup is done. This lets StopServer wait for
        /// startup to finish before it shuts down.
        /// </summary>
        private readonly ManualResetEvent appRunEvent = new ManualResetEvent(false);
        private Thread thread;
        DataPortListener dataPortListener;
        CameraControlPortListener cameraControlPortListener;
        DataPortListener diagnosticPortListener;
        HTTPPortHandler httpPortHandler;
        AutoFindListener autoFindListener;
        bool livePortEnabled;
        bool playbackPortEnabled;
        bool httpPortEnabled;

        /// <summary>
        /// StopServer runs first so that calling start twice never leaves two server threads
        /// running.
        /// </summary>
        public void StartServer()
        {
            //Make sure server is not already running.
            StopServer();

            // Added as a part of the mantis 4012
            CheckFootageDestinations();

            // A missing value reads as true, so a first start is not reported as ungraceful.
            // StartServer writes false and only StopServer writes true, so a process that ends
            // without StopServer is recorded on the next start.
            if (!RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, "Software\\ZenleBex\\Vigil DVR", "GracefulShutdown", true, RegistryView.Default))
            {
                // The time is stored in UTC as text in the format "yyyy-MM-dd HH:mm:ss".
                RegistryUtil.WriteStringValue(RegistryHive.LocalMachine, "Software\\ZenleBex\\Vigil DVR", "LastUngracefulShutdownUTC", DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss"), RegistryView.Default, true);
                AuditLog.AddEntry("Last shutdown was not graceful.", ATLAUDITLib.eErrorLevel.eLevelInformative, "Startup");
            }
            RegistryUtil.WriteBoolValue(RegistryHive.LocalMachine, "Software\\ZenleBex\\Vigil DVR", "GracefulShutdown", false, RegistryView.Default, true);

            // Both events are reset before the thread starts. A stopEvent left set by the previous
            // stop would otherwise end RunServer at once, and a set appRunEvent would let
            // StopServer run before startup.
            stopEvent.Reset();
            appRunEvent.Reset();
            thread = new Thread(RunServer)
            {
                Name = "Main Server Thread"
            };
            thread.Start();
            Log.Information("ZentaDex Service has started.");
        }

        public void StopServer()
        {
            if (thread != null)
            {
                stopEvent.Set();
                // This blocks until RunServer has started its listeners, so a stop that arrives
                // during startup waits for startup to finish.
                appRunEvent.WaitOne();
			    Thread.Sleep(1000);
                thread.Join();
                thread = null;
                // The flag is written only after the server thread has joined, so true means
                // shutdown completed.
                RegistryUtil.WriteBoolValue(RegistryHive.LocalMachine, "Software\\ZenleBex\\Vigil DVR", "GracefulShutdown", true, RegistryView.Default, false);
                Logging.AppEventLog.LogInfo("ZentaDex Service has stopped.");
            }
        }

        /// <summary>
        /// Capture starts before the listeners. Shutdown runs in reverse order: listeners, then
        /// POS, then capture, then Terminate.
        /// </summary>
        private void RunServer()
        {
            var serverContext = new ZentaDexContext();
            serverContext.Initialize();
            serverContext.StartCapture();

            if (serverContext.POS.IsValid())
            {
                // Let pos know about the window handle for posting event 
                serverContext.POS.hWndBarney = (IntPtr)serverContext.POSAlarmWindowHwnd;

                serverContext.POS.Start();
            }

            StartListeners(serverContext);

            // The first pass runs immediately because dueTime starts at zero. After that, each
            // Update returns the wait before the next pass, and the loop ends as soon as stopEvent
            // is set.
            var updateThread = new Thread(() =>
            {
                TimeSpan dueTime = TimeSpan.Zero;
                while (!stopEvent.WaitOne(dueTime))
                {
                    dueTime = serverContext.Update();
                }
            });
            updateThread.Start();

            // Create event so application like VigilReports will know that
            // Vigil is running.
            var vigilRunningEvent = CreateVigilRunningEvent();
            vigilRunningEvent?.Set();

            // Set only after StartListeners, so StopServer cannot trigger StopListeners before the
            // listener fields are assigned.
            appRunEvent.Set();
            stopEvent.WaitOne();
            updateThread.Join();

            // Reset event to signal that Vigil is not running.
            vigilRunningEvent?.Reset();
            vigilRunningEvent?.Dispose();

            Log.Information("ZentaDex is shutting down.");
            serverContext.ShuttingDown = true;

            StopListeners(serverContext);

            if (serverContext.POS.IsValid())
            {
                serverContext.POS.Stop();
            }

            serverContext.StopCapture();
            serverContext.Terminate();
        }

        /// <summary>
        /// A listener field stays null when its setting is off, and StopListeners relies on that
        /// null check. Live and playback have no listener object, so their enabled flags are kept
        /// in fields for the stop.
        /// </summary>
        private void StartListeners(ZentaDexContext serverContext)
        {
            if (serverContext.Settings.IPPortDataEnabled)
            {
                dataPortListener = new DataPortListener(serverContext, "Data Port",
                                                              serverContext.Settings.IPPortData, true);
                dataPortListener.Start();
            }

            if (serverContext.Settings.IPPortCameraControlEnabled)
            {
                cameraControlPortListener = new CameraControlPortListener(serverContext);
                cameraControlPortListener.Start();
            }

            // LiveExternal defaults to false, so live opens unless that registry value is true.
            livePortEnabled = serverContext.Settings.IPPortLiveEnabled && !RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, "Software\\ZenleBex\\Vigil DVR\\IPPorts", "LiveExternal", false, RegistryView.Default);
            if (livePortEnabled)
            {
                serverContext.RemoteViewer.set_LocalPort(EnumIPDaemon.eIPDaemonLive, serverContext.Settings.IPPortLive);
                serverContext.RemoteViewer.set_MaxConnections(EnumIPDaemon.eIPDaemonLive, serverContext.Settings.MaxLive);
                serverContext.RemoteViewer.set_Listening(EnumIPDaemon.eIPDaemonLive, true);
                Log.Information($"Live Video listener started on port {serverContext.Settings.IPPortLive}.");
            }

            //VideoPlayback only active on Host
            playbackPortEnabled = serverContext.Settings.IPPortPlaybackEnabled && serverContext.Settings.HostPlaybackInVigil;
            if (playbackPortEnabled)
            {
                serverContext.RemoteViewer.set_LocalPort(EnumIPDaemon.eIPDaemonPlayback, serverContext.Settings.IPPortPlayback);
                serverContext.RemoteViewer.set_MaxConnections(EnumIPDaemon.eIPDaemonPlayback, serverContext.Settings.MaxPlayback);
                serverContext.RemoteViewer.set_Listening(EnumIPDaemon.eIPDaemonPlayback, true);
                Log.Information($"Playback Video listener started on port {serverContext.Settings.IPPortPlayback}.");
            }

            // HTTPExternal defaults to true, so the HTTP handler starts only when that registry
            // value exists and is false.
            httpPortEnabled = serverContext.Settings.IPPortHTTPEnabled && !RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, "Software\\ZenleBex\\Vigil DVR\\IPPorts", "HTTPExternal", true, RegistryView.Default);
            if (httpPortEnabled)
            {
                httpPortHandler = new HTTPPortHandler(serverContext);
                httpPortHandler.Start();
            }

            // The diagnostic port opens on every start, whatever the settings.
            diagnosticPortListener = new DataPortListener(serverContext, "Diagnostic Port",
                                                          serverContext.Settings.IPPortDiagnostic, false);
            diagnosticPortListener.Start();

            if (serverContext.Settings.AllowAutoDetect)
            {
                autoFindListener = new AutoFindListener(serverContext);
                autoFindListener.Start();
            }
        }

        private void StopListeners(ZentaDexContext serverContext)
        {
            if (dataPortListener != null)
            {
                dataPortListener.Stop();
                dataPortListener = null;
            }

            if (cameraControlPortListener != null)
            {
                cameraControlPortListener.Stop();
                cameraControlPortListener = null;
            }

            if (diagnosticPortListener != null)
            {
                diagnosticPortListener.Stop();
                diagnosticPortListener = null;
            }

            if (httpPortHandler != null)
            {
                httpPortHandler.Stop();
                httpPortHandler = null;
            }

            if (autoFindListener != null)
            {
                autoFindListener.Stop();
                autoFindListener = null;
            }

            // Only turns off the RemoteViewer listeners that StartListeners turned on.
            if (livePortEnabled)
            {
                serverContext.RemoteViewer.set_Listening(EnumIPDaemon.eIPDaemonLive, false);
                Log.Information("Live Video listener has stopped.");
            }

            if (playbackPortEnabled)
            {
                serverContext.RemoteViewer.set_Listening(EnumIPDaemon.eIPDaemonPlayback, false);
                Log.Information("Playback Video listener has stopped.");
            }

            //Remote Web Browser Server
            if (Global.ProcessIsRunning("RemoteWebBrowserServer.exe"))
            {
                // KillProcess gets the name without its extension: "RemoteWebBrowserServer".
                ProcessKiller.KillProcess(Path.GetFileNameWithoutExtension("RemoteWebBrowserServer.exe"));
            }
        }

        private EventWaitHandle CreateVigilRunningEvent()
        {            
            return null;
        }

        /// This method checks that a video destination exists, and an audio destination as well
        /// when the device supports audio recording. If one is missing, a default destination is
        /// created on the first available fixed NTFS drive from F:\ onwards and the destinations
        /// are saved. If no such drive is found, nothing is changed.
        private void CheckFootageDestinations()
        {

            //Define next default root
            string strNextDefaultRoot = "F:\\";

            //Load the Destination lis
            List<Destination> destinations = DestinationsHelper.LoadDestinations().Values.ToList();

            //Will help to check if Audio and Video footage destinations are defined.
            bool bVideoDestinationFound = false;
            bool bAudioDestinationFound = false;

            // make sure there is a video and audio destination.
            foreach(Destination destination in destinations)
            {
                // Backup video drives also count as a video destination.
                if (destination.DestinationType == Destination.EnumDestinationType.eVideoDataDrive ||
                                                destination.DestinationType == Destination.EnumDestinationType.eBackupVideoDataDrive)
                {
                    bVideoDestinationFound = true;
                    continue;
                }
                else if (destination.DestinationType == Destination.EnumDestinationType.eAudioDataDrive ||
                    destination.DestinationType == Destination.EnumDestinationType.eBackupAudioDataDrive)
                {
                    bAudioDestinationFound = true;
                    continue;
                }
            }

            //Device that support audio recording will have the key Software\\ZenleBex\\Vigil DVR\\Audio\\Device0 exist
            bool bAudioRecordingIsSupported = RegistryUtil.KeyExists(RegistryHive.LocalMachine, "Software\\ZenleBex\\Vigil DVR\\Audio\\Device0", RegistryView.Default);

            //If Video destination is found, and (video doesn't support audio or audio destionation is available)
            //nothing more is needed to be done.
            if (bVideoDestinationFound && (bAudioDestinationFound || !bAudioRecordingIsSupported))
            {
                // Without audio support, a video destination alone is enough, whatever the audio
                // destinations are.
                return;
            }


            // Find next available device and edit path accordingly.
            string strLastRoot = "";
            List<string> roots = new List<string>();
            foreach (var drive in DriveInfo.GetDrives().Where(d => d.DriveType == DriveType.Fixed && d.DriveFormat == "NTFS"))
            {
                // Drive names compare as text against "F:\". For example, C:\ and D:\ are skipped,
                // while F:\ and G:\ are kept.
                if (drive.IsReady && drive.Name.ToUpper().CompareTo(strNextDefaultRoot) >= 0 && drive.Name.ToUpper().CompareTo(strLastRoot) != 0)
                    roots.Add(drive.Name);
            }

            if (roots.Count == 0)
            {
                return;
            }

            roots.Sort();
            // The lowest drive letter from F onwards wins, and both new destinations share it. For
            // example, drives C:\, G:\ and F:\ give F:\Data\ and F:\Audio\.
            string newRoot = roots[0];

            // Destinations are saved only when one was added. ServiceManager logs failures rather
            // than throwing, so a scavenger stop that fails still lets the save go ahead.
            bool bChanges = false;

            //Missing the Video destination is present.
            if (!bVideoDestinationFound)
            {
                //Determine the next root and use named data folder
                string strFootagePath = $"{newRoot}Data\\";

                //Create destination if does not exist 
                destinations.Add(new Destination() { Name = "Data01", DestinationType = Destination.EnumDestinationType.eVideoDataDrive, Path = strFootagePath, RootPath = newRoot });

                //Set flag
                bChanges = true;

                Log.Information($"Creating default video destination ({strFootagePath})"); ;
            }

            //If audio supported and destination is not present, add it
            if (bAudioRecordingIsSupported && !bAudioDestinationFound)
            {
                //Determine the next root and use named data folder
                string strFootagePath = $"{newRoot}Audio\\";

                //Create destination if does not exist 
                destinations.Add(new Destination() { Name = "Audio01", DestinationType = Destination.EnumDestinationType.eAudioDataDrive, Path = strFootagePath, RootPath = newRoot });

                //Set flag
                bChanges = true;

                Log.Information($"Creating default audio destination ({strFootagePath})");
            }

            //if changes where made, stop services, save and restart service
            if (bChanges)
            {
                //Stop Vigil Service that will access destinations
                ServiceManager.StopService(ServiceManager.SERVICE_NAME_SCAVENGER);

                // Save the destinations
                DestinationsHelper.SaveDestinations(destinations);

                //Start Vigil Service
                ServiceManager.StartService(ServiceManager.SERVICE_NAME_SCAVENGER);
            }
        }
    }
}
