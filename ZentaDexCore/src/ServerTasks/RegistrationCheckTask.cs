/*
 * Applies licensing state to the server once a minute. Each initialized run reads the
 * registration, license count and trial days for modules 20, 13 and 11. If the server trial has
 * expired, it stops capture and ends the run; otherwise it adjusts video destinations and a motion
 * detection setting to match what modules 13 and 20 allow. Destination changes are applied only
 * when module 13's count differs from the last count applied, and they are saved while the
 * scavenger service is stopped.
 */
using System;
using System.Collections.Generic;
using Serilog;
using Vigil.PInvoke;
using ZentaDex.Core.Destinations;
using ZentaDex.Core.Licensing;
using ZentaDex.Core.VigilServices;

namespace ZentaDex.Core.ServerTasks
{
    internal class RegistrationCheckTask : IntervalTask
    {
        public RegistrationCheckTask(TimeSpan interval, ZentaDexContext serverContext)
            : base(interval)
        {
            this.serverContext = serverContext;
        }

        protected override void Run()
        {
            // The constructor's interval governs only the first run; every later run comes one
            // minute after the previous one.
            this.interval = TimeSpan.FromMinutes(1);
            if (!serverContext.Initialized)
            {
                return;
            }

            int[] moduleCodes = { 20, 13, 11 };

            var isRegistered = new Dictionary<int, bool>();
            var licenseCount = new Dictionary<int, int>();
            var trialDaysRemaining = new Dictionary<int, int>();

            foreach (int moduleCode in moduleCodes)
            {
                isRegistered[moduleCode] = Registration.IsModuleRegistered(moduleCode);
                licenseCount[moduleCode] = Registration.GetLicenseCount(moduleCode);
                trialDaysRemaining[moduleCode] = Registration.GetTrialDaysRemaining(moduleCode);
            }

            // Handle module expirations
            if (Registration.ServerTrialModeExpired())
            {
                Log.Information("ZentaDex trial mode has expired.");
                serverContext.StopCapture();
                return;
            }

            // If video storage licenses trial is expired, handle them here.
            if (trialDaysRemaining[13] == 0)
            {
                // With no registration the count stays 0, which UpdateVideoDestinations then turns
                // into one active drive.
                int n = 0;
                if (isRegistered[13])
                {
                    n = licenseCount[13];
                }

                // The field is nullable, so the first run that reaches this point always applies
                // the count; after that, only a change in the count does.
                if (lastHardDriveLicenseCount != n)
                {
                    UpdateVideoDestinations(n);
                    lastHardDriveLicenseCount = n;
                }
            }

            // Unregistered PTZ Detection => Disable
            if ((trialDaysRemaining[20] == 0) && !isRegistered[20])
            {
                // This is set again on each run while the condition holds, so any later change to
                // the setting is undone on the next run.
                serverContext.Settings.DetectMotionOnSubStream = false;
            }
        }

        private void UpdateVideoDestinations(int licenseCount)
        {
            if (licenseCount == 0)
            {
                // Storage not licensed, licenseCount set to 1 to enable one drive for video.
                licenseCount = 1;
            }

            var destinations = DestinationsHelper.LoadDestinations(RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR", true);

            int driveCount = 0;
            bool changed = false;
            foreach (Destination destination in destinations.Values)
            {
                // Only video and deactivated drives take part and are counted; all other
                // destination types are left alone.
                if (destination.DestinationType == Destination.EnumDestinationType.eVideoDataDrive ||
                    destination.DestinationType == Destination.EnumDestinationType.eDeactivatedDrive)
                {
                    // A negative count activates every candidate drive. Otherwise the first
                    // licenseCount drives in enumeration order become video drives and the rest
                    // are deactivated; for example, a count of 2 with three drives leaves the
                    // third one deactivated.
                    if (licenseCount < 0 || driveCount < licenseCount)
                    {
                        if (destination.DestinationType != Destination.EnumDestinationType.eVideoDataDrive)
                        {
                            destination.DestinationType = Destination.EnumDestinationType.eVideoDataDrive;
                            changed = true;
                        }

                        driveCount++;
                    }
                    else if (destination.DestinationType != Destination.EnumDestinationType.eDeactivatedDrive)
                    {
                        destination.DestinationType = Destination.EnumDestinationType.eDeactivatedDrive;
                        changed = true;
                    }
                }
            }

            // Nothing is saved and no service is restarted when every drive already has the wanted
            // type.
            if (changed)
            {
                ServiceManager.StopService("vigil.scavenger");
                DestinationsHelper.SaveDestinations(destinations.Values, RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR");
                ServiceManager.StartService("vigil.scavenger");

                if (serverContext.Initialized)
                {
                    serverContext.Master.RefreshDrives(true);
                }
            }
        }

        private readonly ZentaDexContext serverContext;
        private int? lastHardDriveLicenseCount;
    }
}
