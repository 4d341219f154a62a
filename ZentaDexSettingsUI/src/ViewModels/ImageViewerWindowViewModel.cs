/*
 * Holds the raw bytes of one image, fixed at construction, for a viewer to display.
 */
using Vigil.Avalonia.ViewModels;

namespace ZentaDex.Settings.UI.ViewModels
{
    public class ImageViewerWindowViewModel : ViewModelBase
    {
        public byte[] ImageBytes { get; private set; }

        public ImageViewerWindowViewModel(byte[] imageBytes)
        {
            ImageBytes = imageBytes;
        }
    }
}
