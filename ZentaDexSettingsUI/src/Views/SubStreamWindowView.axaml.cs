/*
 * Window view that builds its layout from its paired XAML markup.
 */
using Vigil.Avalonia.Controls;

namespace ZentaDex.Settings.UI.Views;

public partial class SubStreamWindowView : VigilWindow
{
    public SubStreamWindowView()
    {
        // Passing true makes the generated initializer load the XAML.
        InitializeComponent(true);
    }
}
