/*
 * Sets up Serilog logging to the console and a daily rolling file, deletes diagnostic logs not
 * written for 30 days, then starts the server and blocks until SIGINT or SIGTERM. Main and the
 * signal handler share a static event: Main waits on it after StartServer, and the handler sets
 * it, so StopServer runs before Main returns.
 */
using Serilog;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace ZentaDexSvc
{
    class Program
    {
        /// <summary>
        /// Starts unset. OnStopSignal sets it and Main waits on it.
        /// </summary>
        private static readonly ManualResetEvent breakEvent = new ManualResetEvent(false);

        static void Main()
        {
            string diagnosticsFolder = "/opt/belbeTec/VIGIL/.3x/Diagnostics/";
            // Daily rolling puts the date between "SVCVigil-" and ".log", which is why
            // DeleteOldFiles matches "SVCVigil*.log".
            string goodLogFolder = diagnosticsFolder + "SVCVigil-.log";
            var RegHive = Vigil.PInvoke.RegistryHive.LocalMachine;
            
            int logMaxFileSizeBytes = ZentaDex.Core.Utils.RegistryUtil.ReadIntValue(RegHive, "Software\\ZENLELIX Tech\\Vigil DVR", "DiagnosticLogMaxFileSizeBytes", 0x40000000, 0);
            int diagnosticLogMaxFileCount = ZentaDex.Core.Utils.RegistryUtil.ReadIntValue(RegHive, "Software\\ZENLELIX Tech\\Vigil DVR", "DiagnosticLogMaxFiles", 7, 0);
            

            // With rollOnFileSizeLimit false, a day's file stops taking events once it reaches the
            // size limit. No new file starts until the next day.
            Log.Logger = new LoggerConfiguration()
                .MinimumLevel.Information()
                .WriteTo.Console(outputTemplate: "[{Timestamp:HH:mm:ss} {Level:u3}] {Message:lj}{NewLine}{Exception}")
                .WriteTo.File(goodLogFolder,
                rollingInterval: RollingInterval.Day,
                fileSizeLimitBytes: logMaxFileSizeBytes,
                outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
                encoding: null,
                hooks: null,
                rollOnFileSizeLimit: false,
                restrictedToMinimumLevel: Serilog.Events.LogEventLevel.Information,
                levelSwitch: null,
                shared: false,
                buffered: false,
                flushToDiskInterval: null,
                retainedFileCountLimit: diagnosticLogMaxFileCount)
                .CreateLogger();

            Log.Information("***************************************************************************");
            Log.Information("ZentaDex started. CTRL-C to stop.");
            Log.Information("Removing diagnostic logs untouched in 30 days...");

            // This runs before the signal handlers are registered. Its errors are logged rather
            // than thrown, so startup continues.
            DeleteOldFiles(diagnosticsFolder, "SVCVigil*.log");

            // Ctrl-C (SIGINT) and SIGTERM set breakEvent instead of ending the process.
            using var sigInt = PosixSignalRegistration.Create(PosixSignal.SIGINT, OnStopSignal);
            using var sigTerm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, OnStopSignal);

            var vigilObj = new ZentaDex.Core.ZentaDexMain();
            vigilObj.StartServer();

            // The main thread stays here until a stop signal arrives.
            breakEvent.WaitOne();

            vigilObj.StopServer();
            Log.Information("ZentaDex stopped.");
        }

        private static void OnStopSignal(PosixSignalContext context)
        {
            // Cancelling the default termination lets Main go on to StopServer.
            context.Cancel = true;
            breakEvent.Set();
        }

        private static void DeleteOldFiles(string path, string filespec)
        {
            // Delete files untouched for 30 days
            DateTime maxAge = DateTime.UtcNow.AddDays(-30);
            try
            {
                // Only the top folder is searched. A missing folder or an undeletable file throws
                // into the catch, which skips any files not yet checked.
                foreach (string file in System.IO.Directory.GetFiles(path, filespec))
                {
                    FileInfo fi = new FileInfo(file);
                    // A file last written 31 days ago is deleted, and one written 29 days ago is
                    // kept.
                    if (fi.LastWriteTimeUtc < maxAge)
                    {
                        fi.Delete();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.ToString());
            }
        }
    }
}
