/*
 * Returns idle PTZ cameras to a configured activity once they have been inactive long enough. On
 * each initialized run it checks channels 0 to 255. For each channel with auto-restart enabled
 * whose inactivity, rounded to minutes, has reached that channel's timeout, it starts a tour or
 * sends the camera to a preset or pattern. The preset or pattern setting is used as a number when
 * it parses as an integer, and as a name otherwise.
 */
using System;
using ATLVIGILLib;

namespace ZentaDex.Core.ServerTasks
{
    internal class AutoRestartPTZTask : IntervalTask
    {
        public AutoRestartPTZTask(TimeSpan interval, ZentaDexContext serverContext)
            : base(interval)
        {
            this.serverContext = serverContext;
        }

        protected override void Run()
        {
            if (!serverContext.Initialized)
            {
                return;
            }

            for (int channel = 0; channel < 256; channel++)
            {
                if (serverContext.Settings.AutoRestartPTZ[channel])
                {
                    // Adding 10 before the integer division by 60 rounds remainders of 50 or more
                    // up: 110 gives 2, while 109 gives 1.
                    int inactiveTimeInMinutes = (serverContext.CameraControl.GetInactivityDuration(channel) + 10) / 60;

                    if (inactiveTimeInMinutes >= serverContext.Settings.AutoRestartPTZTimeout[channel])
                    {
                        eAutoRestartPTZMode autoRestartMode = serverContext.Settings.AutoRestartPTZMode[channel];
                        if (autoRestartMode == eAutoRestartPTZMode.eARPTZTour)
                        {
                            serverContext.CameraControl.StartTour(channel);
                        }
                        else
                        {
                            // Every mode other than tour reaches this branch; preset mode goes to
                            // a preset, and any other mode runs a pattern.
                            string nameOrNumber = serverContext.Settings.AutoRestartPTZPatternOrPresetName[channel];
                            int desiredPreset;
                            if (int.TryParse(nameOrNumber, out desiredPreset))
                            {
                                if (autoRestartMode == eAutoRestartPTZMode.eARPTZPreset)
                                {
                                    // The stored number is one-based and the camera call takes a
                                    // zero-based index, so a stored "3" becomes 2.
                                    serverContext.CameraControl.GotoPreset(channel, desiredPreset - 1);
                                }
                                else
                                {
                                    serverContext.CameraControl.RunPattern(channel, desiredPreset - 1);
                                }
                            }
                            else
                            {
                                if (autoRestartMode == eAutoRestartPTZMode.eARPTZPreset)
                                {
                                    serverContext.CameraControl.GotoPreset(channel, nameOrNumber);
                                }
                                else
                                {
                                    serverContext.CameraControl.RunPattern(channel, nameOrNumber);
                                }
                            }
                        }
                    }
                }
            }
        }

        private readonly ZentaDexContext serverContext;
    }
}
