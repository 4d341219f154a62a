/*
 * Builds the login window, passes Username to SetDefaultControl and selects its text on focus.
 */
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Vigil.Avalonia.Controls;

namespace ZentaDex.Settings.UI.Views;

public partial class CameraLoginWindowView : VigilWindow
{
    public CameraLoginWindowView()
    {
        InitializeComponent();
        SetDefaultControl(Username);
        Username.GotFocus += (s, e) =>
        {
            // Typing then replaces the existing text instead of adding to it.
            Username.SelectAll();
        };
    }
}
