/*
 * Avalonia window code-behind built on VigilWindow, whose constructor only loads the window's
 * markup-defined content.
 */
#nullable enable
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Vigil.Avalonia.Controls;
using Vigil.Avalonia.Views;

namespace ZentaDex.Settings.UI.Views;

public partial class UserAuditSettingsWindowView : VigilWindow
{
    public UserAuditSettingsWindowView()
    {
        // This call builds the markup's controls, so any code touching them must run after it.
        InitializeComponent();
    }
}
