/*
 * Window code-behind whose constructor only loads its layout from the paired markup.
 */
using Vigil.Avalonia.Controls;

namespace ZentaDex.Settings.UI.Views;

public partial class PTZEventSettingsWindowView : VigilWindow
{
   public PTZEventSettingsWindowView()
   {
      InitializeComponent();
   }
}
