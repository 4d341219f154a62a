using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Vigil.Avalonia.Controls;

namespace ZentaDex.Settings.UI.Views;

/// <summary>
/// This window makes Arecont camera setting settings
/// </summary>
public partial class ArecontSettingsWindowView : VigilWindow
{
	/// <summary>
	/// Layout and bindings come from the XAML; all values bind by reflection to the DataContext.
	/// </summary>
	public ArecontSettingsWindowView()
	{
		// Must run first so named controls and bindings exist.
		InitializeComponent();
	}
}
