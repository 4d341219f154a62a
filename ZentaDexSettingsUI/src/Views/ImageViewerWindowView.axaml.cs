/*
 * Limits the image viewer window to the primary screen's usable area and closes it when Escape is
 * pressed.
 */
using Avalonia.Input;
using Avalonia;
using Avalonia.Controls;
using System;
using Avalonia.Markup.Xaml;

namespace ZentaDex.Settings.UI.Views;

public partial class ImageViewerWindowView : Vigil.Avalonia.Controls.VigilWindow
{
	public ImageViewerWindowView()
	{
		InitializeComponent();
		if (Screens.Primary != null)
		{
			// Working area is in physical pixels, so dividing by scaling gives window units; for
			// example, 3840 at scale 2 allows 1920.
			MaxWidth = Screens.Primary.WorkingArea.Width / Screens.Primary.Scaling;
			// The floor of 100 keeps the height positive on very short screens.
			MaxHeight = Math.Max(100, Screens.Primary.WorkingArea.Height / Screens.Primary.Scaling - 50); // -50 makes the header bar and footer visible.
		}
		KeyDown += ImageViewerWindowView_KeyDown;
	}

	private void ImageViewerWindowView_KeyDown(object? sender, KeyEventArgs e)
	{
		if (e.Key == Key.Escape)
		{
			Close();
		}
	}
}
