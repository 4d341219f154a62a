/*
 * Turns a double-tap on the Items, Codes or Registers control into an edit of that control's
 * selected entry on the window's view model.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Platform;
using Avalonia.Utilities;
using Avalonia.VisualTree;
using Vigil.Avalonia.Controls;
using Vigil.Avalonia.Views;
using ZentaDex.Settings.UI.ViewModels;
using ZentaDex.Settings.UI.Views;


namespace ZentaDex.Settings.UI.Views;

public partial class POSFilterWindowView : VigilWindow
{
	public POSFilterWindowView()
	{
		// Must run before the handlers below, because it creates the named controls they attach
		// to.
		InitializeComponent();

		// DataContext is read at tap time. If it is not a POSFilterWindowViewModel, the tap does
		// nothing.
		Items.DoubleTapped += (s, e) =>
		{ (DataContext as POSFilterWindowViewModel)?.EditSelectedItem(); };

		Codes.DoubleTapped += (s, e) =>
		{ (DataContext as POSFilterWindowViewModel)?.EditSelectedCode(); };

		Registers.DoubleTapped += (s, e) =>
		{ (DataContext as POSFilterWindowViewModel)?.EditSelectedRegister(); };
	}
}
