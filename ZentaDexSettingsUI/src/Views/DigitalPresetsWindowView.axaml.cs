using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Vigil.Avalonia.Controls;
using ZentaDex.Settings.UI.ViewModels;

namespace ZentaDex.Settings.UI.Views
{
	public partial class DigitalPresetsWindowView : VigilWindow
	{
		public DigitalPresetsWindowView()
		{
			// Loads the markup that supplies DataGridPreset, so it must run before the handlers
			// below attach.
			InitializeComponent();

			// DataContext is read when the event fires, so a missing or other view model makes
			// this do nothing.
			DataGridPreset.DoubleTapped += (s, e) => (DataContext as DigitalPresetsWindowViewModel)?.EditSelectedPreset();
			DataGridPreset.KeyDown += (s, e) =>
			{
				// Only Delete acts here.
				if (e.Key == Key.Delete)
					(DataContext as DigitalPresetsWindowViewModel)?.DeleteSelectedPreset();
			};
		}
	}
}
