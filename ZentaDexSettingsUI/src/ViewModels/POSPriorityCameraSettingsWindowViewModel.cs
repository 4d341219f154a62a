/*
 * Edits one POS priority camera entry: its register, camera and a digital preset on that camera.
 * The constructor clones the entry and builds a camera list headed by a "Not Specified"
 * placeholder. It then fills the preset list for the current camera. Camera and preset are stored
 * in PriorityCamera offset by one, so 0 means none. Camera n maps to channel n−1, and preset n
 * maps to presetItems[n] and DigitalPresets[n−1]. Closing the window turns video off, and OnOK
 * closes only once a real camera is chosen.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using ZentaDex.Net;
using ZentaDex.Settings.Support;
using ZentaDex.Settings.Configuration.CameraSetup;
using ZentaDex.Settings.Configuration.Data;
using Vigil.Avalonia.ViewModels;
using ZentaDex.Settings.Configuration;
using System.Threading.Tasks;
using ReactiveUI;
using Vigil.Localization;
using Vigil.Avalonia;

namespace ZentaDex.Settings.UI.ViewModels;

public class POSPriorityCameraSettingsWindowViewModel : ViewModelBase
{
  private readonly VigilCameraSetupRoot cameraSettings;
  private CameraItem selectedCameraItem;
  private readonly ZentaDexService serverService;
  private bool videoEnabled = true;
  private readonly int videoMaxFPS;
  private int camera;

  public POSPriorityCameraSettingsWindowViewModel(int connection, VigilPOSPriorityCamera priorityCamera, VigilCameraSetupRoot cameraSettings, ZentaDexService serverService, int videoMaxFPS)
  {
    Connection = connection;
    PriorityCamera = priorityCamera?.Clone() ?? new VigilPOSPriorityCamera();
    this.cameraSettings = cameraSettings;
    this.serverService = serverService;
    this.videoMaxFPS = videoMaxFPS;
    // A stored camera of 0 becomes channel −1, which matches the placeholder item's channel.
    camera = PriorityCamera.Camera - 1;

    Initialize();
    // Initialize must run first because it fills presetItems. A stored preset beyond that list is
    // reset: with 3 presets the list holds 4 entries, so preset 4 or more becomes 0.
    if (PriorityCamera.Preset >= presetItems.Count)
    {
      PriorityCamera.Preset = 0;
    }

    Closing += (s, e) => { VideoEnabled = false; };
  }

  public VigilPOSPriorityCamera PriorityCamera { get; private set; }

  #region Methods

  /// <summary>
  /// Sets the selection field directly rather than through SelectedCameraItem, so loading does not
  /// write back to PriorityCamera or rebuild presets twice.
  /// </summary>
  public void Initialize()
  {
    cameraItems.Add(new CameraItem { Channel = -1, Name = "<" + VigilLocalization.GetString("IDS_NOT_SPECIFIED", "Not Specified", false) + ">" });
    foreach (var cam in cameraSettings.CameraSettings.OrderBy(c => c.DisplayOrder))
    {
      cameraItems.Add(new CameraItem { Channel = cam.Channel, Name = cam.Name });
    }
    selectedCameraItem = cameraItems.FirstOrDefault(c => c.Channel == camera);

    UpdatePresets();
  }

  private void UpdatePresets()
  {
    presetItems.Clear();
    presetItems.Add("<" + VigilLocalization.GetString("IDS_NOT_SPECIFIED", "Not Specified", false) + ">");
    if (selectedCameraItem != null && selectedCameraItem.Channel >= 0)
    {
      // Uses the selected channel number as the index into CameraSettings.
      foreach (var cam in (cameraSettings.CameraSettings[selectedCameraItem.Channel]).DigitalPresets)
      {
        presetItems.Add(cam.Name);
      }
    }
    RefreshUI("PresetItems");
    RefreshUI("SelectedPresetIndex");
  }

  private async Task<bool> Validate()
  {
    if (selectedCameraItem == null || selectedCameraItem.Channel < 0)
    {
      await Prompt(VigilLocalization.GetString("IDS_SPECIFY_PRIORITY_CAM", "Please specify a priority camera."), null, VigilMessageBox.Icon.Exclamation);
      return false;
    }

    return true;
  }

  #endregion

  #region Properties

  public class CameraItem
  {
    public int Channel { get; set; }
    public string Name { get; set; } = "";

    public override string ToString()
    {
      return Name;
    }
  }
  private readonly List<CameraItem> cameraItems = new List<CameraItem>();

  private readonly ObservableCollection<string> presetItems = new ObservableCollection<string>();

  public ZentaDexService ServerService => serverService;

  public bool VideoEnabled
  {
    get => videoEnabled;
    set => this.RaiseAndSetIfChanged(ref videoEnabled, value);
  }

  public int VideoMaxFPS => videoMaxFPS;

  public int Camera
  {
    get => camera;
    set => this.RaiseAndSetIfChanged(ref camera, value);
  }

  public int Connection { get; set; }

  public int Register
  {
    get { return PriorityCamera.Register; }
    set { PriorityCamera.Register = value; }
  }

  public List<CameraItem> CameraItems
  {
    get { return cameraItems; }
  }

  public CameraItem SelectedCameraItem
  {
    get { return selectedCameraItem; }
    // A null selection is ignored. Otherwise the camera is stored one-based, so channel 2 is
    // stored as 3, and the preset list is rebuilt for the new camera.
    set
    {
      if (value != null)
      {
        PriorityCamera.Camera = value.Channel + 1;
        Camera = value.Channel;
        this.RaiseAndSetIfChanged(ref selectedCameraItem, value);
        UpdatePresets();
      }
    }
  }

  public ObservableCollection<string> PresetItems
  {
    get { return presetItems; }
  }

  public int SelectedPresetIndex
  {
    get { return PriorityCamera.Preset; }
    // Negative indexes, such as from a list with no selection, are stored as 0.
    set { PriorityCamera.Preset = Math.Max(0, value); RefreshUI("PresetInfo"); }
  }

  public string PresetInfo
  {
    get
    {
      // Returns the chosen preset's source info. It returns empty when no preset or camera is set,
      // or when the preset number exceeds the camera's preset count.
      if (PriorityCamera.Preset > 0 && camera >= 0)
      {
        var l = cameraSettings.CameraSettings[camera].DigitalPresets;
        if (l.Count >= PriorityCamera.Preset)
        {
          return l[PriorityCamera.Preset - 1].SourceInfo;
        }
      }

      return "";
    }
  }

  #endregion

  #region Command Handling

  public async void OnOK()
  {
    if (await Validate())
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
}
