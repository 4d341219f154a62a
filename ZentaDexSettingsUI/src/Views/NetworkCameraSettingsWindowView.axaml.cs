using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using ZentaDex.Settings.UI.ViewModels;
using Vigil.Avalonia.Controls;

namespace ZentaDex.Settings.UI.Views;

public partial class NetworkCameraSettingsWindowView : VigilWindow
{
	/// <summary>
	/// Each context menu is created once per window and kept for its lifetime, so the Init methods
	/// can fill them before any item is shown.
	/// </summary>
	private readonly ContextMenu vcaAddMenu = new ContextMenu();
	private readonly ContextMenu vcaServerAddRuleMenu = new ContextMenu();
	private readonly ContextMenu axisServerScenarioMenu = new ContextMenu();

	public NetworkCameraSettingsWindowView()
	{
		this.InitializeComponent();

		//Add event handler to EncoderSnapshot Panel
		EncoderSnapshot.PointerPressed += EncoderSnapshot_PointerPressed;

		//Add event handler to ImagingSnapshot Panel
		ImagingSnapshot.PointerPressed += ImagingSnapshot_PointerPressed;

		// These run after InitializeComponent, because the named controls they use only exist once
		// the XAML is loaded.
		InitVCAUI();
		InitVCAServerUI();
		InitAxisUI();
	}

	/// <summary>
	/// A click does nothing until DataContext is a NetworkCameraSettingsWindowViewModel; right or
	/// middle clicks are ignored too.
	/// </summary>
	private void EncoderSnapshot_PointerPressed(object sender, PointerPressedEventArgs e)
	{
		// Check if the primary (left) mouse button is pressed
		if (e.GetCurrentPoint(this).Properties.IsLeftButtonPressed && DataContext is NetworkCameraSettingsWindowViewModel viewModel)
		{
			viewModel.ShowEncoderSnapshot();
		}
	}

	private void ImagingSnapshot_PointerPressed(object sender, PointerPressedEventArgs e)
	{
		// Check if the primary (left) mouse button is pressed
		if (e.GetCurrentPoint(this).Properties.IsLeftButtonPressed && DataContext is NetworkCameraSettingsWindowViewModel viewModel)
		{
			// Both panels use the same left-button rule but open different snapshots.
			viewModel.ShowImagingSnapshot();
		}
	}
}
