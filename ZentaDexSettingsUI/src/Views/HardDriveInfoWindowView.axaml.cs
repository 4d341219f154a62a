/*
 * Builds the window's controls on construction and, when the window opens, awaits a refresh from
 * its hard-drive info view model.
 */
using System;

using Avalonia.Interactivity;

using Vigil.Avalonia.Controls;

using ZentaDex.Settings.UI.ViewModels;

namespace ZentaDex.Settings.UI.Views
{
  public partial class HardDriveInfoWindowView : VigilWindow
  {
    public HardDriveInfoWindowView()
    {
      InitializeComponent();
    }

    protected override async void OnOpened(EventArgs e)
    {
      base.OnOpened (e);

      // Any other DataContext type skips the refresh.
      if (DataContext is HardDriveInfoWindowViewModel viewModel)
        await viewModel.Refresh ();
    }
  }
}
