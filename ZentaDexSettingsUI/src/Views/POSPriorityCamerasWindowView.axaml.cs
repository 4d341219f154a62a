/*
 * Window in which double-tapping the priority camera list asks the bound view model to edit the
 * selected item.
 */
using Avalonia.Input;
using ZentaDex.Settings.UI.ViewModels;
using Vigil.Avalonia.Controls;

namespace ZentaDex.Settings.UI.Views;

public partial class POSPriorityCamerasWindowView : VigilWindow
{
   public POSPriorityCamerasWindowView()
   {
      InitializeComponent();

      // The handler works only after InitializeComponent sets up the named control, and it does
      // nothing when the DataContext is another type or null.
      PriorityCameraItems.DoubleTapped += (_, _) =>
      {
         (DataContext as POSPriorityCamerasWindowViewModel)?.EditSelectedPriorityCameraItem();
      };
   }
}
