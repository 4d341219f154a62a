using Avalonia.Controls;
using Avalonia.Input;
using ZentaDex.Settings.UI.ViewModels;

namespace ZentaDex.Settings.UI.Views;

/// <summary>
/// Code-behind for the Audio settings tab.
/// </summary>
public partial class AudioTabView : UserControl
{
    /// <summary>Wires double-tap on the grids to editing the selected row.</summary>
    public AudioTabView()
    {
        InitializeComponent();

        // The grids share one pattern: the view model is read at tap time, so a missing or
        // other-typed DataContext makes the tap do nothing.
        AudioRecordingDevices.DoubleTapped += (_, _) =>
            (DataContext as SettingsWindowViewModel)?.EditSelectedAudioRecordingDevice();
        AudioTalkDevices.DoubleTapped += (_, _) =>
            (DataContext as SettingsWindowViewModel)?.EditSelectedAudioTalkDevice();
        // Storage rows open the destination editor, not a device editor.
        AudioStorageDevices.DoubleTapped += (_, _) =>
            (DataContext as SettingsWindowViewModel)?.EditSelectedAudioDestination();
    }
}
