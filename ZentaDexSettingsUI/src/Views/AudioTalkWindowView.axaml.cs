/*
 * Builds the window from its markup, then hands the DeviceName control to SetDefaultControl.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Vigil.Avalonia.Views;

namespace ZentaDex.Settings.UI.Views;

public partial class AudioTalkWindowView : Vigil.Avalonia.Controls.VigilWindow
{
    public AudioTalkWindowView() : base()
    {
        InitializeComponent();

        // Must follow InitializeComponent, which loads the markup and assigns the DeviceName
        // field.
        SetDefaultControl(DeviceName);
    }
}
