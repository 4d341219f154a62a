/*
 * Turns gestures on the server list and the server channel list into view-model calls:
 * double-tapping edits the selected entry and Delete removes it, with the DataContext read at
 * event time so any other context makes them do nothing.
 */
using Avalonia.Controls;
using Avalonia.Input;
using ZentaDex.Settings.UI.ViewModels;

namespace ZentaDex.Settings.UI.Views;

public partial class VCACoreTabView : UserControl
{
	public VCACoreTabView()
	{
		// Must run first, since it creates the named list controls that the handlers below attach
		// to.
		InitializeComponent();
		VCAServerItems.DoubleTapped += (_, _) =>
		{
			(DataContext as SettingsWindowViewModel)?.EditSelectedVCAServer();
		};

		VCAServerItems.KeyDown += (s, e) =>
		{
			if (e.Key == Key.Delete && DataContext is SettingsWindowViewModel viewModel)
			{
				viewModel.DeleteSelectedVCAServer();
			}
		};

		VCAServerChannelItems.DoubleTapped += (_, _) =>
		{
			(DataContext as SettingsWindowViewModel)?.EditSelectedVCAServerChannel();
		};

		VCAServerChannelItems.KeyDown += (s, e) =>
		{
			if (e.Key == Key.Delete && DataContext is SettingsWindowViewModel viewModel)
			{
				viewModel.DeleteSelectedVCAServerChannel();
			}
		};
	}
}
