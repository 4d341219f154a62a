/*
 * Receives alarms on a queue and processes them one at a time on a dedicated thread. For each
 * alarm it loads alert settings by alarm kind and runs preset, pattern or tour PTZ actions on the
 * cameras configured for it, both when the alarm starts and when it ends. The first time an alarm
 * key is seen, each monitor's prior view is saved and that monitor's rotation of alarm cameras is
 * built. Alarms with audio join a rotation list, and alarms with a timeout join an
 * auto-acknowledge list. Timer entry points and AckAlarm are called from outside and share all of
 * this state with the handler thread under one lock. Acknowledging removes the alarm's cameras
 * from the rotation, and a monitor's prior view is restored once no alarms remain on it.
 */
using ATLALARMSLib;
using ATLCAMERACONTROLLib;
using ATLVIGILLib;
using Serilog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Vigil.PInvoke;
using ZentaDex.Core.Analytics;
using ZentaDex.Core.Utils;

namespace ZentaDex.Core.Alarms
{
   internal class AlarmHandler : IDisposable
   {
      /// <summary>
      /// One camera in a monitor's alarm rotation. Number starts at 0 for the first alarm using
      /// Channel and is incremented for each further alarm using the same channel, so it always
      /// equals the alarm count minus one.
      /// </summary>
      private class SequenceCamera
      {
         public string Name { get; set; }
         public int Number { get; set; }
         public int Channel { get; set; }
      }

      /// <summary>
      /// Soft cap on m_colAlarmData, applied at the end of HandleAlarm.
      /// </summary>
      private const int MAX_ALARMS = 100;
      /// <summary>
      /// Size of every per-monitor array. Indexes here are 0-based, while ServerAlarmData.Monitor
      /// is compared as index + 1.
      /// </summary>
      private const int MAX_MONITORS = 9;
      /// <summary>
      /// AlarmType values in the inclusive range 101..200 are treated as video analytics events
      /// everywhere in this class.
      /// </summary>
      private const int MIN_VA_EVENT = 101;
      private const int MAX_VA_EVENT = 200;

      /// <summary>
      /// All known alarms in insertion order. Lookups use SingleOrDefault on Key, so each Key may
      /// appear at most once; HandleAlarm adds an entry only when none is found.
      /// </summary>
      private readonly List<ServerAlarmData> m_colAlarmData = new List<ServerAlarmData>();
      /// <summary>
      /// A single value shared by all monitors. It is overwritten each time a monitor's sequence
      /// starts from empty, and RemoveSequenceCamera writes it back when a monitor's last alarm is
      /// removed.
      /// </summary>
      private int m_nOriginalActiveMonitor;
      /// <summary>
      /// Keyed by SafeKey(camera), so each camera holds at most one pending PTZ restore, namely the
      /// latest alarm that moved it.
      /// </summary>
      private readonly Dictionary<string, ServerAlarmData> m_colAutoRestartPTZAfterAlarm = new Dictionary<string, ServerAlarmData>();
      /// <summary>
      /// This array and the four that follow hold each monitor's state, captured when its alarm
      /// list goes from empty to its first alarm. ResetMonitor reads them back.
      /// </summary>
      private readonly bool[] m_arrWasSequencing = new bool[MAX_MONITORS];
      private readonly int[] m_arrOriginalCameraNumber = new int[MAX_MONITORS];
      private readonly int[] m_arrOriginalLayout = new int[MAX_MONITORS];
      private readonly int[] m_arrOriginalPage = new int[MAX_MONITORS];
      private readonly int[] m_arrOriginalOutputType = new int[MAX_MONITORS];
      /// <summary>
      /// Per-monitor alarms shown in rotation. A non-empty list means the monitor is in alarm mode,
      /// and StartSequence keeps normal sequencing stopped on it.
      /// </summary>
      private readonly List<ServerAlarmData>[] m_arrAlarmSequenceCollection = new List<ServerAlarmData>[MAX_MONITORS];
      /// <summary>
      /// Per-monitor distinct camera channels taken from the alarms in
      /// m_arrAlarmSequenceCollection. The list is rebuilt whenever a new alarm arrives and is
      /// decremented on acknowledge.
      /// </summary>
      private readonly List<SequenceCamera>[] m_colSequenceCamera = new List<SequenceCamera>[MAX_MONITORS];
      /// <summary>
      /// Unacknowledged alarms that have audio. BeepAlarm cycles through them using
      /// m_nAudioSequenceIndex.
      /// </summary>
      private readonly List<ServerAlarmData> m_colAudioSequence = new List<ServerAlarmData>();
      private int m_nAudioSequenceIndex;
      /// <summary>
      /// Unacknowledged alarms with AutoAckTimeout &gt; 0, keyed by alarm key and polled by
      /// OnAutoAckTimer.
      /// </summary>
      private readonly Dictionary<string, ServerAlarmData> m_colAutoAckAlarms = new Dictionary<string, ServerAlarmData>();
      /// <summary>
      /// Rotation positions used by SequenceAlarm. They are advanced before use, so the first entry
      /// shown is index 1 modulo the count.
      /// </summary>
      private readonly int[] m_arrSequenceIndex = new int[MAX_MONITORS];
      private readonly int[] m_arrCameraIndex = new int[MAX_MONITORS];
      /// <summary>
      /// PlayBeep extracts the beep resource to this temp path, and Dispose deletes the file.
      /// </summary>
      private readonly string beepFile = Path.Combine(Path.GetTempPath(), "vigilbeep.wav");

      private static bool PlaySound(string pszSound, UIntPtr hmod, SoundFlags fdwSound)
      {
         Console.WriteLine("TODOVIGIL: PlaySound");
         return true;
      }

      private readonly ZentaDexContext serverContext;
      /// <summary>
      /// Every collection above is read and written only while this lock is held, by the handler
      /// thread and by each public entry point. Timers and acknowledges therefore never see a
      /// half-updated sequence. Nested calls such as AckAlarm into BeepAlarm work because C# lock
      /// is reentrant.
      /// </summary>
      private readonly object lockObject = new object();
      /// <summary>
      /// Producer-consumer queue. QueueAlarm may be called from any thread, and RunHandlerThread is
      /// its only consumer.
      /// </summary>
      private readonly BlockingCollection<Alarm> queuedAlarms = new BlockingCollection<Alarm>();
      private Thread handlerThread;
      private CancellationTokenSource cancelSource;

