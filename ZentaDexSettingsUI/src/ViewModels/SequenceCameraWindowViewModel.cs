/*
 * Edits one sequence camera entry: which camera it shows and its dwell value. A null entry means a
 * new one, so a fresh default is used and the camera picker is editable; an existing entry is
 * cloned and its camera is fixed. Picker items use zero-based channels while Settings.CameraNumber
 * is one-based, and the selection setter converts between them.
 */
using System.Linq;

using ReactiveUI;

using ZentaDex.Settings.Configuration.ServerSettings;
using ZentaDex.Settings.Configuration.CameraSetup;

using Vigil.Avalonia.ViewModels;
using System.Collections.ObjectModel;

namespace ZentaDex.Settings.UI.ViewModels;

public class SequenceCameraWindowViewModel: ViewModelBase
   {
   public VigilSequenceCamera Settings { get; private set; }

   public SequenceCameraWindowViewModel(VigilSequenceCamera? settings, VigilCameraSetupRoot camSetup)
      {
      Settings = settings?.Clone() ?? new VigilSequenceCamera();

      //get available cameras
      foreach(VigilCameraSettings c in camSetup.CameraSettings.OrderBy(c => c.DisplayOrder))
         cameraItems.Add(new()
            {
            Channel = c.Channel,
            Name = c.Name
            });

      // Only a new entry (null argument) may choose its camera.
      CanEditCamera = settings == null;
      // The field is set directly, so CameraNumber is not rewritten here. For example,
      // CameraNumber 3 selects the item with channel 2; with no match the selection stays null.
      selectedCameraItem = cameraItems.FirstOrDefault(c => c.Channel == Settings.CameraNumber - 1);
      }

   public class CameraItem
      {
      public int Channel { get; set; }

      public override string ToString()
         {
         return Name;
         }

      public string Name { get; set; } = "";
      }

   private readonly ObservableCollection<CameraItem> cameraItems = [];
   public ObservableCollection<CameraItem> CameraItems { get { return cameraItems; } }

   private CameraItem? selectedCameraItem;
   public CameraItem? SelectedCameraItem
      {
      get { return selectedCameraItem; }
      set
         {
         // A null from the view is ignored, so the last chosen camera number is kept. Channel 0 is
         // stored as camera number 1.
         if(value != null)
            {
            Settings.CameraNumber = value.Channel + 1;
            this.RaiseAndSetIfChanged(ref selectedCameraItem, value, "SelectedCameraItem");
            }
         }
      }

   public bool CanEditCamera { get; private set; }

   public int Dwell
      {
      get { return Settings.Dwell; }
      set { Settings.Dwell = value; }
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
   }
