/*
 * Loads the view's markup, then turns a double-tap anywhere on the network interface list into a
 * request to edit the selected entry.
 */
using ZentaDex.Settings.UI.ViewModels;
using Avalonia.Controls;
using Avalonia.Input;

namespace ZentaDex.Settings.UI.Views;

public partial class OSTabView : UserControl
{
    public OSTabView()
    {
        this.InitializeComponent();
        // The named list field is only set by InitializeComponent, so the handler must be attached
        // after it.
        this.NetworkInterfaceList.DoubleTapped += this.OnNetworkInterfaceList_DoubleTapped;
    }

    /// <summary>
    /// Does nothing unless the DataContext is a SettingsWindowViewModel.
    /// </summary>
    private void OnNetworkInterfaceList_DoubleTapped(object? sender, TappedEventArgs e)
    {
        (this.DataContext as SettingsWindowViewModel)?.EditNetworkInterfaceItem();
    }
}
