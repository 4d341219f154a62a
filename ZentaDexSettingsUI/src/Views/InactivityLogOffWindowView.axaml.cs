/*
 * Window code-behind whose content comes from its paired XAML markup, loaded during construction.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Vigil.Avalonia.Controls;

namespace ZentaDex.Settings.UI.Views;

public partial class InactivityLogOffWindowView : VigilWindow
{
    public InactivityLogOffWindowView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// AvaloniaXamlLoader.Load builds the window's controls from that markup.
    /// </summary>
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
