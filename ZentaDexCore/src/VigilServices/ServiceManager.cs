/*
 * Gives the rest of the program one place to start, stop, restart and query background units by
 * name, and to start or stop the whole set of Vigil units in a fixed order. Every call is passed
 * to ServiceManagerLinux, whatever the platform. StartService, StopService and IsServiceRunning
 * catch any exception and only log a warning, so callers never see those failures. RestartService
 * has no catch, so its exceptions reach the caller.
 */
using System;
using ZentaDex.Core.Utils;
using Serilog;

namespace ZentaDex.Core.VigilServices
{
    class ServiceManager
    {
        /// <summary>
        /// Several of these names hold the same unit value, so StartVigilServices and
        /// StopVigilServices ask for that unit more than once. The running check in StartService
        /// and StopService makes each repeat do nothing once the first request has taken effect.
        /// </summary>
        public const string SERVICE_NAME_ACTIVE_DIRECTORY_MANAGER = "vigil.scavenger";
        public const string SERVICE_NAME_DATA_MANAGER = "vigil.data.manager";
        public const string SERVICE_NAME_INTEGRITY = "vigil.scavenger";
        public const string SERVICE_NAME_MEDIA_SERVER = "vigil.scavenger";
        public const string SERVICE_NAME_REMOTE_REGISTRATION = "vigil.remote.registration";
        public const string SERVICE_NAME_SCAVENGER = "vigil.scavenger";
        public const string SERVICE_NAME_SMART_SEARCH = "vigil.smart.search";
        public const string SERVICE_NAME_STREAM_SERVER = "vigil.stream.server";
        public const string SERVICE_NAME_UPDATE = "vigil.scavenger";
        public const string SERVICE_NAME_VPOS = "vigil.scavenger";

        public static void StartService(string serviceName)
        {
            try
            {
                // Checking first skips the start and its status polling for a unit that is already
                // running.
                if(!ServiceManagerLinux.IsServiceRunning(serviceName))
                {
                    ServiceManagerLinux.StartService(serviceName);
                }
            }
            catch(Exception e)
            {
                Log.Warning("Failed to start service: " + e.ToString());
            }
        }

        public static void StopService(string serviceName)
        {
            try
            {
                if(ServiceManagerLinux.IsServiceRunning(serviceName))
                {
                    ServiceManagerLinux.StopService(serviceName);
                }
            }
            catch(Exception e)
            {
                Log.Warning("Failed to stop service: " + e.ToString());
            }
        }

        public static void RestartService(string serviceName)
        {
            // Stop runs before start with no running check and no catch. On Linux the stop alone
            // may wait up to 30 seconds before the start is tried.
            ServiceManagerLinux.StopService(serviceName);
            ServiceManagerLinux.StartService(serviceName);
        }

        public static bool IsServiceRunning(string serviceName)
        {
            try
            {
                return ServiceManagerLinux.IsServiceRunning(serviceName);
            }
            catch (Exception e)
            {
                Log.Warning("Failed to determine if service is running: " + e.ToString());
            }
            // A failure to query is reported as not running, the same as a stopped unit.
            return false;
        }

        public static void StartVigilServices()
        {
             StartService(SERVICE_NAME_ACTIVE_DIRECTORY_MANAGER);
             StartService(SERVICE_NAME_DATA_MANAGER);
             StartService(SERVICE_NAME_INTEGRITY);
             StartService(SERVICE_NAME_REMOTE_REGISTRATION);
             StartService(SERVICE_NAME_SCAVENGER);
             StartService(SERVICE_NAME_SMART_SEARCH);
             StartService(SERVICE_NAME_STREAM_SERVER);
             StartService(SERVICE_NAME_MEDIA_SERVER);
             StartService(SERVICE_NAME_UPDATE);
             StartService(SERVICE_NAME_VPOS);
        }

        public static void StopVigilServices()
        {
            StopService(SERVICE_NAME_ACTIVE_DIRECTORY_MANAGER);
            StopService(SERVICE_NAME_DATA_MANAGER);
            StopService(SERVICE_NAME_INTEGRITY);
            StopService(SERVICE_NAME_REMOTE_REGISTRATION);
            StopService(SERVICE_NAME_SCAVENGER);
            StopService(SERVICE_NAME_SMART_SEARCH);
            StopService(SERVICE_NAME_STREAM_SERVER);
            StopService(SERVICE_NAME_MEDIA_SERVER);
            StopService(SERVICE_NAME_UPDATE);
            StopService(SERVICE_NAME_VPOS);
        }
    }


}
