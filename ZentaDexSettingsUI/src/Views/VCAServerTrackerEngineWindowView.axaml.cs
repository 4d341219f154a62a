/*
 * Code-behind for a window whose layout and controls come from its axaml markup.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace ZentaDex.Settings.UI.Views;

public partial class VCAServerTrackerEngineWindowView : Vigil.Avalonia.Controls.VigilWindow
{
    public VCAServerTrackerEngineWindowView()
    {
        // Builds the window's contents from the markup when the window is constructed.
        InitializeComponent();
    }
}
