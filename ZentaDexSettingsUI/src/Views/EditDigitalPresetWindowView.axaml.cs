/*
 * Window code-behind whose constructor only loads the layout defined in its paired XAML markup.
 */
using Avalonia.Controls;
using Vigil.Avalonia.Controls;

namespace ZentaDex.Settings.UI.Views
{
  public partial class EditDigitalPresetWindowView : VigilWindow
  {
    public EditDigitalPresetWindowView()
    {
      InitializeComponent();
    }
  }
}
