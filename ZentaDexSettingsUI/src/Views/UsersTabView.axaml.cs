using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Input;
using ZentaDex.Settings.UI.ViewModels;

namespace ZentaDex.Settings.UI.Views;

[ExcludeFromCodeCoverage]
public partial class UsersTabView : UserControl
{
  public UsersTabView()
  {
    InitializeComponent();

    // Double-tapping a row opens the same editor as the Edit User button.
    UsersList.DoubleTapped += (s, e) =>
    {
      (DataContext as SettingsWindowViewModel)?.EditSelectedUser(false);
    };

    DataGridGroupPermission.SelectionChanged += (s, e) =>
    {
      // Something is messing up the horizontal scrolling. Normally, when I select
      // something in this list box, I want to see the check box, so scroll
      // over to that column.
      if (DataGridGroupPermission.SelectedItem != null)
      {
        // Columns[0] is the template column holding the permission check box, the only column;
        // scrolling to it keeps the check box visible after a selection.
        DataGridGroupPermission.ScrollIntoView(DataGridGroupPermission.SelectedItem, DataGridGroupPermission.Columns[0]);
      }
    };
  }
}
