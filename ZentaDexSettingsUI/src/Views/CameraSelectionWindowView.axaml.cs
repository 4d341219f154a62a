/*
 * Code-behind for a VigilWindow subclass whose constructor loads the window's markup-defined
 * layout and does nothing else.
 */
#pragma warning disable IDE0055
#nullable enable
using Avalonia;
using Avalonia.Data;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Metadata;
using Vigil.Avalonia.Controls;
using Avalonia.Platform;
using Avalonia.Styling;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Media.Immutable;

namespace ZentaDex.Settings.UI.Views;

/// <summary>
/// Displays the camera selection dialog.
/// </summary>
public partial class CameraSelectionWindowView : VigilWindow
{
    #nullable disable annotations
    public CameraSelectionWindowView()
    {
        // Loads the AXAML layout; named controls from that layout are reachable only after this
        // call, so any added setup belongs below it.
        InitializeComponent();
    }
    #nullable restore annotations
}
