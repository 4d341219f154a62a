/*
 * Lets the user pick which active camera, or none, each numbered panel of a multiplexer grid
 * shows. Presses on panels record the panel's numeric Tag. A context menu, rebuilt from the view
 * model's active camera names each time it opens, then passes that index and the chosen name to
 * SelectCamera, so a panel press must come before the click.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.VisualTree;
using Vigil.Avalonia.Controls;
using Vigil.Localization;
using ZentaDex.Settings.UI.ViewModels;

namespace ZentaDex.Settings.UI.Views
{
	public partial class AnalogMultiplexerWindowView : VigilWindow
	{
		/// <summary>
		/// -1 means the last press had no numeric Tag. SelectCamera still receives it unchanged.
		/// </summary>
		int currentPanel = -1;

		public AnalogMultiplexerWindowView()
		{
			this.InitializeComponent();
		}

		private void Panel_PointerPressed(object? sender, PointerPressedEventArgs e)
		{
			if (sender is Panel panel)
			{
				var name = panel.Tag as string;
				if (name != null && int.TryParse(name, out var i) && this.DataContext is AnalogMultiplexerWindowViewModel viewModel)
				{
					this.currentPanel = i;
					return;
				}
			}
			// Resetting here means a click after a press on an untagged panel does not reuse an
			// earlier panel's index.
			this.currentPanel = -1;
		}

		protected override void OnDataContextChanged(EventArgs e)
		{
			base.OnDataContextChanged(e);
			if (this.DataContext is AnalogMultiplexerWindowViewModel viewModel)
			{
				var menu = new ContextMenu();
				menu.Opening += this.ContextMenu_Opening;
				this.Resources["PanelMenu"] = menu;
			}
		}

		private void ContextMenu_Opening(object? sender, CancelEventArgs e)
		{
			if (sender is ContextMenu menu)
			{
				var viewModel = this.DataContext as AnalogMultiplexerWindowViewModel;
				if (viewModel != null)
				{
					// Cancelling keeps an empty menu from showing when no cameras are active.
					if (viewModel.ActiveCameraNames.Count == 0)
						e.Cancel = true;
					else
					{
						var list = new List<object>();
						// The empty Tag makes a click pass "" to SelectCamera as the stop choice,
						// while camera items pass their name.
						var stopMenuItem = new MenuItem { Header = VigilLocalization.GetString("IDS_STOP", "Stop"), Tag = "" };
						stopMenuItem.Click += this.MenuItem_Click;
						list.Add(stopMenuItem);
						list.Add(new Separator());
						foreach (var name in viewModel.ActiveCameraNames)
						{
							var menuItem = new MenuItem { Header = name, Tag = name };
							menuItem.Click += this.MenuItem_Click;
							list.Add(menuItem);
						}
						menu.ItemsSource = list;
					}
				}
			}
		}

		private void MenuItem_Click(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
		{
			if (sender is MenuItem menuItem)
			{
				var viewModel = this.DataContext as AnalogMultiplexerWindowViewModel;
				if (viewModel != null)
					viewModel.SelectCamera(this.currentPanel, (string?)menuItem.Tag ?? "");
			}
		}

		protected override void OnOpened(EventArgs e)
		{
			base.OnOpened(e);
			// Only panels inside grids with the Multiplexer class get the handler.
			foreach (var grid in this.GetVisualDescendants().OfType<Grid>().Where(g => g.Classes.Contains("Multiplexer")))
			{
				foreach (var panel in grid.GetVisualDescendants().OfType<Panel>())
				{
					panel.PointerPressed += this.Panel_PointerPressed;
				}
			}
		}
	}
}
