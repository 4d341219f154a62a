/*
 * Edits a copy of the scheduled still-shot settings together with their email recipients, camera
 * selection, image size, schedule mode and delivery options. The constructor clones the settings
 * and every recipient, then builds one CameraItem per camera in display order, ticked when the
 * camera's channel is in the current settings. The email and FTP dialogs are shown from async void
 * helpers, and their results are copied back only when the child dialog reports OK. Camera ticks
 * stay in CameraItems until OnOK, where Validate writes them into Settings.Cameras before the
 * dialog closes with OK set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

using Avalonia;
using Avalonia.Controls;

using ReactiveUI;

using Vigil.Localization;
using Vigil.Avalonia;
using Vigil.Avalonia.ViewModels;

using ZentaDex.Settings.Configuration.ServerSettings;
using ZentaDex.Settings.Configuration.EmailOverview;
using ZentaDex.Settings.Configuration.CameraSetup;
using ZentaDex.Settings.Capabilities;
using ZentaDex.Settings.Support;
using ZentaDex.Settings.UI.Views;
using System.IO;

namespace ZentaDex.Settings.UI.ViewModels;

public class ScheduledStillShotsWindowViewModel: ViewModelBase
   {
   private readonly VigilEmailOverviewRoot emailSettings;

   public VigilScheduledStillShotsSettings Settings { get; private set; }
   public List<VigilEmailRecipient> EmailRecipients { get; private set; } = [];

   private readonly ObservableCollection<CameraItem> cameraItems = [];

   public ScheduledStillShotsWindowViewModel(VigilScheduledStillShotsSettings settings, List<VigilEmailRecipient> emailRecipients, VigilCameraSetupRoot camSettings, VigilEmailOverviewRoot emailSettings)
      {
      // Edits go to the clone, so the caller's settings change only if it takes Settings back
      // after OK.
      Settings = settings.Clone();
      this.emailSettings = emailSettings;

      foreach(VigilEmailRecipient r in emailRecipients)
         EmailRecipients.Add(r.Clone());

      foreach(VigilCameraSettings c in camSettings.CameraSettings.OrderBy(c => c.DisplayOrder))
         cameraItems.Add(new()
            {
            Channel = c.Channel,
            Name = c.Name,
            Enabled = settings.Cameras.Contains(c.Channel)
            });
      }

   /// <summary>
   /// With disableOnCancel true, cancelling the child dialog sets EmailEnabled to false; that
   /// setter then clears the flag and refreshes the view, and because the value is false it opens
   /// no second dialog.
   /// </summary>
   private async void EditEmailSettings(bool disableOnCancel)
      {
      //pop up the email settings window
      EmailSettingsWindowViewModel context = new(Settings.EmailSettings, EmailRecipients, EnumEmailNotificationType.ScheduledStillShots, -1, -1, emailSettings.DefaultEmailFriendlyName, emailSettings.DefaultEmailAddress, false);

      await ShowDialog(context);
      if(context.OK)
         {
         Settings.EmailSettings = context.Settings;
         // The recipient list is replaced by the child dialog's list rather than merged into it.
         EmailRecipients = context.EmailRecipients;
         }
      else if(disableOnCancel)
         EmailEnabled = false;
      }

   private async void EditFTPSettings(bool disableOnCancel)
      {
      // Each FTP field is copied into the child dialog and copied back only on OK, so a cancelled
      // dialog leaves every FTP value as it was.
      FTPSettingsWindowViewModel context = new()
         {
         Address = Settings.FTPAddress,
         Port = Settings.FTPPort,
         UseSSL = Settings.FTPUseSSL,
         Username = Settings.FTPUsername,
         Password = Settings.FTPPassword,
         Path = Settings.FTPPath,
         Timeout = Settings.FTPTimeoutSeconds
         };

      await ShowDialog(context);
      if(context.OK)
         {
         Settings.FTPAddress = context.Address;
         Settings.FTPPort = context.Port;
         Settings.FTPUseSSL = context.UseSSL;
         Settings.FTPUsername = context.Username;
         Settings.FTPPassword = context.Password;
         Settings.FTPPath = context.Path;
         Settings.FTPTimeoutSeconds = context.Timeout;
         }
      else if(disableOnCancel)
         FTPEnabled = false;
      }

   /// <summary>
   /// Rebuilds Settings.Cameras from the ticked items, in display order; it checks nothing and
   /// always returns true.
   /// </summary>
   private bool Validate()
      {
      //cameras
      Settings.Cameras.Clear();
      foreach(CameraItem c in cameraItems.Where(c => c.Enabled))
         Settings.Cameras.Add(c.Channel);

      return true;
      }

   #region Commands

   public void OnSelectAll()
      {
      // Each unticked item is swapped for a new ticked one at the same index. Since CameraItem
      // raises no change events, the remove and insert on the ObservableCollection are what make
      // the view redraw the row.
      for(int i = 0; i < cameraItems.Count; ++i)
         {
         if(!cameraItems[i].Enabled)
            {
            int channel = cameraItems[i].Channel;
            string name = cameraItems[i].Name;
            cameraItems.RemoveAt(i);
            cameraItems.Insert(i, new()
               {
               Channel = channel,
               Name = name,
               Enabled = true
               });
            }
         }
      }

   public void OnSelectNone()
      {
      // Mirror of OnSelectAll: ticked items are replaced at the same index by unticked copies.
      for(int i = 0; i < cameraItems.Count; ++i)
         {
         if(cameraItems[i].Enabled)
            {
            int channel = cameraItems[i].Channel;
            string name = cameraItems[i].Name;
            cameraItems.RemoveAt(i);
            cameraItems.Insert(i, new()
               {
               Channel = channel,
               Name = name,
               Enabled = false
               });
            }
         }
      }

   public void OnEmailSettings()
      {
      // Opened from the settings button, so cancelling here leaves email enabled or disabled as it
      // was.
      EditEmailSettings(false);
      }

   public void OnFTPSettings()
      {
      EditFTPSettings(false);
      }

   public void OnOK()
      {
      if(Validate())
         {
         OK = true;
         Close();
         }
      }

   public void OnCancel()
      {
      Close();
      }
   #endregion

   #region USER INTERFACE VIEW BINDINGS

   #region CAMERAS

   public class CameraItem
      {
      public int Channel { get; set; }
      public bool Enabled { get; set; }
      public string Name { get; set; } = "";
      }

   public ObservableCollection<CameraItem> CameraItems { get { return cameraItems; } }
   #endregion

   #region IMAGE

   public int SelectedImageSizeIndex
      {
      get { return (int)Settings.ImageSize; }
      // The combo index is cast straight to the enum, so index n stands for the enum value n.
      set { Settings.ImageSize = (EnumScheduledStillShotsImageSize)value; }
      }
   #endregion

   #region SCHEDULE

   public bool RunDaily
      {
      get { return Settings.ScheduleType == EnumScheduledStillShotsScheduleType.RunDaily; }
      set
         {
         // Picking a mode refreshes RunInterval and both availability flags; clearing any mode
         // sets the type to Min.
         if(value)
            {
            Settings.ScheduleType = EnumScheduledStillShotsScheduleType.RunDaily;
            RefreshUI("RunInterval");
            RefreshUI("TimeAvailable");
            RefreshUI("DayAvailable");
            }
         else
            Settings.ScheduleType = EnumScheduledStillShotsScheduleType.Min;
         }
      }

   public bool RunWeekly
      {
      get { return Settings.ScheduleType == EnumScheduledStillShotsScheduleType.RunWeekly; }
      set
         {
         if(value)
            {
            Settings.ScheduleType = EnumScheduledStillShotsScheduleType.RunWeekly;
            RefreshUI("RunInterval");
            RefreshUI("TimeAvailable");
            RefreshUI("DayAvailable");
            }
         else
            Settings.ScheduleType = EnumScheduledStillShotsScheduleType.Min;
         }
      }

   public bool RunInterval
      {
      get { return Settings.ScheduleType == EnumScheduledStillShotsScheduleType.RunInterval; }
      set
         {
         if(value)
            {
            Settings.ScheduleType = EnumScheduledStillShotsScheduleType.RunInterval;
            RefreshUI("RunInterval");
            RefreshUI("TimeAvailable");
            RefreshUI("DayAvailable");
            }
         else
            Settings.ScheduleType = EnumScheduledStillShotsScheduleType.Min;
         }
      }

   public int Interval
      {
      get { return Settings.Interval; }
      set { Settings.Interval = value; }
      }

   public TimeSpan TimeOfDay
      {
      get { return Settings.TimeOfDay; }
      set { Settings.TimeOfDay = value; }
      }

   public int DayOfWeek
      {
      get { return Settings.DayOfWeek; }
      set { Settings.DayOfWeek = value; }
      }

   public bool TimeAvailable
      {
      // True for every type except RunInterval, Min included.
      get { return Settings.ScheduleType != EnumScheduledStillShotsScheduleType.RunInterval; }
      }

   public bool DayAvailable
      {
      get { return Settings.ScheduleType == EnumScheduledStillShotsScheduleType.RunWeekly; }
      }
   #endregion

   #region DELIVERY

      #region EMAIL
    
      public bool EmailEnabled
         {
         get { return Settings.EmailSettings.Enabled; }
         set
            {
            Settings.EmailSettings.Enabled = value;
            RefreshUI("EmailEnabled");

            // Ticking the box opens the email dialog at once, and cancelling it unticks the box
            // again; unticking opens nothing.
            if(value)
               EditEmailSettings(true);
            }
         }
      #endregion

      #region FTP

      public bool FTPEnabled
         {
         get { return Settings.FTPEnabled; }
         set
            {
            Settings.FTPEnabled = value;
            RefreshUI("FTPEnabled");

            // Same pattern as EmailEnabled: ticking opens the FTP dialog, and a cancel there turns
            // FTP back off.
            if(value)
               EditFTPSettings(true);
            }
         }
      #endregion

   #endregion
   #endregion
   }
