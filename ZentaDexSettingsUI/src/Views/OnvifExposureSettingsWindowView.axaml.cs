/*
 * A window that loads its markup and closes itself when Escape is pressed.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Vigil.Avalonia.Controls;

namespace ZentaDex.Settings.UI.Views
{
    public partial class OnvifExposureSettingsWindowView : VigilWindow
    {
        public OnvifExposureSettingsWindowView()
        {
            InitializeComponent();

            // Hooked up once in the constructor, so Escape closes the window while it is open.
            this.KeyDown += OnvifExposureSettingsWindowView_KeyDown;
        }

        private void OnvifExposureSettingsWindowView_KeyDown(object? sender, KeyEventArgs e)
        {
            // Other keys are ignored here.
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }
    }
}
