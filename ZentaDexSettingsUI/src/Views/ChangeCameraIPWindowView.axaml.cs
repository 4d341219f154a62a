/*
 * Code-behind for a window that loads its XAML layout, then hands the IPAddress control to
 * SetDefaultControl.
 */
using Avalonia;
using Avalonia.Controls;
using ZentaDex.Settings.UI.ViewModels;

namespace ZentaDex.Settings.UI.Views;

public partial class ChangeCameraIPWindowView : Vigil.Avalonia.Controls.VigilWindow
{
    public ChangeCameraIPWindowView()
    {
        this.InitializeComponent();

        // IPAddress is set from the XAML only once InitializeComponent has run, so this call must
        // follow it.
        SetDefaultControl(IPAddress);
    }
}
