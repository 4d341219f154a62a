/*
 * Avalonia user control whose constructor loads its XAML-defined layout through AvaloniaXamlLoader
 * when created.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace ZentaDex.Settings.UI.Views;

public partial class COMPortsTabView : UserControl
{
    public COMPortsTabView()
    {
        this.InitializeComponent();
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
