/*
 * Code-behind for a window whose layout comes from its paired XAML markup.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace ZentaDex.Settings.UI.Views
{
    public partial class POSPriorityCameraSettingsWindowView : Vigil.Avalonia.Controls.VigilWindow
    {
        /// <summary>
        /// InitializeComponent loads that markup; without it the window has no content.
        /// </summary>
        public POSPriorityCameraSettingsWindowView() => InitializeComponent();
    }
}
