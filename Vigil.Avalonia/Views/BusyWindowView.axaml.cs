using Avalonia.Controls;

namespace Vigil.Avalonia.Views;

/// <summary>Shows a BusyWindowViewModel: its text, progress and Cancel.</summary>
public partial class BusyWindowView : Window
{
    public BusyWindowView()
    {
        InitializeComponent();
    }
}
