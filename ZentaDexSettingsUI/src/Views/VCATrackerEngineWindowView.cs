/*
 * Window derived from VigilWindow whose constructor only builds its controls from the paired
 * Avalonia markup.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Input;
using Vigil.Avalonia.Controls;
using Vigil.Avalonia.Views;

namespace ZentaDex.Settings.UI.Views
{
    public partial class VCATrackerEngineWindowView : VigilWindow
    {
        public VCATrackerEngineWindowView()
        {
            // Named controls from the markup exist only after this call.
            InitializeComponent();
        }
    }
}
