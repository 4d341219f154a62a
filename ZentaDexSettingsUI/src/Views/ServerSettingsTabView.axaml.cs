/*
 * Loads the tab's markup and makes a double-tap on a sequence camera item start editing the
 * selected camera through the window's view model.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Vigil.Avalonia.Controls;
using ZentaDex.Settings.UI.ViewModels;

namespace ZentaDex.Settings.UI.Views
{
    public partial class ServerSettingsTabView : UserControl
    {
        public ServerSettingsTabView()
        {
            InitializeComponent();

            // Does nothing when the DataContext is not a SettingsWindowViewModel.
            SequenceCameraItems.DoubleTapped += (s, e) =>
            {
                (DataContext as SettingsWindowViewModel)?.EditSelectedSequenceCamera();
            };
        }
    }
}