      /// <summary>
      /// Allocates a list for each of the MAX_MONITORS slots, so later indexing by monitor never
      /// meets null.
      /// </summary>
      public AlarmHandler(ZentaDexContext serverContext)
      {
         this.serverContext = serverContext;

         for (int i = 0; i < MAX_MONITORS; i++)
         {
            m_arrAlarmSequenceCollection[i] = new List<ServerAlarmData>();
            m_colSequenceCamera[i] = new List<SequenceCamera>();
         }
      }

      /// <summary>
      /// Calls Stop first, so calling Start twice restarts the thread instead of leaving two
      /// consumers. The queue is not recreated, so alarms queued before Start or across a restart
      /// are still processed.
      /// </summary>
      public void Start()
      {
         Stop();

         cancelSource = new CancellationTokenSource();
         handlerThread = new Thread(RunHandlerThread) { Name = "Alarm handler thread" };
         handlerThread.Start();
      }

      /// <summary>
      /// Cancellation is seen only inside Take, so an alarm already being handled finishes before
      /// Join returns. The token source is disposed only after Join, because the thread reads its
      /// Token. This method does nothing when the thread was never started.
      /// </summary>
      public void Stop()
      {
         if (handlerThread != null)
         {
            cancelSource.Cancel();
            handlerThread.Join();
            handlerThread = null;

            cancelSource.Dispose();
            cancelSource = null;
         }
      }

      /// <summary>
      /// The loop ends only through the OperationCanceledException that Take throws once Stop
      /// cancels the token; no other exception type is caught here.
      /// </summary>
      private void RunHandlerThread()
      {
         try
         {
            while (true)
            {
               var alarm = queuedAlarms.Take(cancelSource.Token);
               HandleAlarm(alarm);
            }
         }
         catch (OperationCanceledException) { /* We're just stopping the thread */}
      }

      /// <summary>
      /// Does not block. The alarm is handled later on the handler thread, and a null alarm is
      /// accepted here and dropped by HandleAlarm.
      /// </summary>
      public void QueueAlarm(Alarm alarm)
      {
         queuedAlarms.Add(alarm);
      }

