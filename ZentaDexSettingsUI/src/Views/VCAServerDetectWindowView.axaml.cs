/*
 * Window code-behind that treats a double-tap on the server list as confirming, by calling the
 * view model's OK action.
 */
using Avalonia.Controls;
using Avalonia.Input;
using ZentaDex.Settings.UI.ViewModels;
using Vigil.Avalonia.Controls;

namespace ZentaDex.Settings.UI.Views;

public partial class VCAServerDetectWindowView : VigilWindow
{
	public VCAServerDetectWindowView()
	{
		InitializeComponent();

		// With any other DataContext, the cast yields null and the double-tap does nothing.
		VCAServerList.DoubleTapped += (_, _) =>
			(DataContext as VCAServerDetectWindowViewModel)?.OnOK();
	}
}
