/*
 * Routes grid input to the window's view model: double-tapping asks it to edit the selected
 * schedule, and pressing Delete asks it to delete it.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using ZentaDex.Settings.UI.ViewModels;

namespace ZentaDex.Settings.UI.Views {
	public partial class VCASchedulesWindowView : Vigil.Avalonia.Controls.VigilWindow {
		public VCASchedulesWindowView() {
			InitializeComponent();

			// Both handlers do nothing when DataContext is not a VCASchedulesWindowViewModel,
			// because the cast yields null.
			SchedulesGrid.DoubleTapped += (s, e) => {
				(DataContext as VCASchedulesWindowViewModel)?.EditSelectedSchedule();
			};

			SchedulesGrid.KeyDown += (s, e) => {
				if (e.Key == Key.Delete) {
					(DataContext as VCASchedulesWindowViewModel)?.DeleteSelectedSchedule();
				}
			};
		}
	}
}
