/*
 * Double-tapping any of the window's three alarm grids calls the matching view-model method to
 * edit the selected DIO, VA or MA item.
 */
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Vigil.Avalonia.Controls;
using Vigil.Avalonia.Views;
using ZentaDex.Settings.UI.ViewModels;

namespace ZentaDex.Settings.UI.Views;

public partial class AdvancedCameraControlSettingsWindowView : VigilWindow
{
    public AdvancedCameraControlSettingsWindowView()
    {
        // Must run before the subscriptions, since it loads the markup that creates the named
        // grids.
        InitializeComponent();
        DIOAlarmGrid.DoubleTapped += (s, e) =>
        {
            // Read at tap time, so a DataContext assigned later is used; any other type gives null
            // and the tap does nothing.
            var viewModel = DataContext as AdvancedCameraControlSettingsWindowViewModel;
            viewModel?.EditSelectedDIOItem();
        };
        VAAlarmGrid.DoubleTapped += (s, e) =>
        {
            var viewModel = DataContext as AdvancedCameraControlSettingsWindowViewModel;
            viewModel?.EditSelectedVAItem();
        };
        MAAlarmGrid.DoubleTapped += (s, e) =>
        {
            var viewModel = DataContext as AdvancedCameraControlSettingsWindowViewModel;
            viewModel?.EditSelectedMAItem();
        };
    }
}
