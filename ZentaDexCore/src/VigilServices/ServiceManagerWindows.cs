/*
 * Controls Windows services through ServiceController. Start and stop act only when the service is
 * not already in the target state, then wait up to 30 seconds for it. Any exception, including a
 * timed-out wait or an unknown service name, is replaced by a plain Exception whose message is
 * only the service name, so the original error is not carried along.
 */
using System;
using System.ServiceProcess;
using ZentaDex.Core.Utils;
using Serilog;

namespace ZentaDex.Core.VigilServices
{
    public class ServiceManagerWindows
    {
      public static void StartService(string serviceName)
        {
            try
            {
                using (var serviceController = new ServiceController(serviceName))
                {
                    if (serviceController.Status != ServiceControllerStatus.Running)
                    {
                        serviceController.Start();
                        serviceController.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
                    }
                }
            }
            catch (Exception)
            {
                throw new Exception(serviceName);
            }
        }

        public static void StopService(string serviceName)
        {
            try
            {
                using (var serviceController = new ServiceController(serviceName))
                {
                    if (serviceController.Status != ServiceControllerStatus.Stopped)
                    {
                        serviceController.Stop();
                        serviceController.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
                    }
                }
            }
            catch (Exception)
            {
                throw new Exception(serviceName);
            }
        }

        /// <summary>
        /// Stop then start, each with its own 30-second wait, so a restart can take about a minute
        /// before an exception ends it.
        /// </summary>
        public static void RestartService(string serviceName)
        {
            StopService(serviceName);
            StartService(serviceName);
        }


        public static bool IsServiceRunning(string serviceName)
        {
            try
            {
                using (var serviceController = new ServiceController(serviceName))
                {
                    return (serviceController.Status == ServiceControllerStatus.Running);
                }
            }
            catch (Exception)
            {
                throw new Exception(serviceName);
            }
        }
    }
}
