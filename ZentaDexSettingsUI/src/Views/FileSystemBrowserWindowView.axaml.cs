/*
 * Code-behind for a file browser window that forwards grid gestures to its view model: double-tap
 * opens, Delete deletes and Backspace goes up a folder. Typed characters build a case-insensitive
 * prefix search that selects and scrolls to the first matching item.
 */
using Avalonia.Controls;
using Avalonia.Input;
using System;
using System.Linq;
using ZentaDex.Settings.UI.ViewModels;

namespace ZentaDex.Settings.UI.Views
{
	public partial class FileSystemBrowserWindowView : Vigil.Avalonia.Controls.VigilWindow
	{
		private DateTime lastTextInput = DateTime.UtcNow;
		private string search = "";
		private FileSystemBrowserWindowViewModel context;

		public FileSystemBrowserWindowView()
		{
			InitializeComponent();
			SetDefaultControl(FileItems);
		}

		protected override void OnDataContextChanged(EventArgs e)
		{
			base.OnDataContextChanged(e);
			// When the data context is of another type, this is null and no handlers are wired.
			context = DataContext as FileSystemBrowserWindowViewModel;
			if (context != null)
			{
				FileItems.DoubleTapped += (s, a) => context.OpenSelectedItem();
				FileItems.KeyDown += FileItems_KeyDown;
				FileItems.TextInput += FileItems_TextInput;
				FileItems.Focusable = true;
			}
		}

		private void FileItems_TextInput(object sender, Avalonia.Input.TextInputEventArgs e)
		{
			if(e.Text == null || context == null)
			{
				return;
			}
			// A pause of two seconds or more starts a new prefix, so typing "d" then "o" quickly
			// searches "do".
			if(DateTime.UtcNow - lastTextInput >= TimeSpan.FromSeconds(2))
			{
				search = "";
			}
			search += e.Text.ToLower();

			var match = context.FileItems.FirstOrDefault(f => f.Name.ToLower().StartsWith(search));
			if(match != null)
			{
				context.SelectedFileItem = match;
				FileItems.ScrollIntoView(match, FileItems.Columns[0]);
			}
			// This is updated even when nothing matches, so the two-second window counts from the
			// last keystroke.
			lastTextInput = DateTime.UtcNow;
		}

		private void FileItems_KeyDown(object? sender, KeyEventArgs e)
		{
			if (e.Key == Key.Delete)
			{
				context?.DeleteSelectedItem();
			}
			else if(e.Key == Key.Back)
			{
				context?.OnFolderUp();
			}
		}
	}
}
