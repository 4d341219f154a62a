/*
 * Window whose construction only loads its markup-defined Avalonia layout.
 */
using Vigil.Avalonia.Controls;

namespace ZentaDex.Settings.UI.Views;

public partial class SequenceCameraWindowView : VigilWindow
{
    public SequenceCameraWindowView()
    {
        // Builds the controls declared in the matching .axaml markup.
        InitializeComponent();
    }
}
