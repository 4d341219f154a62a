/*
 * Code-behind for a window that keeps the Mask control the same size as the inner Video element of
 * Video each time that element's layout updates.
 */
#region Using Directives

using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;


using Vigil.Avalonia.Controls;
using Vigil.Avalonia.Views;

using ZentaDex.Settings.UI.ViewModels;

#endregion

namespace ZentaDex.Settings.UI.Views
{
    public partial class MotionSettingsWindowView : VigilWindow
    {
        public MotionSettingsWindowView()
        {
            // Initialize component
            InitializeComponent();

            // Attach event
            Video.Video.LayoutUpdated += (s, e) =>
            {
                // Copying Bounds on each layout pass keeps the mask matched to the video after
                // resizes, which a single copy in the constructor would miss.
                Mask.Width = Video.Video.Bounds.Width;
                Mask.Height = Video.Video.Bounds.Height;
            };
        }
    }
}
