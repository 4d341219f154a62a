/*
 * Pressing Delete on the license list asks the window's view model to delete the selected license.
 */
using Avalonia.Input;
using Vigil.Avalonia.Controls;
using ZentaDex.Settings.UI.ViewModels;

namespace ZentaDex.Settings.UI.Views;

public partial class VCAServerLicensesWindowView : VigilWindow
{
    public VCAServerLicensesWindowView()
    {
        InitializeComponent();

        this.Licenses.KeyDown += (sender, e) =>
        {
            if (e.Key == Key.Delete)
                (this.DataContext as VCAServerLicensesWindowViewModel)?.DeleteSelectedLicense();
        };
    }
}
