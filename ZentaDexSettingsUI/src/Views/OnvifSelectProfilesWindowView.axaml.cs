/*
 * Routes a left-button press on the window's Snapshot control to ShowSnapshot on the bound view
 * model.
 */
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Input;
using ZentaDex.Settings.UI.ViewModels;
using Vigil.Avalonia.Controls;
namespace ZentaDex.Settings.UI.Views;

public partial class OnvifSelectProfilesWindowView : VigilWindow
{
    public OnvifSelectProfilesWindowView()
    {
        InitializeComponent();
        // Subscribe only after InitializeComponent, which loads the markup that creates Snapshot.
        Snapshot.PointerPressed += Snapshot_PointerPressed;
    }

    private void Snapshot_PointerPressed(object? sender, PointerPressedEventArgs e)
    {
        // Right and middle presses are ignored.
        if (e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
        {
            // If DataContext is null or another type, the cast yields null and nothing is shown.
            var viewModel = this.DataContext as OnvifSelectProfilesWindowViewModel;

            viewModel?.ShowSnapshot();
        }
    }
}
