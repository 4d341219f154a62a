using System.Diagnostics.CodeAnalysis;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

using Vigil.Avalonia.Controls;

namespace ZentaDex.Settings.UI.Views;

// Schedule editing window with import from another device
public partial class ScheduleWindowView : VigilWindow
{
    /// <summary>
    /// Loads the paired XAML; its bindings resolve by name at runtime because compiled bindings are
    /// off in the markup.
    /// </summary>
    public ScheduleWindowView() => InitializeComponent();

}