      /// <summary>
      /// Core processing for one alarm. It loads alert settings, finds or creates the
      /// ServerAlarmData, and starts or ends PTZ actions depending on EndTime. For a new key it
      /// also snapshots monitors and builds rotations. It then registers the alarm for audio and
      /// auto-ack, stops normal sequencing on alarmed monitors, and trims the alarm list.
      /// </summary>
      private void HandleAlarm(Alarm oAlarm)
      {
         MotionAlarmSettings motionAlarmSettings = default;
         lock (lockObject)
         {
            // Alarms that arrive while the context is uninitialized or shutting down are dropped
            // and never retried.
            if (oAlarm == null || !serverContext.Initialized || serverContext.ShuttingDown)
            {
               return;
            }

            AlarmAlertSettings oAlertSettings = new AlarmAlertSettings();
            string guid = "";

            // DI and motion settings are read with AlarmInput - 1, so input 3 reads settings slot
            // 2. VA settings are loaded only when VARuleID >= 0 and a registry key for the rule
            // exists. Otherwise, or for any other type, the alert settings stay at their defaults
            // and guid stays empty.
            switch (oAlarm.AlarmType)
            {
               case EnumAlarmType.enumAlarmDITrigger:
                  serverContext.Recorder.GetDigitalInputSettings(oAlarm.AlarmInput - 1, out oAlertSettings);
                  break;
               case EnumAlarmType.enumAlarmMotion:
                  serverContext.Settings.GetMotionAlarmSettings(oAlarm.AlarmInput - 1, out motionAlarmSettings);
                  oAlertSettings = motionAlarmSettings.alertSettings;
                  break;
               default:
                  if ((int)oAlarm.AlarmType >= MIN_VA_EVENT && (int)oAlarm.AlarmType <= MAX_VA_EVENT && oAlarm.VARuleID >= 0)
                  {
                     var key = VideoAnalytics.VAFindRuleKey(oAlarm.AlarmInput, oAlarm.VARuleID);
                     if (!string.IsNullOrEmpty(key))
                     {
                        VideoAnalytics.VALoadAlarmAlertSettings(ref oAlertSettings, key);
                        guid = RegistryUtil.ReadStringValue(RegistryHive.LOCAL_MACHINE, key, "GUID", "");
                     }
                  }
                  break;
            }

            //Get alarm data
            ServerAlarmData oAlarmData = m_colAlarmData.SingleOrDefault(a => a.Key == oAlarm.Key);
            // bIsNew is true only the first time a key is seen. Later messages for the same key,
            // such as the end message, re-Init the existing object and skip the monitor setup
            // below.
            bool bIsNew = false;
            if (oAlarmData == null)
            {
               oAlarmData = new ServerAlarmData(serverContext);
               m_colAlarmData.Add(oAlarmData);
               bIsNew = true;
            }
            oAlarmData.Init(oAlarm, oAlertSettings, guid);

            //Handle event based PTZ actions
            if (oAlarm.AlarmType == EnumAlarmType.enumAlarmDITrigger)
            {
               // EndTime > 0 marks the alarm's end. isDwellOver is passed as false, so EndEventPTZ
               // acts here only for a dwell of 0; positive dwells are finished by
               // OnAutoRestartPTZTimer.
               if (oAlarm.EndTime > 0)
               {
                  EndAlarmPTZEvent(oAlarm.AlarmInput, false);
               }
               else
               {
                  DoAlarmPTZEvent(oAlarmData);
               }
            }
            else if ((int)oAlarm.AlarmType >= MIN_VA_EVENT && (int)oAlarm.AlarmType <= MAX_VA_EVENT)
            {
               if (oAlarm.EndTime > 0)
               {
                  EndVAPTZEvent(oAlarmData, false);
               }
               else
               {
                  DoVAPTZEvent(oAlarmData);
               }
            }
            else if (oAlarm.AlarmType == EnumAlarmType.enumAlarmMotion)
            {
               if (oAlarm.EndTime > 0)
               {
                  EndMAPTZEvent(oAlarmData, false);
               }
               else
               {
                  DoMAPTZEvent(oAlarmData);
               }
            }

            //Setup start sequence
            if (bIsNew)
            {
               // MaxMonitors must not exceed MAX_MONITORS, or the per-monitor arrays are indexed
               // past their end.
               int nNumMonitors = serverContext.Master.MaxMonitors;
               for (int i = 0; i < nNumMonitors; i++)
               {
                  var monitorSequence = m_arrAlarmSequenceCollection[i];
                  // The snapshot is taken only while the monitor has no alarm, so what is stored
                  // is the pre-alarm view rather than an earlier alarm's view.
                  if (monitorSequence.Count == 0)
                  {
                     m_arrWasSequencing[i] = serverContext.SequenceRunning(i);
                     m_arrOriginalCameraNumber[i] = RegistryUtil.ReadIntValue(RegistryHive.LOCAL_MACHINE, @"Software\ZENLELIX Tech\Vigil DVR\MonitorOut", "Monitor" + i, 0);
                     m_arrOriginalLayout[i] = serverContext.AnalogOutMultiplexer.Layout(i);
                     m_arrOriginalPage[i] = serverContext.AnalogOutMultiplexer.Page(i);
                     m_nOriginalActiveMonitor = serverContext.AnalogOutMultiplexer.MonitorNumber;
                  }

                  // Monitor is 1-based, and any value above the monitor count sends the alarm to
                  // every monitor. With 4 monitors, Monitor 2 goes to index 1 only, Monitor 9 goes
                  // to indexes 0..3, and Monitor 0 goes to none.
                  if (oAlarmData.Monitor == i + 1 || oAlarmData.Monitor > nNumMonitors)
                  {
                     //Add alarm to sequence
                     if (!monitorSequence.Any(a => a.Key == oAlarmData.Key))
                     {
                        monitorSequence.Add(oAlarmData);
                     }
                  }

                  //Add camera to sequence
                  m_colSequenceCamera[i].Clear();
                  // The rotation is rebuilt for each monitor on every new alarm and deduplicated
                  // by channel, with repeats raising Number. For example, alarm A on channels 5
                  // and 6 plus alarm B on channel 5 gives channel 5 with Number 1 and channel 6
                  // with Number 0.
                  foreach (ServerAlarmData alarm in monitorSequence)
                  {
                     for (int j = 0; j < alarm.CameraCount; j++)
                     {
                        SequenceCamera sequenceCamera = new SequenceCamera
                        {
                           Channel = alarm.Camera(j),
                           Name = alarm.CameraName(j),
                        };
                        var foundCamera = false;
                        foreach (SequenceCamera camera in m_colSequenceCamera[i])
                        {
                           if (camera.Channel == sequenceCamera.Channel)
                           {
                              camera.Number++;
                              foundCamera = true;
                              break;
                           }
                        }
                        if (!foundCamera)
                        {
                           m_colSequenceCamera[i].Add(sequenceCamera);
                        }
                     }
                  }
               }
            }

            //Add to audio sequence
            if (oAlarmData.AlarmAudioType != tagBeepOnMotion.seqNone && !oAlarmData.Acked)
            {
               // Only unacknowledged alarms whose audio type is not seqNone are added, at most
               // once per key.
               if (!m_colAudioSequence.Any(a => a.Key == oAlarmData.Key))
               {
                  m_colAudioSequence.Add(oAlarmData);
               }
            }

            //Add to auto ack
            if (oAlarmData.AutoAckTimeout > 0 && !m_colAutoAckAlarms.ContainsKey(oAlarmData.Key) && !oAlarmData.Acked)
            {
               m_colAutoAckAlarms[oAlarmData.Key] = oAlarmData;
            }

            // Runs for every alarm, not only new ones, so any monitor that still holds alarms
            // keeps normal sequencing stopped.
            StartSequence();

            // Index 0 is the oldest entry, so the list is trimmed to MAX_ALARMS by dropping the
            // earliest alarm that no monitor, audio or auto-ack list still holds.
            if (m_colAlarmData.Count > MAX_ALARMS)
            {
               // At most one entry is removed per call. If every entry is still referenced, none
               // is removed, and the list stays above MAX_ALARMS.
               var oOldest = m_colAlarmData.FirstOrDefault(a => !m_colAudioSequence.Contains(a) && !m_colAutoAckAlarms.ContainsKey(a.Key) && !m_arrAlarmSequenceCollection.Any(s => s.Contains(a)));
               if (oOldest != null)
               {
                  m_colAlarmData.Remove(oOldest);
               }
            }
         }
      }

