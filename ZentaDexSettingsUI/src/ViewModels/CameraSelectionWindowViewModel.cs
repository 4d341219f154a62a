/*
 * Lets the user pick one entry by index from a list of strings the caller supplies. OnOK flags
 * acceptance and closes, so the caller should read SelectedItemIndex only when OK is set.
 */
using ReactiveUI;
using System.Collections.Generic;
using Vigil.Avalonia.ViewModels;

namespace ZentaDex.Settings.UI.ViewModels
{
	public class CameraSelectionWindowViewModel : ViewModelBase
	{
		#region Variables

		readonly List<string> items;
		int selectedItemIndex;

        #endregion

        #region Init

        public CameraSelectionWindowViewModel(List<string> items)
		{
			// Keeps the caller's list instance rather than a copy, so Items reflects any later
			// changes to it.
			this.items = items;
		}

		#endregion

		#region View Methods

		public List<string> Items => items;

		public int SelectedItemIndex
		{
			get => selectedItemIndex;
			set => this.RaiseAndSetIfChanged(ref selectedItemIndex, value);
		}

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
