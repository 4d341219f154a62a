/*
 * Routes double-taps on the two email lists to the edit commands of the view model held in
 * DataContext.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using ZentaDex.Settings.UI.ViewModels;

namespace ZentaDex.Settings.UI.Views
{
    public partial class EmailOverviewTabView : UserControl
    {
        public EmailOverviewTabView()
        {
            // Must run first, since it creates the named list controls used below.
            InitializeComponent();
			
            EmailMasterList.DoubleTapped += (s, e) =>
            {
                // DataContext is read at tap time, so a later-assigned view model is used; any
                // other type makes the tap do nothing.
                var vm = DataContext as SettingsWindowViewModel;
                vm?.EditSelectedEmailMasterListItem();
            };

			EmailRecipientList.DoubleTapped += (s, e) =>
            {
                var vm = DataContext as SettingsWindowViewModel;
                vm?.EditSelectedEmailRecipientItem();
            };
        }

	}
}
