/*
 * Keeps each active audio channel's recording state in line with the audio schedule on each run
 * once the server context is initialized. The schedule object is created and loaded on the first
 * initialized run, and after that it is reloaded only when the context's reload flag was set. For
 * each channel, the wanted state comes from the schedule when scheduling is enabled for that
 * channel, and otherwise from its normal recording setting. Only a change of state is written
 * back, audited and logged.
 */
using System;
using Vigil.Localization;
using ZentaDex.Core.Logging;

namespace ZentaDex.Core.ServerTasks
{
    internal class AudioScheduleTask : IntervalTask
    {
        public AudioScheduleTask(TimeSpan interval, ZentaDexContext serverContext)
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

            // The flag is copied and cleared before loading, so a reload request raised while
            // LoadSchedule runs stays set for the next run.
            bool needsReload = serverContext.AudioScheduleNeedsReload;

            // If the reload wasn't done here, it wouldn't be done until the rest of the
            // objects loaded, resulting in odd-seeming time lags between VIGIL coming up
            // and when audio scheduling actually started.

            serverContext.AudioScheduleNeedsReload = false;

            if (schedule == null)
            {
                schedule = new ZentaDex.Core.Audio.AudioSchedule(serverContext);
                schedule.LoadSchedule();
            }
            else if (needsReload)
            {
                schedule.LoadSchedule();
            }

            // Channels are numbered from 1 up to and including AudioChannelCount.
            for (int audioChannel = 1; audioChannel <= serverContext.Master.AudioChannelCount; audioChannel++)
            {
                if (serverContext.AudioRecorder.ChannelActive[audioChannel])
                {
                    bool newRecordingState = schedule.IsScheduleEnabled(audioChannel) ? schedule.IsActive(audioChannel) : schedule.NormallyRecording(audioChannel);

                    // Actual state may be independent of schedule.
                    if (newRecordingState != serverContext.AudioRecorder.ChannelRecording[audioChannel])
                    {
                        // Because this runs only when the state differs, the audit log gets one
                        // entry per start or stop rather than one per run.
                        serverContext.AudioRecorder.ChannelRecording[audioChannel] = newRecordingState;

                        var msg = newRecordingState ? Languages.GetLanString(10091, false) : Languages.GetLanString(10092, false);
                        AuditLog.AddEntry(msg + " " + Languages.GetLanString(10094, false) + " " + serverContext.AudioRecorder.get_AudioSettings(audioChannel).bstrChannelName,
                                          ATLAUDITLib.eErrorLevel.INFO,
                                          Languages.GetLanString(11988, false),
                                          "");
                        Serilog.Log.Debug($"Audio channel {audioChannel} recording status is now {newRecordingState}.");

                    }
                }
            }
        }

        private readonly ZentaDexContext serverContext;
        private ZentaDex.Core.Audio.AudioSchedule schedule;
    }
}
