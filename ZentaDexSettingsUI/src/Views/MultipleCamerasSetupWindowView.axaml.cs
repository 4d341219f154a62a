/*
 * Window code-behind that derives from VigilWindow and, when constructed, loads the layout
 * declared in its paired XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.Converters;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Styling;
using Vigil.Avalonia.Views;

namespace ZentaDex.Settings.UI.Views;

public partial class MultipleCamerasSetupWindowView : Vigil.Avalonia.Controls.VigilWindow
{
	public MultipleCamerasSetupWindowView()
	{
		// Without this call the window opens with none of its markup-declared content.
		this.InitializeComponent();
	}
}
