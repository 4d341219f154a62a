/*
 * Window view that opens the selected keyboard for editing when its keyboard list is
 * double-tapped.
 */
using Avalonia.Controls;
using Avalonia.Input;
using ZentaDex.Settings.UI.ViewModels;

namespace ZentaDex.Settings.UI.Views;

public partial class KeyboardSettingsWindowView : Vigil.Avalonia.Controls.VigilWindow
{
    public KeyboardSettingsWindowView()
    {
        InitializeComponent();
        // Runs after InitializeComponent, which loads Keyboards; a null or other DataContext makes
        // the double-tap do nothing.
        Keyboards.DoubleTapped += (s, e) => (DataContext as KeyboardSettingsWindowViewModel)?.EditSelectedKeyboard();
    }
}
