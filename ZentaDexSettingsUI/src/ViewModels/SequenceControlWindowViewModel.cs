/*
 * Shows which monitors are running a camera sequence on the server and turns sequencing on or off
 * per monitor. The constructor starts an async fetch of the status list and returns before it
 * arrives, and the monitor bindings read a nine-slot local array in the meantime. Status indexes
 * map to array slots differently on Hik boards than on other boards, and ToggleSequence applies
 * the reverse mapping when it sends a change. The MonitorNAvailable flags hide monitors beyond the
 * board's MaxMonitors.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Vigil.Avalonia.ViewModels;
using Vigil.Avalonia;
using Vigil.Localization;

using ZentaDex.Settings.Capabilities;
using ZentaDex.Settings.Configuration.ServerSettings;
using ZentaDex.Settings.Configuration.CameraSetup;
using ZentaDex.Settings.Support;

namespace ZentaDex.Settings.UI.ViewModels;

public class SequenceControlWindowViewModel: ViewModelBase
   {
   private readonly ZentaDexCaps serverCaps;
   private readonly ZentaDexService serverService;
   /// <summary>
   /// Slots 1 to 8 back the Monitor1 to Monitor8 bindings; slot 0 is filled only on Hik boards and
   /// is not bound.
   /// </summary>
   private readonly bool[] monEnabled = new bool[9];

   public SequenceControlWindowViewModel(ZentaDexCaps serverCaps, ZentaDexService serverService)
      {
      this.serverCaps = serverCaps;
      this.serverService = serverService;

      RefreshSequenceStatus();
      }

   /// <summary>
   /// async void, so the constructor does not wait for it; until the status arrives every monitor
   /// reads as off. A null status shows an error and leaves every slot off.
   /// </summary>
   private async void RefreshSequenceStatus()
      {
      ShowBusy(VigilLocalization.GetString("IDS_PLEASE_WAIT", "Please Wait", false, true, false, false));
      List<bool>? status = await serverService.GetSequenceStatus();
      CloseBusy();

      if(status == null)
         await Prompt(VigilLocalization.GetString("IDS_FAIL_RETRIEVE_SEQUENCE_STATUS", "Failed to retrieve sequence status.", false, false, false, false), null, VigilMessageBox.Icon.Error, VigilMessageBox.Buttons.OK);
      else
         {
         //look for monitors running sequence. on Hik boards configs start at 2. Otherwise they start at 1
         if(Hardware.IsHikCard(serverCaps.BoardTypeID))
            for(int i = 0; i <= monEnabled.GetUpperBound(0); ++i)
               monEnabled[i] = status.Count > i && status[i];
         else
            for(int i = 0; i <= monEnabled.GetUpperBound(0)-1; ++i)
               monEnabled[i + 1] = status.Count > i && status[i];

         // The refresh comes after the array is filled, so the bindings read the new states.
         RefreshUI();
         }
      }

   public bool GetSequenceEnabled(int mon)
      {
      // Slots 9 and up read as off, not as an error.
      return monEnabled.Length > mon && monEnabled[mon];
      }

   public async void ToggleSequence(int mon, bool enabled)
      {
      if(monEnabled.Length > mon)
         {
         // The local slot changes before the server call, so the getter shows the new state while
         // the call is running. The result of the call is not checked.
         monEnabled[mon] = enabled;

         ShowBusy(VigilLocalization.GetString("IDS_PLEASE_WAIT", "Please Wait", false, true, false, false));
         // Reverses the status mapping: Monitor 3 is sent as index 3 on a Hik board and as index 2
         // elsewhere.
         await serverService.ToggleSequence(Hardware.IsHikCard(serverCaps.BoardTypeID) ? mon : mon - 1, enabled);
         CloseBusy();
         }
      }

   #region USER INTERFACE VIEW BINDINGS

   /// <summary>
   /// A Hik board needs one more monitor than the number shown: with MaxMonitors 4, monitors 1 to 3
   /// appear on Hik and 1 to 4 on other boards.
   /// </summary>
   public bool Monitor1Available { get { return serverCaps.MaxMonitors >= (Hardware.IsHikCard(serverCaps.BoardTypeID) ? 2 : 1); } }
   public bool Monitor2Available { get { return serverCaps.MaxMonitors >= (Hardware.IsHikCard(serverCaps.BoardTypeID) ? 3 : 2); } }
   public bool Monitor3Available { get { return serverCaps.MaxMonitors >= (Hardware.IsHikCard(serverCaps.BoardTypeID) ? 4 : 3); } }
   public bool Monitor4Available { get { return serverCaps.MaxMonitors >= (Hardware.IsHikCard(serverCaps.BoardTypeID) ? 5 : 4); } }
   public bool Monitor5Available { get { return serverCaps.MaxMonitors >= (Hardware.IsHikCard(serverCaps.BoardTypeID) ? 6 : 5); } }
   public bool Monitor6Available { get { return serverCaps.MaxMonitors >= (Hardware.IsHikCard(serverCaps.BoardTypeID) ? 7 : 6); } }
   public bool Monitor7Available { get { return serverCaps.MaxMonitors >= (Hardware.IsHikCard(serverCaps.BoardTypeID) ? 8 : 7); } }
   public bool Monitor8Available { get { return serverCaps.MaxMonitors >= (Hardware.IsHikCard(serverCaps.BoardTypeID) ? 9 : 8); } }

   public bool Monitor1Enabled { get { return GetSequenceEnabled(1); } set { ToggleSequence(1, value); } }
   public bool Monitor2Enabled { get { return GetSequenceEnabled(2); } set { ToggleSequence(2, value); } }
   public bool Monitor3Enabled { get { return GetSequenceEnabled(3); } set { ToggleSequence(3, value); } }
   public bool Monitor4Enabled { get { return GetSequenceEnabled(4); } set { ToggleSequence(4, value); } }
   public bool Monitor5Enabled { get { return GetSequenceEnabled(5); } set { ToggleSequence(5, value); } }
   public bool Monitor6Enabled { get { return GetSequenceEnabled(6); } set { ToggleSequence(6, value); } }
   public bool Monitor7Enabled { get { return GetSequenceEnabled(7); } set { ToggleSequence(7, value); } }
   public bool Monitor8Enabled { get { return GetSequenceEnabled(8); } set { ToggleSequence(8, value); } }

   /// <summary>
   /// Each caption joins the localized "Monitor" word with a fixed number.
   /// </summary>
   public string Monitor1Caption { get { return $"{VigilLocalization.GetString("IDS_MONITOR", "Monitor", false, false, false, false)} 1"; } }
   public string Monitor2Caption { get { return $"{VigilLocalization.GetString("IDS_MONITOR", "Monitor", false, false, false, false)} 2"; } }
   public string Monitor3Caption { get { return $"{VigilLocalization.GetString("IDS_MONITOR", "Monitor", false, false, false, false)} 3"; } }
   public string Monitor4Caption { get { return $"{VigilLocalization.GetString("IDS_MONITOR", "Monitor", false, false, false, false)} 4"; } }
   public string Monitor5Caption { get { return $"{VigilLocalization.GetString("IDS_MONITOR", "Monitor", false, false, false, false)} 5"; } }
   public string Monitor6Caption { get { return $"{VigilLocalization.GetString("IDS_MONITOR", "Monitor", false, false, false, false)} 6"; } }
   public string Monitor7Caption { get { return $"{VigilLocalization.GetString("IDS_MONITOR", "Monitor", false, false, false, false)} 7"; } }
   public string Monitor8Caption { get { return $"{VigilLocalization.GetString("IDS_MONITOR", "Monitor", false, false, false, false)} 8"; } }

   public void OnClose()
      {
      Close();
      }
   #endregion
   }
