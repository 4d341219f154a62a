/*
 * Code-behind for an Avalonia window deriving from VigilWindow; it only loads its markup.
 */
using Avalonia.Controls;
using Vigil.Avalonia.Controls;
using ZentaDex.Settings.UI.ViewModels;

namespace ZentaDex.Settings.UI.Views;

public partial class VCAServerChannelEditWindowView : VigilWindow
{
    public VCAServerChannelEditWindowView()
    {
        // Builds the controls declared in the window's AXAML file.
        InitializeComponent();
    }
}