      /// <summary>
      /// Timer callback for camera PTZ restores that are still pending. For each alarm, it reads
      /// that alarm type's dwell in minutes for data.AutoRestartPTZCamera from the current
      /// settings. Once AlarmStartTime plus the dwell is at or before UTC now, it calls the
      /// matching End method with isDwellOver true. For example, a start at 10:00 with a dwell of 5
      /// restores on the first tick at or after 10:05. The loop runs over a copy because the End
      /// methods remove dictionary entries.
      /// </summary>
      public void OnAutoRestartPTZTimer()
      {
         lock (lockObject)
         {
            if (!serverContext.Initialized || m_colAutoRestartPTZAfterAlarm.Count == 0)
            {
               return;
            }

            DateTime timeNow = DateTime.UtcNow;
            foreach (var data in m_colAutoRestartPTZAfterAlarm.Values.ToList())
            {
               if (data.AlarmType == EnumAlarmType.enumAlarmDITrigger)
               {
                  // DI camera-control arrays are indexed by AlarmInput directly, without
                  // subtracting 1. A value of -1 means no action, and the GetUpperBound test keeps
                  // the index in range.
                  int[] arrCameraControlAlarmEventDI = serverContext.Settings.get_CameraControlAlarmEventDI(data.AutoRestartPTZCamera);
                  if (arrCameraControlAlarmEventDI != null && data.AlarmInput <= arrCameraControlAlarmEventDI.GetUpperBound(0) && arrCameraControlAlarmEventDI[data.AlarmInput] != -1)
                  {
                     if (data.AlarmStartTime.AddMinutes(serverContext.Settings.get_CameraControlAlarmEventReturnPTZAfterAlarmDwell(data.AutoRestartPTZCamera)[data.AlarmInput]) <= timeNow)
                     {
                        // The End methods act on every camera configured for the input, not only
                        // on data.AutoRestartPTZCamera.
                        EndAlarmPTZEvent(data.AlarmInput, true);
                     }
                  }
               }

               // A VA event matches by camera ID and rule GUID together, and the first matching
               // index wins.
               if ((int)data.AlarmType >= MIN_VA_EVENT && (int)data.AlarmType <= MAX_VA_EVENT)
               {
                  var cameraControlVAEventCameraID = serverContext.Settings.get_CameraControlVAEventCameraID(data.AutoRestartPTZCamera);
                  var cameraControlVAEventRuleID = serverContext.Settings.get_CameraControlVAEventRuleID(data.AutoRestartPTZCamera);
                  var cameraControlVAEventEnable = serverContext.Settings.get_CameraControlVAEventEnable(data.AutoRestartPTZCamera);
                  var cameraControlVAEventReturnPTZAfterVADwell = serverContext.Settings.get_CameraControlVAEventReturnPTZAfterVADwell(data.AutoRestartPTZCamera);
                  var foundEvent = false;
                  int eventIndex = 0;
                  if (cameraControlVAEventCameraID != null)
                  {
                     for (int i = 0; i <= cameraControlVAEventCameraID.GetUpperBound(0); i++)
                     {
                        if (cameraControlVAEventCameraID[i] == data.AlarmInput && cameraControlVAEventRuleID[i] == data.GUID)
                        {
                           foundEvent = true;
                           eventIndex = i;
                           break;
                        }
                     }
                  }
                  if (foundEvent && cameraControlVAEventEnable[eventIndex] != -1)
                  {
                     if (data.AlarmStartTime.AddMinutes(cameraControlVAEventReturnPTZAfterVADwell[eventIndex]) <= timeNow)
                     {
                        EndVAPTZEvent(data, true);
                     }
                  }
               }

               // A motion event matches by camera ID only, and the first matching index wins.
               if (data.AlarmType == EnumAlarmType.enumAlarmMotion)
               {
                  var cameraControlMAEventCameraID = serverContext.Settings.get_CameraControlMAEventCameraID(data.AutoRestartPTZCamera);
                  var cameraControlMAEventEnable = serverContext.Settings.get_CameraControlMAEventEnable(data.AutoRestartPTZCamera);
                  var cameraControlMAEventReturnPTZAfterMADwell = serverContext.Settings.get_CameraControlMAEventReturnPTZAfterMADwell(data.AutoRestartPTZCamera);
                  var foundEvent = false;
                  int eventIndex = 0;
                  if (cameraControlMAEventCameraID != null)
                  {
                     for (int i = 0; i <= cameraControlMAEventCameraID.GetUpperBound(0); i++)
                     {
                        if (cameraControlMAEventCameraID[i] == data.AlarmInput)
                        {
                           foundEvent = true;
                           eventIndex = i;
                           break;
                        }
                     }
                  }
                  if (foundEvent && cameraControlMAEventEnable[eventIndex] != -1)
                  {
                     if (data.AlarmStartTime.AddMinutes(cameraControlMAEventReturnPTZAfterMADwell[eventIndex]) <= timeNow)
                     {
                        EndMAPTZEvent(data, true);
                     }
                  }
               }
            }
         }
      }

      /// <summary>
      /// AutoAckTimeout is in milliseconds from AlarmStartTime, so a timeout of 30000 acknowledges
      /// an alarm on the first tick at least 30 s after it started. The loop runs over a copy
      /// because AckAlarm removes entries from m_colAutoAckAlarms.
      /// </summary>
      public void OnAutoAckTimer()
      {
         lock (lockObject)
         {
            if (m_colAutoAckAlarms.Count == 0)
            {
               return;
            }

            DateTime timeNow = DateTime.UtcNow;
            foreach (var data in m_colAutoAckAlarms.Values.ToList())
            {
               if (timeNow >= data.AlarmStartTime.AddMilliseconds(data.AutoAckTimeout))
               {
                  AckAlarm(data.Key);
               }
            }
         }
      }

      /// <summary>
      /// Unknown keys are ignored. The alarm stays in m_colAlarmData, but once it leaves every
      /// sequence, audio and auto-ack list it becomes eligible for trimming in HandleAlarm.
      /// </summary>
      public void AckAlarm(string alarmKey)
      {
         lock (lockObject)
         {
            var oAlarmData = m_colAlarmData.SingleOrDefault(a => a.Key == alarmKey);
            if (oAlarmData != null)
            {
               oAlarmData.Acked = true;
               RemoveSequenceCamera(oAlarmData.Key);
               m_colAutoAckAlarms.Remove(oAlarmData.Key);
            }
         }
      }

