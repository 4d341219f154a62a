/*
 * Double-tapping the camera list or the analytic rule list opens editing through the settings
 * window view model.
 */
using Avalonia.Controls;
using Avalonia.Input;
using ZentaDex.Settings.UI.ViewModels;

namespace ZentaDex.Settings.UI.Views;

public partial class CameraSetupTabView : UserControl
{
    public CameraSetupTabView()
    {
        // Must run before the handlers below, because it creates the named controls they attach
        // to.
        InitializeComponent();

        CameraItems.DoubleTapped += (s, e) =>
        {
            // Any other DataContext makes the double-tap do nothing.
            if (DataContext is SettingsWindowViewModel vm)
                vm.OnNetworkCameraSettings();
        };

        AnalyticRules.DoubleTapped += (s, e) =>
        {
            if (DataContext is SettingsWindowViewModel vm)
                vm.EditSelectedAnalyticRule();
        };
    }
}
