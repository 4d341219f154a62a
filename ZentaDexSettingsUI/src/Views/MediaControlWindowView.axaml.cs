/*
 * Loads the media control window's markup, then passes DestinationName to SetDefaultControl.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Avalonia;
using ZentaDex.Settings;
using Vigil.Avalonia.Controls;

namespace ZentaDex.Settings.UI.Views
{
    public partial class MediaControlWindowView : VigilWindow
    {
        public MediaControlWindowView()
        {
            InitializeComponent();

            // Must come after InitializeComponent, which assigns the named DestinationName field
            // from markup.
            SetDefaultControl(DestinationName);
        }
    }
}