      /// <summary>
      /// For each monitor that holds the alarm, decrements Number on each of the alarm's cameras
      /// and drops the entry once Number goes below 0. Continuing the channel example, acking B
      /// takes channel 5 from 1 to 0 and keeps it; acking A then removes channels 5 and 6. An
      /// emptied monitor is restored through ResetMonitor.
      /// </summary>
      private void RemoveSequenceCamera(string sAlarmKey)
      {
         for (int i = 0; i < MAX_MONITORS; i++)
         {
            ServerAlarmData oAlarmData = m_arrAlarmSequenceCollection[i].SingleOrDefault(a => a.Key == sAlarmKey);
            if (oAlarmData != null)
            {
               for (int j = 0; j < oAlarmData.CameraCount; j++)
               {
                  for (int k = 0; k < m_colSequenceCamera[i].Count; k++)
                  {
                     if (m_colSequenceCamera[i][k].Channel == oAlarmData.Camera(j))
                     {
                        m_colSequenceCamera[i][k].Number--;
                        if (m_colSequenceCamera[i][k].Number < 0)
                        {
                           m_colSequenceCamera[i].RemoveAt(k);
                        }
                        break;
                     }
                  }
               }

               m_arrAlarmSequenceCollection[i].Remove(oAlarmData);
               if (m_arrAlarmSequenceCollection[i].Count == 0)
               {
                  ResetMonitor(i);
                  serverContext.AnalogOutMultiplexer.MonitorNumber = m_nOriginalActiveMonitor;
               }
            }
         }

         //Remove alarm from audio sequence
         ServerAlarmData oData = m_colAudioSequence.SingleOrDefault(a => a.Key == sAlarmKey);
         if (oData != null)
         {
            m_colAudioSequence.Remove(oData);
            BeepAlarm();
         }
      }

      /// <summary>
      /// Builds the dictionary key for a camera index; camera 3 gives "_3".
      /// </summary>
      private string SafeKey(int num)
      {
         return "_" + num;
      }

      /// <summary>
      /// Runs the configured start action on each camera whose DI map entry for AlarmInput is not
      /// -1. CameraControlTypes holds camera N's type at index N + 1, so the loop stops before the
      /// upper bound to keep camera + 1 in range. An array with upper bound 16 gives cameras 0..15,
      /// with types read from 1..16.
      /// </summary>
      private void DoAlarmPTZEvent(ServerAlarmData alarmData)
      {
         int[] aeCameraTypes = serverContext.Settings.CameraControlTypes;
         for (int camera = 0; camera < aeCameraTypes.GetUpperBound(0); camera++)
         {
            int[] arrCameraControlAlarmEventDI = serverContext.Settings.get_CameraControlAlarmEventDI(camera);
            if (arrCameraControlAlarmEventDI != null && alarmData.AlarmInput <= arrCameraControlAlarmEventDI.GetUpperBound(0) && arrCameraControlAlarmEventDI[alarmData.AlarmInput] != -1)
            {
               var modes = serverContext.Settings.get_CameraControlAlarmEventMode(camera);
               var presets = serverContext.Settings.get_CameraControlAlarmEventPreset(camera);
               DoEventPTZ(alarmData, camera, (eAutoRestartPTZMode)modes[alarmData.AlarmInput], presets[alarmData.AlarmInput], IsDigitalPTZ((EnumCameraType)aeCameraTypes[camera + 1]));
            }
         }
      }

      /// <summary>
      /// Looks up each camera's after-alarm mode, name and dwell by input and passes them to
      /// EndEventPTZ, which decides whether to act now.
      /// </summary>
      private void EndAlarmPTZEvent(int input, bool isDwellOver)
      {
         var cGetCameraTypes = serverContext.Settings.CameraControlTypes;
         for (int camera = 0; camera < cGetCameraTypes.GetUpperBound(0); camera++)
         {
            var cameraControlAlarmEventDI = serverContext.Settings.get_CameraControlAlarmEventDI(camera);
            if (cameraControlAlarmEventDI != null && input <= cameraControlAlarmEventDI.GetUpperBound(0) && cameraControlAlarmEventDI[input] != -1)
            {
               var cameraControlAlarmEventReturnPTZAfterAlarmDwell = serverContext.Settings.get_CameraControlAlarmEventReturnPTZAfterAlarmDwell(camera);
               var cameraControlAlarmEventReturnPTZAfterAlarmMode = serverContext.Settings.get_CameraControlAlarmEventReturnPTZAfterAlarmMode(camera);
               var cameraControlAlarmEventReturnPTZAfterAlarmName = serverContext.Settings.get_CameraControlAlarmEventReturnPTZAfterAlarmName(camera);
               EndEventPTZ(camera, (eAutoRestartPTZMode)cameraControlAlarmEventReturnPTZAfterAlarmMode[input], cameraControlAlarmEventReturnPTZAfterAlarmName[input],
                        cameraControlAlarmEventReturnPTZAfterAlarmDwell[input], isDwellOver, IsDigitalPTZ((EnumCameraType)cGetCameraTypes[camera + 1]));
            }
         }
      }

      /// <summary>
      /// Finds the first index whose camera ID and rule GUID both match the alarm, or -1 if none
      /// does. An alarm whose GUID stayed empty matches only entries whose rule ID equals that same
      /// empty value.
      /// </summary>
      private void DoVAPTZEvent(ServerAlarmData alarmData)
      {
         int[] cGetCameraTypes = serverContext.Settings.CameraControlTypes;
         for (int camera = 0; camera < cGetCameraTypes.GetUpperBound(0); camera++)
         {
            int[] cameraControlVAEventCameraID = serverContext.Settings.get_CameraControlVAEventCameraID(camera);
            if (cameraControlVAEventCameraID != null)
            {
               string[] cameraControlVAEventRuleID = serverContext.Settings.get_CameraControlVAEventRuleID(camera);
               int input = -1;
               for (int i = 0; i <= cameraControlVAEventCameraID.GetUpperBound(0); i++)
               {
                  if (cameraControlVAEventCameraID[i] == alarmData.AlarmInput && cameraControlVAEventRuleID[i] == alarmData.GUID)
                  {
                     input = i;
                     break;
                  }
               }
               int[] cameraControlVAEventEnable = serverContext.Settings.get_CameraControlVAEventEnable(camera);
               if (input >= 0 && cameraControlVAEventEnable[input] != -1)
               {
                  var cameraControlVAEventMode = serverContext.Settings.get_CameraControlVAEventMode(camera);
                  var cameraControlVAEventPreset = serverContext.Settings.get_CameraControlVAEventPreset(camera);
                  DoEventPTZ(alarmData, camera, (eAutoRestartPTZMode)cameraControlVAEventMode[input], cameraControlVAEventPreset[input], IsDigitalPTZ((EnumCameraType)cGetCameraTypes[camera + 1]));
               }
            }
         }
      }

