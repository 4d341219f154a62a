/*
 * Window code-behind that loads its layout from the paired XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Vigil.Avalonia.Controls;

namespace ZentaDex.Settings.UI.Views {
public partial class OSDCaptionSettingsWindowView : VigilWindow {
	public OSDCaptionSettingsWindowView()
	{
		// Must run first, because controls defined in markup exist only after it.
		InitializeComponent();
	}
}
}
