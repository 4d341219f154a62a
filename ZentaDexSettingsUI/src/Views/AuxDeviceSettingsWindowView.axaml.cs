using Avalonia.Controls;
using Avalonia.Input;
using ZentaDex.Settings.UI.ViewModels;

namespace ZentaDex.Settings.UI.Views;

/// <summary>
/// Class for the auxillary device settings window
/// </summary>
public partial class AuxDeviceSettingsWindowView : Vigil.Avalonia.Controls.VigilWindow
   {
   #region Constructor

   /// <summary>
   /// Constructor - does not interact with server
   /// </summary>
   public AuxDeviceSettingsWindowView()
      {
      InitializeComponent();

      // Double-clicking a row edits the selected device, the same as the Edit button; SelectedItem
      // is bound, so the tapped row is the one edited.
      Devices.DoubleTapped += (s, e) =>
      {
         // Skipped when DataContext is not this view model.
         if (DataContext is AuxDeviceSettingsWindowViewModel aux)
            aux.EditSelectedDevice();
      };
      }

   #endregion
   }