      /// <summary>
      /// Mirrors DoVAPTZEvent's matching, then hands the after-VA mode, preset and dwell to
      /// EndEventPTZ.
      /// </summary>
      private void EndVAPTZEvent(ServerAlarmData alarmData, bool isDwellOver)
      {
         int[] cGetCameraTypes = serverContext.Settings.CameraControlTypes;
         for (int camera = 0; camera < cGetCameraTypes.GetUpperBound(0); camera++)
         {
            int[] cameraControlVAEventEnable = serverContext.Settings.get_CameraControlVAEventEnable(camera);
            if (cameraControlVAEventEnable != null)
            {
               int[] cameraControlVAEventCameraID = serverContext.Settings.get_CameraControlVAEventCameraID(camera);
               if (cameraControlVAEventCameraID != null)
               {
                  string[] cameraControlVAEventRuleID = serverContext.Settings.get_CameraControlVAEventRuleID(camera);
                  int input = -1;
                  for (int i = 0; i <= cameraControlVAEventCameraID.GetUpperBound(0); i++)
                  {
                     if (cameraControlVAEventCameraID[i] == alarmData.AlarmInput && cameraControlVAEventRuleID[i] == alarmData.GUID)
                     {
                        input = i;
                        break;
                     }
                  }
                  if (input >= 0 && cameraControlVAEventEnable[input] != -1)
                  {
                     var cameraControlVAEventReturnPTZAfterVADwell = serverContext.Settings.get_CameraControlVAEventReturnPTZAfterVADwell(camera);
                     var cameraControlVAEventReturnPTZAfterVAMode = serverContext.Settings.get_CameraControlVAEventReturnPTZAfterVAMode(camera);
                     var cameraControlVAEventReturnPTZAfterVAPreset = serverContext.Settings.get_CameraControlVAEventReturnPTZAfterVAPreset(camera);
                     EndEventPTZ(camera, (eAutoRestartPTZMode)cameraControlVAEventReturnPTZAfterVAMode[input], cameraControlVAEventReturnPTZAfterVAPreset[input], cameraControlVAEventReturnPTZAfterVADwell[input],
                        isDwellOver, IsDigitalPTZ((EnumCameraType)cGetCameraTypes[camera + 1]));
                  }
               }
            }
         }
      }

      /// <summary>
      /// Motion counterpart of DoVAPTZEvent; entries match on camera ID alone.
      /// </summary>
      private void DoMAPTZEvent(ServerAlarmData alarmData)
      {
         int[] cGetCameraTypes = serverContext.Settings.CameraControlTypes;
         for (int camera = 0; camera < cGetCameraTypes.GetUpperBound(0); camera++)
         {
            var cameraControlMAEventCameraID = serverContext.Settings.get_CameraControlMAEventCameraID(camera);
            if (cameraControlMAEventCameraID != null)
            {
               int input = -1;
               for (int i = 0; i <= cameraControlMAEventCameraID.GetUpperBound(0); i++)
               {
                  if (cameraControlMAEventCameraID[i] == alarmData.AlarmInput)
                  {
                     input = i;
                     break;
                  }
               }
               var cameraControlMAEventEnable = serverContext.Settings.get_CameraControlMAEventEnable(camera);
               if (input >= 0 && cameraControlMAEventEnable[input] != -1)
               {
                  var cameraControlMAEventMode = serverContext.Settings.get_CameraControlMAEventMode(camera);
                  var cameraControlMAEventPreset = serverContext.Settings.get_CameraControlMAEventPreset(camera);
                  DoEventPTZ(alarmData, camera, (eAutoRestartPTZMode)cameraControlMAEventMode[input], cameraControlMAEventPreset[input], IsDigitalPTZ((EnumCameraType)cGetCameraTypes[camera + 1]));
               }
            }
         }
      }

      /// <summary>
      /// Motion counterpart of EndVAPTZEvent, using the after-MA mode, preset and dwell arrays.
      /// </summary>
      private void EndMAPTZEvent(ServerAlarmData alarmData, bool isDwellOver)
      {
         int[] cGetCameraTypes = serverContext.Settings.CameraControlTypes;
         for (int camera = 0; camera < cGetCameraTypes.GetUpperBound(0); camera++)
         {
            int[] cameraControlMAEventEnable = serverContext.Settings.get_CameraControlMAEventEnable(camera);
            if (cameraControlMAEventEnable != null)
            {
               int[] cameraControlMAEventCameraID = serverContext.Settings.get_CameraControlMAEventCameraID(camera);
               if (cameraControlMAEventCameraID != null)
               {
                  int input = -1;
                  for (int i = 0; i <= cameraControlMAEventCameraID.GetUpperBound(0); i++)
                  {
                     if (cameraControlMAEventCameraID[i] == alarmData.AlarmInput)
                     {
                        input = i;
                        break;
                     }
                  }
                  if (input >= 0 && cameraControlMAEventEnable[input] != -1)
                  {
                     var cameraControlMAEventReturnPTZAfterMADwell = serverContext.Settings.get_CameraControlMAEventReturnPTZAfterMADwell(camera);
                     var cameraControlMAEventReturnPTZAfterMAMode = serverContext.Settings.get_CameraControlMAEventReturnPTZAfterMAMode(camera);
                     var cameraControlMAEventReturnPTZAfterMAPreset = serverContext.Settings.get_CameraControlMAEventReturnPTZAfterMAPreset(camera);
                     EndEventPTZ(camera, (eAutoRestartPTZMode)cameraControlMAEventReturnPTZAfterMAMode[input], cameraControlMAEventReturnPTZAfterMAPreset[input], cameraControlMAEventReturnPTZAfterMADwell[input],
                        isDwellOver, IsDigitalPTZ((EnumCameraType)cGetCameraTypes[camera + 1]));
                  }
               }
            }
         }
      }

