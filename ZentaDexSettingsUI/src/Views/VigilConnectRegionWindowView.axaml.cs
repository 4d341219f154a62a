/*
 * Code-behind for a custom window whose constructor loads its markup-declared layout.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace ZentaDex.Settings.UI.Views;

public partial class VigilConnectRegionWindowView : Vigil.Avalonia.Controls.VigilWindow
{
  public VigilConnectRegionWindowView()
  {
    // Controls declared in markup exist only after this call.
    InitializeComponent();
  }
}
