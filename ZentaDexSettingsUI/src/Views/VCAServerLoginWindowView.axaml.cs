/*
 * Loads the login window's markup, then hands its Username control to SetDefaultControl.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

using Vigil.Avalonia.Controls;

namespace ZentaDex.Settings.UI.Views;

public partial class VCAServerLoginWindowView : VigilWindow
{
	public VCAServerLoginWindowView()
	{
		InitializeComponent();

		// Runs after InitializeComponent, which assigns Username.
		SetDefaultControl(Username);
	}

}
