/*
 * Wires double-taps on the camera list to the view model, calling OpenCameraWeb when Alt is held
 * and OnOK otherwise.
 */
using Avalonia.Input;
using Vigil.Avalonia.Controls;
using ZentaDex.Settings.UI.ViewModels;

namespace ZentaDex.Settings.UI.Views
{
	public partial class DetectCamerasWindowView : VigilWindow
	{
		public DetectCamerasWindowView()
		{
			InitializeComponent(true);

			CameraList.DoubleTapped += (s, e) =>
			{
				if (DataContext is DetectCamerasWindowViewModel viewModel)
				{
					// This checks for Alt alone, so Alt plus Shift falls through to OnOK.
					if (e.KeyModifiers == KeyModifiers.Alt)
					{
						viewModel.OpenCameraWeb();
					}
					else
					{
						viewModel.OnOK();
					}
				}
			};
		}
	}
}
