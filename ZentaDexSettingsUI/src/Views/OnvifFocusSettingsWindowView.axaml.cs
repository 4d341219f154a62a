/*
 * A settings window that loads its markup, then subscribes to its own key presses so that pressing
 * Escape closes it.
 */
using Avalonia.Controls;
using Avalonia.Input;

namespace ZentaDex.Settings.UI.Views
{
    public partial class OnvifFocusSettingsWindowView : Vigil.Avalonia.Controls.VigilWindow
    {
        public OnvifFocusSettingsWindowView()
        {
            InitializeComponent();
            KeyDown += OnvifFocusSettingsWindowView_KeyDown;
        }

        private void OnvifFocusSettingsWindowView_KeyDown(object? sender, KeyEventArgs e)
        {
            // Other keys pass through unchanged, and e.Handled is never set.
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }
    }
}
