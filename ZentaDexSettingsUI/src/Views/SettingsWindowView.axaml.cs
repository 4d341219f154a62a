/*
 * Settings window code-behind that caps its size to the current screen, holds back closing while
 * the view model's reboot-on-exit flow runs, and on opening runs the password check before drive
 * setup and startup error checks.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using System;
using System.Linq;
using System.Text.Json;
using ZentaDex.Settings.UI.ViewModels;

namespace ZentaDex.Settings.UI.Views;

public partial class SettingsWindowView : Vigil.Avalonia.Controls.VigilWindow
{
    public SettingsWindowView()
    {
        InitializeComponent();

        // Size the main window to fit on the screen
        var screen = Screens.ScreenFromWindow(this)
                         ?? Screens.Primary
                         ?? Screens.All.FirstOrDefault();
        if (screen is not null)
        {
            this.MaxWidth  = screen.WorkingArea.Width  / screen.Scaling;
            // Working-area pixels are divided by Scaling to get window units, e.g. height 1080 at
            // scaling 1.5 gives 720 - 33.3 = 686.7, never below 200.
            this.MaxHeight = Math.Max(200, screen.WorkingArea.Height / screen.Scaling - 50 / screen.Scaling);
        }

        Closing += SettingsWindowView_Closing;
    }

    private async void SettingsWindowView_Closing(object? sender, System.ComponentModel.CancelEventArgs e)
    {
        var context = DataContext as SettingsWindowViewModel;
        if (context != null)
        {
            if (context.ServerRebootOnExit)
            {
                // Cancel must be set before the await, since the handler returns to the caller at
                // its first await.
                e.Cancel = true; //Cancel close temporarily for reboot dialog

                await context.RebootOnExit();
            }
        }
    }

    protected override async void OnOpened(EventArgs e)
    {
        base.OnOpened(e);

        object? context = DataContext;
        if (context is SettingsWindowViewModel context1)
        {
            if (await context1.CheckStrongPassword()) //Show an 'Edit user' dialog.
            {
                context1.EditSelectedUser(true);
            }

            context1.InitializeDrives();
            context1.CheckStartupErrors();
        }
    }
}
