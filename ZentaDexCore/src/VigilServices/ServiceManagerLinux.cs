/*
 * Controls systemd units by running sudo /usr/bin/systemctl with an action and a unit name and
 * reading what it prints. Start and stop issue the action, then poll systemctl is-active until the
 * wanted state appears or the attempts run out; if they run out, an error is logged rather than
 * thrown. IsServiceRunning instead reads the full status output and hands it to SytemCtlStatus to
 * decide.
 */
using System;
using System.IO;
using System.Linq;
using System.Diagnostics;
using ZentaDex.Core.Utils;
using System.Threading;
using System.IO.Pipes;
using Serilog;

namespace ZentaDex.Core.VigilServices
{
    public class ServiceManagerLinux
    {
        public enum ActiveStatus
        {
            active,inactive,failed
        }
        
       public static void StartService(string serviceName)
        {

            ExecuteServiceAction("start", serviceName);
            // Six checks 300 ms apart give a unit roughly 1.8 seconds to report active before the
            // error is logged.
            for (int i = 0; i < 6; i++)
            {
                if (ActiveStatus.active == GetActiveStatus(serviceName))
                {
                    return;
                }
                Thread.Sleep(300);
            }

            Log.Error("Failed start service: " + serviceName);

        }

        public static void StopService(string serviceName)
        {
            ExecuteServiceAction("stop", serviceName);

            // Check if the service is not running after 30 seconds
            for (int q = 0; q<6; q++)
            { 

                // Only an inactive result ends the wait early. A unit that ends up failed keeps
                // the loop going until all six 5-second waits have passed.
                if (GetActiveStatus(serviceName) == ActiveStatus.inactive)
                {
                    return;
                }
            
                Thread.Sleep(5000);
            }
            
            Log.Error("Failed Stop service: " + serviceName);

        }

        public static void RestartService(string serviceName)
        {
            StopService(serviceName);
            StartService(serviceName);
        }


        public static bool IsServiceRunning(string serviceName)
        {
            string status = ExecuteServiceAction("status", serviceName);
            var sctlStatus = new SytemCtlStatus();
            sctlStatus.Parse(status);
            return sctlStatus.Actived;

        }


        static string ExecuteServiceAction(string action, string service_name)
        {
            // ReadToEnd blocks until systemctl closes its output. The text is searched only for
            // the denial message, so a denial is logged, not thrown, and the text is returned
            // either way.
            var status = ExecuteSystemctl(action, service_name).ReadToEnd();
            if (status.Contains("Access denied"))
            {
                Log.Error("Access denied: " + service_name);
            }
            return status;
        }

        private static StreamReader ExecuteSystemctl(string action, string service_name)
        {
            var info = new ProcessStartInfo();
            if (info != null)
            {
                info.FileName = "sudo";
                info.UseShellExecute = false;
                info.RedirectStandardOutput = true;
                // Arguments go through ArgumentList, so each one is passed whole without shell
                // parsing. A null action or name becomes an empty argument.
                info.ArgumentList.Add("/usr/bin/systemctl");
                info.ArgumentList.Add(action ?? string.Empty);
                info.ArgumentList.Add(service_name ?? string.Empty);
                var process = System.Diagnostics.Process.Start(info);
                if (process != null)
                {
                    var reader = process.StandardOutput;
                    if (reader != null)
                    {
                        return reader;
                    }
                }
            }
            throw new Exception("Failed to create new ProcessStartInfo");
        }

        public static ActiveStatus GetActiveStatus(string service_name)
        {
            var readString = ExecuteSystemctl("is-active", service_name).ReadToEnd();

            // inactive is tested first because that word contains active. For example, output
            // inactive gives inactive, active gives active, and failed or any other text gives
            // failed.
            if (readString.Contains("inactive"))
            {
                return ActiveStatus.inactive;
            }
            if (readString.Contains("active"))
            {
                return ActiveStatus.active;
            }
            return ActiveStatus.failed;
        }
    }
}
