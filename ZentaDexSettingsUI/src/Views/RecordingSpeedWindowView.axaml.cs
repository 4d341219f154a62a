/*
 * Window whose constructor builds its controls from the paired XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Data;
using Vigil.Avalonia.Controls;

namespace ZentaDex.Settings.UI.Views
{
    public partial class RecordingSpeedWindowView : VigilWindow
    {
        public RecordingSpeedWindowView()
        {
            // Loads the markup; named controls exist only after this call.
            InitializeComponent();
        }

    }
}