      /// <summary>
      /// First clears any pending restore for the camera, then issues the action. Preset and
      /// pattern numbers are 1-based text converted to 0-based indexes, so "3" gives index 2, and
      /// non-numeric text does nothing. Presets on digital PTZ types go through Recorder, while all
      /// other presets, patterns and tours go through CameraControl. The alarm is then registered
      /// as the camera's pending restore, whatever the mode.
      /// </summary>
      private void DoEventPTZ(ServerAlarmData alarmData, int camera, eAutoRestartPTZMode mode, string presetOrPattern, bool isDigitalPTZ)
      {
         m_colAutoRestartPTZAfterAlarm.Remove(SafeKey(camera));
         switch (mode)
         {
            case eAutoRestartPTZMode.eRepeatPattern:
               if (int.TryParse(presetOrPattern, out var result))
               {
                  serverContext.CameraControl.RunPattern(camera, result - 1);
               }
               break;
            case eAutoRestartPTZMode.eGotoPreset:
               if (int.TryParse(presetOrPattern, out result))
               {
                  if (isDigitalPTZ)
                  {
                     serverContext.Recorder.GotoPreset(camera, result - 1);
                  }
                  else
                  {
                     serverContext.CameraControl.GotoPreset(camera, result - 1);
                  }
               }
               break;
            case eAutoRestartPTZMode.eStartTour:
               serverContext.CameraControl.StartTour(camera);
               break;
         }

         alarmData.AutoRestartPTZCamera = camera;
         // Local time, compared in EndEventPTZ against DateTime.Now and the camera's inactivity
         // duration.
         alarmData.StartPTZEventTime = DateTime.Now;
         m_colAutoRestartPTZAfterAlarm[SafeKey(camera)] = alarmData;
      }

      /// <summary>
      /// Acts only when dwell is 0, which fires at alarm end, or when dwell is positive and the
      /// timer has reported it over. It also needs a restore pending for the camera, and a negative
      /// dwell does nothing and leaves the entry in place. Once the entry is found, it is removed
      /// whether or not the move ran.
      /// </summary>
      private void EndEventPTZ(int camera, eAutoRestartPTZMode ptzMode, string patternOrPreset, int dwell, bool isDwellOver, bool isDigitalPTZ)
      {
         if (dwell == 0 || (dwell > 0 && isDwellOver))
         {
            if (m_colAutoRestartPTZAfterAlarm.ContainsKey(SafeKey(camera)))
            {
               // For non-digital PTZ with a dwell, the move runs only if the PTZ event started
               // within the last inactivity + 1 seconds. With 30 s inactivity and a start at
               // 12:00:00, a call at 12:00:20 has cutoff 11:59:29 and runs. A call at 12:05:00 has
               // cutoff 12:04:29 and skips the move.
               if (dwell == 0 || isDigitalPTZ ||
                 (m_colAutoRestartPTZAfterAlarm[SafeKey(camera)].StartPTZEventTime - DateTime.Now.AddSeconds(-serverContext.CameraControl.GetInactivityDuration(camera) - 1)).TotalSeconds >= 0)
               {
                  switch (ptzMode)
                  {
                     case eAutoRestartPTZMode.eRepeatPattern:
                        if (int.TryParse(patternOrPreset, out int result))
                        {
                           serverContext.CameraControl.RunPattern(camera, result - 1);
                        }
                        break;
                     case eAutoRestartPTZMode.eGotoPreset:
                        if (int.TryParse(patternOrPreset, out result))
                        {
                           if (isDigitalPTZ)
                           {
                              serverContext.Recorder.GotoPreset(camera, result - 1);
                           }
                           else
                           {
                              serverContext.CameraControl.GotoPreset(camera, result - 1);
                           }
                        }
                        break;
                     case eAutoRestartPTZMode.eStartTour:
                        serverContext.CameraControl.StartTour(camera);
                        break;
                  }
               }
               m_colAutoRestartPTZAfterAlarm.Remove(SafeKey(camera));
            }
         }
      }

      /// <summary>
      /// Passes false to stop normal sequencing on each monitor that has alarms; ResetMonitor
      /// passes true to resume it. Monitors without alarms are left untouched.
      /// </summary>
      private void StartSequence()
      {
         for (int i = 0; i < MAX_MONITORS; i++)
         {
            if (m_arrAlarmSequenceCollection[i].Count > 0)
            {
               serverContext.StartStopSequence(i, false);
            }
         }
      }

      /// <summary>
      /// If the monitor was sequencing before the alarm, sequencing is resumed and nothing else is
      /// restored. Otherwise, when the context is initialized, it restores the saved camera,
      /// restores the layout and page on multiplexer channels, and shows the camera live. Camera
      /// names are read at nCameraNumber + 1 because that list is 1-based.
      /// </summary>
      private void ResetMonitor(int nMon)
      {
         if (m_arrWasSequencing[nMon])
         {
            serverContext.StartStopSequence(nMon, true);
            return;
         }

         if (serverContext.Initialized)
         {
            int nCameraNumber = m_arrOriginalCameraNumber[nMon];
            int nLayout = m_arrOriginalLayout[nMon];
            int nPage = m_arrOriginalPage[nMon];
            int nOutputType = m_arrOriginalOutputType[nMon];
            if (serverContext.IsMuxChannel(nMon))
            {
               serverContext.AnalogOutMultiplexer.MonitorNumber = nMon;
               serverContext.AnalogOutMultiplexer.SetCamera(0, 0, 0, nCameraNumber);
               serverContext.AnalogOutMultiplexer.ChangeLayout(nLayout, nPage, nOutputType);
            }
            serverContext.Master.LiveMonitor(nCameraNumber, serverContext.Settings.CameraNames[nCameraNumber + 1], nMon, true);
         }
      }

