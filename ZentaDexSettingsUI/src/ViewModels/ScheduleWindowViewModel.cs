/*
 * Sets up a schedule-editing dialog whose import and apply-to-all options depend on the schedule
 * type. The constructor copies the incoming spans and then fills two parallel lists from the
 * configuration root: device captions for the picker and each device's own schedule list. OnImport
 * uses the selected picker index to copy one of those device schedules over the one being edited.
 * OnOK and OnCancel close the dialog, and only OnOK sets OK, so callers read Schedule only when OK
 * is true.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Avalonia;
using Avalonia.Controls;

using ReactiveUI;

using Vigil.Localization;
using Vigil.Avalonia;
using Vigil.Avalonia.ViewModels;

using ZentaDex.Settings.Configuration;
using ZentaDex.Settings.Configuration.CameraSetup;
using ZentaDex.Settings.Configuration.RelaysAlarms;
using ZentaDex.Settings.Configuration.Audio;
using ZentaDex.Settings.Support;
using ZentaDex.Settings.UI.Views;

namespace ZentaDex.Settings.UI.ViewModels;

public class ScheduleWindowViewModel: ViewModelBase
   {
   public string Title { get; set; } = "";
   public string ImportText { get; set; } = "";
   public string ApplyAllText { get; set; } = "";

   private int selectedDeviceItemIndex;
   public List<VigilScheduleSpan> Schedule { get; set; } = [];

   public ScheduleWindowViewModel(EnumScheduleType type, List<VigilScheduleSpan> schedule, VigilConfigurationRoot settings)
      {
      ScheduleType = type;
      // The spans are copied into a new list, so adding or removing spans here leaves the caller's
      // list unchanged until the caller takes Schedule back.
      Schedule = [.. schedule];

      // ScheduleType must be assigned before this call, because Initialize branches on it.
      Initialize(settings);
      }

   private void Initialize(VigilConfigurationRoot settings)
      {
      // This test stands alone, while the alarm, DIO, audio and alarm-zone tests form one if/else
      // chain; no type takes both paths.
      if(ScheduleType == EnumScheduleType.RecordSchedule)
         {
         ImportAvailable = true;
         ApplyAllAvailable = true;

         ImportText = VigilLocalization.GetString("IDS_IMPORTFROMCAMERA", "Import from Camera:", false, false, false, false);
         ApplyAllText = VigilLocalization.GetString("IDS_APPLYSCHEDULETOALL", "Apply Schedule to All Cameras", false, false, false, false);

         foreach(VigilCameraSettings c in settings.CameraSetup.CameraSettings)
            {
            deviceItems.Add(c.Name);
            deviceSchedules.Add(c.RecordSchedule);
            }
         }

      if(ScheduleType == EnumScheduleType.AlarmSchedule)
         {
         ImportAvailable = true;
         ApplyAllAvailable = true;

         ImportText = VigilLocalization.GetString("IDS_IMPORTFROMCAMERA", "Import from Camera:", false, false, false, false);
         ApplyAllText = VigilLocalization.GetString("IDS_APPLYSCHEDULETOALL", "Apply Schedule to All Cameras", false, false, false, false);

         foreach(VigilCameraSettings c in settings.CameraSetup.CameraSettings)
            {
            deviceItems.Add(c.Name);
            deviceSchedules.Add(c.RecordingModeSettings.MotionAlarmSettings.AlarmAlertSettings.Schedule);
            }
         }

      else if(ScheduleType == EnumScheduleType.DIOSchedule)
         {
         ImportAvailable = true;
         ApplyAllAvailable = true;

         ImportText = VigilLocalization.GetString("IDS_IMPORT_FROM_DI", "Import from Digital Input", true, false, false, false);
         ApplyAllText = VigilLocalization.GetString("IDS_APPLY_SCHEDULE_TO_ALL_DI", "Apply Schedule to All Digital Inputs", false, false, false, false);

         // Captions are numbered from 1 across all DIO devices, so two devices with two inputs
         // each give "1: …" to "4: …".
         int count = 1;
         foreach(VigilDIODevice d in settings.RelaysAlarms.DIODevices)
            foreach(string inputName in d.InputNames)
               deviceItems.Add($"{count++}: {inputName}");

         // Schedules come from DIOSettings rather than from the devices above, so this list's
         // length can differ from the caption list's; OnImport checks the index only against this
         // list.
         foreach(VigilDIOSettings d in settings.RelaysAlarms.DIOSettings)
            deviceSchedules.Add(d.Schedule);
         }

      else if(ScheduleType == EnumScheduleType.AudioSchedule)
         {
         ImportAvailable = true;
         ApplyAllAvailable = true;

         ImportText = VigilLocalization.GetString("IDS_IMPORT_FROM_AUDIO_CHANNEL", "Import from Audio Channel", true, false, false, false);
         ApplyAllText = VigilLocalization.GetString("IDS_APPLY_SCHEDULE_ALL_AUDIO_CHANNELS", "Apply Schedule to All Audio Channels", false, false, false, false);

         foreach(VigilAudioRecordingDevice d in settings.Audio.RecordingDevices)
            {
            deviceItems.Add(d.ChannelName);
            deviceSchedules.Add(d.RecordingSchedule);
            }
         }

      else if(ScheduleType >= EnumScheduleType.AlarmZone)
         {
         ImportAvailable = false;
         ApplyAllAvailable = false;
         }
      }

   public EnumScheduleType ScheduleType { get; private set; }

   /// <summary>
   /// Holds references to the configuration's own schedule lists, with the same index as
   /// deviceItems for camera and audio types.
   /// </summary>
   private readonly List<List<VigilScheduleSpan>> deviceSchedules = [];
   private readonly List<string> deviceItems = [];
   public List<string> DeviceItems { get { return deviceItems; } }

   public bool ImportAvailable { get; private set; }
   public bool ApplyAllAvailable { get; private set; }

   public int SelectedDeviceItemIndex { get { return selectedDeviceItemIndex; } set { selectedDeviceItemIndex = value; } }
   public bool ApplyAll { get; set; }

   #region Commands
   /// <summary>
   /// Picks the schedule by the selected index and does nothing when it falls outside deviceSchedules;
   /// the spans are copied into a new list.
   /// </summary>
   public void OnImport()
      {
      if(selectedDeviceItemIndex < 0 || selectedDeviceItemIndex >= deviceSchedules.Count)
         return;
      Schedule = [.. deviceSchedules[selectedDeviceItemIndex]];
      // Schedule is replaced by a new list rather than raising a change itself, so the view is
      // told to re-read it by name.
      RefreshUI("Schedule");
      }

   public void OnOK()
      {
      OK = true;
      Close();
      }

   public void OnCancel()
      {
      Close();
      }
   #endregion
   }
