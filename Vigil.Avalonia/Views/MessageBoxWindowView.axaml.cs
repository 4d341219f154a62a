using Vigil.Avalonia.Controls;

namespace Vigil.Avalonia.Views;

/// <summary>Shows a MessageBoxWindowViewModel; its buttons answer and close it.</summary>
public partial class MessageBoxWindowView : VigilWindow
{
    public MessageBoxWindowView()
    {
        InitializeComponent();
    }
}
