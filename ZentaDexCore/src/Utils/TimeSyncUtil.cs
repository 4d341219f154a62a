/*
 * Runs and queries clock synchronisation. The NTP operations are sent as eVigilIntegrityCommand
 * requests through IntegrityCommunicator, each named by an "Operation" parameter. Status answers
 * are read from a response field of the same name as the operation. SyncTimeToNetTimeServer
 * instead launches net.exe directly after validating the server name.
 */
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using ATLPARSERLib;
using Serilog;
using ZentaDex.Core.VigilServices;
using Vigil.Utils;

namespace ZentaDex.Core.Utils
{
    public static class TimeSyncUtil
    {
        public static void RunNTPTimeSync()
        {
            Log.Information("Running NTP time sync.");
            
            ATLREQUESTLib.Request req = new ATLREQUESTLib.Request
            {
                ServerCommand = ATLREQUESTLib.eCommand.eVigilIntegrityCommand
            };
            
            req.AddParam("Operation", "RunTimeSync");

            Parser resp;
            // The response is not examined, so a failed send is not reported to the caller.
            IntegrityCommunicator.SendIntegrityCommand(req, out resp);
        }

        public static bool IsNTPTImeSyncRunning()
        {
            ATLREQUESTLib.Request req = new ATLREQUESTLib.Request {ServerCommand = ATLREQUESTLib.eCommand.eVigilIntegrityCommand };
            req.AddParam("Operation", "IsTimeSyncRunning");

            Parser resp;
            IntegrityCommunicator.SendIntegrityCommand(req, out resp);

            // A null response, a missing field or an unconvertible value all give false.
            return resp != null &&
                   NoneExceptionConvert.ToBooleanWithDefault(resp.Field("IsTimeSyncRunning"), false);
        }

        public static bool GetLastTimeNTPSyncSuccessful()
        {
            ATLREQUESTLib.Request req = new ATLREQUESTLib.Request { ServerCommand = ATLREQUESTLib.eCommand.eVigilIntegrityCommand };
            req.AddParam("Operation", "GetLastTimeSyncSuccessful");

            Parser resp;
            IntegrityCommunicator.SendIntegrityCommand(req, out resp);

            return resp != null &&
                   NoneExceptionConvert.ToBooleanVerboseWithDefault(resp.Field("GetLastTimeSyncSuccessful"), false);
        }

        public static void SyncTimeToNetTimeServer(string server)
        {
            Log.Information("Running NET TIME time sync.");

            try
            {
                // The name must start with a letter or digit and contain only letters, digits,
                // '.', '_' and '-'. So "time.local" passes, while "host /x" or a quoted value is
                // rejected and cannot add arguments to the net.exe command line. A null server
                // throws here and is caught and logged below.
                if (!Regex.IsMatch(server.Trim(), @"^[A-Za-z0-9][A-Za-z0-9._-]*$"))
                {
                    Log.Error("Invalid time server name: " + server);
                    return;
                }

                ProcessStartInfo info = new ProcessStartInfo
                {
                    FileName = "net.exe",
                    Arguments = "TIME \\\\" + server.Trim() + " /SET /YES",
                    UseShellExecute = false,
                    CreateNoWindow = true
                };
                using (Process p = Process.Start(info))
                {
                    // Blocks until net.exe exits; its exit code is not read, so only a launch
                    // failure is logged.
                    p.WaitForExit();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.ToString());
            }
        }
    }
}
