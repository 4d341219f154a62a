/*
 * Code-behind for an Avalonia window whose layout is defined in its paired markup.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;

namespace ZentaDex.Settings.UI.Views;

public partial class VCABIASettingsWindowView : Vigil.Avalonia.Controls.VigilWindow
{
	public VCABIASettingsWindowView() : base()
	{
		// Builds the markup's controls; they don't exist before this call.
		InitializeComponent();
	}
}
