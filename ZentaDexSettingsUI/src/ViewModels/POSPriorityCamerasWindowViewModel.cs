/*
 * Edits the priority cameras of every connection, held as lists keyed by connection number. The
 * constructor clones each entry into PriorityCameras. After each change, InitializePriorityCameras
 * rebuilds from that dictionary the flat row list the view shows. Adding and editing open
 * POSPriorityCameraSettingsWindowViewModel and, on OK, swap the dialog's result into the
 * dictionary at the old position. The caller reads PriorityCameras after OnOK.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using ReactiveUI;
using ZentaDex.Net;
using ZentaDex.Settings.Configuration.CameraSetup;
using ZentaDex.Settings.Configuration.Data;
using Vigil.Avalonia.ViewModels;
using ZentaDex.Settings.Configuration;
using Vigil.Localization;
using Vigil.Avalonia;

namespace ZentaDex.Settings.UI.ViewModels;

public class POSPriorityCamerasWindowViewModel : ViewModelBase
{
  public Dictionary<int, List<VigilPOSPriorityCamera>> PriorityCameras { get; private set; } = new Dictionary<int, List<VigilPOSPriorityCamera>>();
  private readonly VigilCameraSetupRoot cameraSettings;
  private readonly ObservableCollection<PriorityCameraItem> priorityCameraItems = new ObservableCollection<PriorityCameraItem>();
  private PriorityCameraItem selectedPriorityCameraItem;
  private readonly ZentaDexService serverService;
  private int videoMaxFPS;

  public POSPriorityCamerasWindowViewModel(Dictionary<int, List<VigilPOSPriorityCamera>> priorityCams, VigilCameraSetupRoot cameraSettings, ZentaDexService serverService, int videoMaxFPS)
  {
    this.videoMaxFPS = videoMaxFPS;
    foreach (int conn in priorityCams.Keys)
    {
      PriorityCameras[conn] = new List<VigilPOSPriorityCamera>();
      foreach (VigilPOSPriorityCamera prCam in priorityCams[conn])
      {
        PriorityCameras[conn].Add(prCam.Clone());
      }
    }
    this.cameraSettings = cameraSettings;
    this.serverService = serverService;

    InitializePriorityCameras();
  }

  #region Methods

  /// <summary>
  /// A row shows blank camera and preset names when the stored one-based camera is 0 or past the
  /// configured cameras, or when no preset has the stored Number. SingleOrDefault throws if two
  /// presets on one camera share that Number.
  /// </summary>
  private void InitializePriorityCameras()
  {
    priorityCameraItems.Clear();
    foreach (int conn in PriorityCameras.Keys)
    {
      foreach (VigilPOSPriorityCamera prCam in PriorityCameras[conn])
      {
        var camera = prCam.Camera - 1;
        string camName = "";
        string presetName = "";
        if (camera >= 0 && camera < cameraSettings.CameraSettings.Count)
        {
          camName = cameraSettings.CameraSettings[camera].Name;
          var preset = cameraSettings.CameraSettings[camera].DigitalPresets.SingleOrDefault(d => d.Number == prCam.Preset);
          if (preset != null)
          {
            presetName = preset.Name;
          }
        }
        priorityCameraItems.Add(new PriorityCameraItem { POSPriorityCamera = prCam, Connection = conn, Camera = camName, Preset = presetName });
      }
    }
  }

  public void EditSelectedPriorityCameraItem()
  {
    if (selectedPriorityCameraItem != null)
    {
      EditPriorityItem(selectedPriorityCameraItem.Connection, selectedPriorityCameraItem.POSPriorityCamera);
    }
  }

  /// <summary>
  /// A null selectedItem means adding. The register check runs against the connection chosen in the
  /// dialog and skips the entry being edited by reference, so re-saving an entry with its own
  /// register passes. A rejected save leaves the dictionary unchanged.
  /// </summary>
  private async void EditPriorityItem(int connection, VigilPOSPriorityCamera selectedItem)
  {
    POSPriorityCameraSettingsWindowViewModel context = new POSPriorityCameraSettingsWindowViewModel(connection, selectedItem, cameraSettings, serverService, videoMaxFPS);
    await ShowDialog(context);
    if (context.OK)
    {
      if (PriorityCameras.ContainsKey(context.Connection) && PriorityCameras[context.Connection].Any(p => p.Register == context.Register && !ReferenceEquals(p, selectedItem)))
      {
        await Prompt(VigilLocalization.GetString("IDS_DUPLICATE_REGISTER", "The selected register already has a priority camera assigned to it. Please select a unique register when adding priority cameras or edit the priority camera associated with the existing register."), null, VigilMessageBox.Icon.Exclamation);
        return;
      }

      // When editing, the old entry is removed from its original connection and its index kept;
      // when adding, the index is the end of the target list.
      int insertAt;
      if (selectedItem != null)
      {
        // remove
        insertAt = PriorityCameras[connection].IndexOf(selectedItem);
        PriorityCameras[connection].RemoveAt(insertAt);
      }
      else
      {
        insertAt = PriorityCameras.ContainsKey(context.Connection) ? PriorityCameras[context.Connection].Count() : 0;
      }

      // add
      if (!PriorityCameras.ContainsKey(context.Connection))
      {
        PriorityCameras.Add(context.Connection, new List<VigilPOSPriorityCamera>());
      }

      if (PriorityCameras[context.Connection].Count == 0)
      {
        PriorityCameras[context.Connection].Add(context.PriorityCamera);
      }
      else
      {
        // Clamping covers an entry moved to a shorter list. An entry removed from index 2 of
        // connection 1 and saved under a connection holding one entry is inserted at index 1, the
        // end.
        PriorityCameras[context.Connection].Insert(System.Math.Min(insertAt, PriorityCameras[context.Connection].Count), context.PriorityCamera);
      }

      InitializePriorityCameras();
    }
  }

  #endregion

  #region Properties

  public ObservableCollection<PriorityCameraItem> PriorityCameraItems
  {
    get { return priorityCameraItems; }
  }

  public PriorityCameraItem SelectedPriorityCameraItem
  {
    get { return selectedPriorityCameraItem; }
    set
    {
      this.RaiseAndSetIfChanged(ref selectedPriorityCameraItem, value);
      RefreshUI("CanEdit");
    }
  }

  public bool CanEdit
  {
    get { return selectedPriorityCameraItem != null; }
  }

  #endregion

  #region Command Handling

  public void OnAdd()
  {
    EditPriorityItem(1, null);
  }

  public void OnEdit()
  {
    EditSelectedPriorityCameraItem();
  }

  /// <summary>
  /// Removes the entry from its connection's list and rebuilds the rows; an emptied list stays in
  /// the dictionary under its key.
  /// </summary>
  public void OnDelete()
  {
    if (selectedPriorityCameraItem != null)
    {
      PriorityCameras[selectedPriorityCameraItem.Connection].Remove(selectedPriorityCameraItem.POSPriorityCamera);
      InitializePriorityCameras();
    }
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

public class PriorityCameraItem
{
  public int Connection { get; set; }

  public string Register
  {
    get
    {
      // Formats the register with at least four digits, so 7 shows as "0007".
      return POSPriorityCamera.Register.ToString("0000");
    }
  }

  public VigilPOSPriorityCamera POSPriorityCamera { get; set; } = new VigilPOSPriorityCamera();

  public string Camera { get; set; } = "";

  public string Preset { get; set; } = "";
}
