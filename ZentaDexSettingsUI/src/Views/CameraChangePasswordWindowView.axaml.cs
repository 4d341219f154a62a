/*
 * Window code-behind that loads its XAML layout, then passes the NewPassword control to
 * SetDefaultControl.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Vigil.Avalonia.Controls;
using ZentaDex.Settings.UI.ViewModels;

namespace ZentaDex.Settings.UI.Views;

public partial class CameraChangePasswordWindowView : VigilWindow
{
public CameraChangePasswordWindowView()
{
InitializeComponent();

// Must follow InitializeComponent, which assigns NewPassword from the markup.
SetDefaultControl(NewPassword);
}
}
