/*
 * Partial code-behind for an Avalonia user control whose constructor only builds its
 * markup-defined layout.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Threading;
using ZentaDex.Settings.UI.Views.Converters;

namespace ZentaDex.Settings.UI.Views;

public partial class CameraSetupTabView : UserControl
{
    public CameraSetupTabView()
    {
        // Builds the controls declared in the markup for this view.
        InitializeComponent();
    }
}
