using System.Diagnostics.CodeAnalysis;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

using Vigil.Avalonia.Controls;
using Vigil.Avalonia.Support;

namespace ZentaDex.Settings.UI.Views;

// Schedule editing window with import from another device
public class ScheduleWindowView : VigilWindow
{
    /// <summary>
    /// Loads the paired XAML; its bindings resolve by name at runtime because compiled bindings are
    /// off in the markup.
    /// </summary>
    public ScheduleWindowView() => InitializeComponent();

    /// <summary>
    /// The attachDevTools parameter is never read; only loadXaml decides whether the XAML is
    /// loaded.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public void InitializeComponent(bool loadXaml = true, bool attachDevTools = true)
    {
        if (loadXaml)
            AvaloniaXamlLoader.Load(this);
    }
}
