/*
 * Holds the username and password typed into a login dialog. OnOK sets OK before closing, so the
 * caller can tell acceptance from cancel before reading the fields.
 */
using Vigil.Avalonia.ViewModels;

namespace ZentaDex.Settings.UI.ViewModels
{
	public class CameraLoginWindowViewModel : ViewModelBase
	{
		#region View Methods

		public string Title { get; set; } = "Camera Login";
		public string Username { get; set; } = "";
		public string Password { get; set; } = "";

		#endregion

		#region Commands

		public void OnOK()
		{
			OK = true;
			Close();
		}

		public void OnCancel()
		{
			Close();
		}

		#endregion
	}
}
