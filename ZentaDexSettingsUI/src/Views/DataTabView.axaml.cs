/*
 * Routes double-taps on POSIgnoreFieldItems to the settings view model's edit method for the
 * selected item.
 */
using Avalonia.Markup.Xaml;
using Avalonia.Controls;
using ZentaDex.Settings.UI.ViewModels;

namespace ZentaDex.Settings.UI.Views;

public partial class DataTabView : UserControl
{
    public DataTabView()
    {
        this.InitializeComponent();
        // Comes after InitializeComponent, which creates POSIgnoreFieldItems; taps are ignored
        // unless DataContext is a SettingsWindowViewModel.
        POSIgnoreFieldItems.DoubleTapped += (s, e) =>
        {
            (DataContext as SettingsWindowViewModel)?.EditSelectedPOSIgnoreFieldItem();
        };
    }
}
