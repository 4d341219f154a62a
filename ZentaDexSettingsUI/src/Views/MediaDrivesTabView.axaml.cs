/*
 * Routes double-taps on the video, backup and export destination lists to the view model's
 * matching edit method.
 */
using ZentaDex.Settings.UI.ViewModels;

namespace ZentaDex.Settings.UI.Views
{
    public partial class MediaDrivesTabView : global::Avalonia.Controls.UserControl
    {
        public MediaDrivesTabView()
        {
            InitializeComponent();
            // The DataContext is read when the tap happens, so a context set later still works,
            // and any context that is not a SettingsWindowViewModel makes the tap do nothing.
            VideoDestinations.DoubleTapped += (s, e) => (DataContext as SettingsWindowViewModel)?.EditSelectedVideoDestination();
            BackupDestinations.DoubleTapped += (s, e) => (DataContext as SettingsWindowViewModel)?.EditSelectedBackupDestination();
            ExportDestinations.DoubleTapped += (s, e) => (DataContext as SettingsWindowViewModel)?.EditSelectedExportDestination();
        }
    }
}