      /// <summary>
      /// Advances the rotation before playing, so with 3 entries the index goes 0→1→2→0, and the
      /// modulo keeps it in range after the list shrinks. Returns the suggested milliseconds until
      /// the next call. That is 1000 by default; for a file it is the audio length + 500 capped at
      /// 60000. A 4200 ms file gives 4700, and a 90000 ms file gives 60000.
      /// </summary>
      public int BeepAlarm()
      {
         lock (lockObject)
         {
            int nMaxTime = 1000;
            if (m_colAudioSequence.Count > 0)
            {
               m_nAudioSequenceIndex = (m_nAudioSequenceIndex + 1) % m_colAudioSequence.Count;
               ServerAlarmData oAlarmData = m_colAudioSequence[m_nAudioSequenceIndex];
               if (oAlarmData.AlarmAudioType == tagBeepOnMotion.seqFile)
               {
                  PlaySound(oAlarmData.AlarmAudioFile, UIntPtr.Zero, SoundFlags.SND_ASYNC | SoundFlags.SND_FILENAME | SoundFlags.SND_NODEFAULT | SoundFlags.SND_SYSTEM);
                  nMaxTime = Math.Min(60000, oAlarmData.AudioLengthMS + 500);
               }
               else
               {
                  PlayBeep();
               }
            }
            else
            {
               PlaySound("", UIntPtr.Zero, 0);
            }
            return nMaxTime;
         }
      }

      /// <summary>
      /// Advances the alarm and camera indexes independently for each monitor that has both, so the
      /// label's alarm and the camera shown can come from different alarms. With 2 alarms, 3
      /// cameras and both indexes at 0, successive calls show the pairs (1,1), (0,2) and (1,0).
      /// </summary>
      public void SequenceAlarm()
      {
         lock (lockObject)
         {
            for (int i = 0; i < MAX_MONITORS; i++)
            {
               if (m_arrAlarmSequenceCollection[i].Count > 0 && m_colSequenceCamera[i].Count > 0)
               {
                  m_arrSequenceIndex[i] = (m_arrSequenceIndex[i] + 1) % m_arrAlarmSequenceCollection[i].Count;
                  m_arrCameraIndex[i] = (m_arrCameraIndex[i] + 1) % m_colSequenceCamera[i].Count;
                  SetLiveView(m_arrAlarmSequenceCollection[i][m_arrSequenceIndex[i]], i, m_colSequenceCamera[i][m_arrCameraIndex[i]].Channel, m_colSequenceCamera[i][m_arrCameraIndex[i]].Name);
               }
            }
         }
      }

      /// <summary>
      /// nCamera is treated as 1-based and passed on as nCamera - 1. On multiplexer channels the
      /// layout is forced to 0/0 with the current output type, and the slot's camera is set only
      /// when different, which avoids redundant switches. The label appends " ALRM" for
      /// unacknowledged DI alarms, " M-ALRM" for other unacknowledged types, and nothing once
      /// acknowledged.
      /// </summary>
      private void SetLiveView(ServerAlarmData oAlarmData, int nMonitor, int nCamera, string sName)
      {
         if (!serverContext.Initialized)
         {
            return;
         }

         if (serverContext.IsMuxChannel(nMonitor))
         {
            serverContext.AnalogOutMultiplexer.MonitorNumber = nMonitor;
            if (serverContext.AnalogOutMultiplexer.CurrentLayout != 0 || serverContext.AnalogOutMultiplexer.CurrentPage != 0)
            {
               serverContext.AnalogOutMultiplexer.ChangeLayout(0, 0, serverContext.AnalogOutMultiplexer.CurrentOutputType);
            }
            if (serverContext.AnalogOutMultiplexer.GetCamera(0, 0, 0) != nCamera - 1)
            {
               serverContext.AnalogOutMultiplexer.SetCamera(0, 0, 0, nCamera - 1);
            }
         }

         serverContext.Master.LiveMonitor(nCamera - 1,
            sName + (oAlarmData.Acked ? "" : oAlarmData.AlarmType == EnumAlarmType.enumAlarmDITrigger ? " ALRM" : " M-ALRM"),
            nMonitor, false);
      }

      /// <summary>
      /// Values match the Win32 PlaySound SND_* flags and are combined as a bit mask.
      /// </summary>
      private enum SoundFlags : int
      {
         SND_ASYNC = 0x0001,
         SND_NODEFAULT = 0x0002,
         SND_FILENAME = 0x00020000,
         SND_SYSTEM = 0x00200000,
      }

      /// <summary>
      /// Extracts the "beep" resource to the temp file only when the file is missing. An extraction
      /// failure is logged and playback of the path is still attempted.
      /// </summary>
      private void PlayBeep()
      {
         if (!File.Exists(beepFile))
         {
            try
            {
               using (var stream = Properties.Resources.ResourceManager.GetStream("beep"))
               using (var fileStream = new FileStream(beepFile, FileMode.Create))
               {
                  stream.CopyTo(fileStream);
               }
            }
            catch (Exception ex)
            {
               Log.Error(ex.ToString());
            }
         }
         PlaySound(beepFile, UIntPtr.Zero, SoundFlags.SND_ASYNC | SoundFlags.SND_FILENAME | SoundFlags.SND_NODEFAULT | SoundFlags.SND_SYSTEM);
      }

      /// <summary>
      /// The four listed camera types count as digital PTZ, which sends preset moves to Recorder
      /// instead of CameraControl.
      /// </summary>
      private bool IsDigitalPTZ(EnumCameraType eType)
      {
         if (eType == EnumCameraType.enumCameraType360 ||
             eType == EnumCameraType.enumCameraType2000 ||
             eType == EnumCameraType.enumCameraType450 ||
             eType == EnumCameraType.enumCameraTypeWarrior1600)
         {
            return true;
         }
         return false;
      }

      #region IDisposable Support
      private bool disposedValue = false;

      /// <summary>
      /// Deletes the extracted beep file only when disposing and only once; a deletion failure is
      /// logged, not rethrown.
      /// </summary>
      protected virtual void Dispose(bool disposing)
      {
         if (!disposedValue)
         {
            if (disposing)
            {
               if (File.Exists(beepFile))
               {
                  try
                  {
                     File.Delete(beepFile);
                  }
                  catch (Exception ex)
                  {
                     Log.Error(ex.ToString());
                  }
               }
            }

            disposedValue = true;
         }
      }

      public void Dispose()
      {
         Dispose(true);
      }
      #endregion
   }
}
