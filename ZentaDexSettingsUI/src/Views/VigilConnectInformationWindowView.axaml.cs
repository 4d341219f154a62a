using Avalonia.Controls;
using Avalonia.Interactivity;
using Vigil.Avalonia.Controls;
using ZentaDex.Settings.UI.ViewModels;

namespace ZentaDex.Settings.UI.Views;

/// <summary>
/// Interaction logic for VigilConnectInformationWindowView.axaml.
/// </summary>
public partial class VigilConnectInformationWindowView : VigilWindow
{
    /// <summary>
    /// Initializes a new instance of the VigilConnectInformationWindowView class.
    /// </summary>
    public VigilConnectInformationWindowView()
    {
        InitializeComponent();

        // Refresh waits for Loaded so the DataContext set by the caller is available.
        Loaded += VigilConnectInformationWindowView_Loaded;
    }

    private void VigilConnectInformationWindowView_Loaded(object? sender, RoutedEventArgs e)
    {
        // Refresh data when window loads
        if (DataContext is VigilConnectInformationWindowViewModel viewModel)
        {
            // The returned task is not awaited, so the handler returns at once and any exception
            // from the refresh is not observed here.
            viewModel.RefreshDataAsync();
        }
    }

    private void BtnCloseClick(object? sender, RoutedEventArgs e)
    {
        // Close needs no view-model call.
        Close();
    }
}
