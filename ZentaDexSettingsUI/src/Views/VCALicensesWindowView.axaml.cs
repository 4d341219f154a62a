/*
 * Pressing Delete in the licenses list asks the window's view model to delete the selected
 * license, if the DataContext is a VCALicensesWindowViewModel.
 */
using Avalonia.Input;
using Avalonia.Platform;
using Avalonia.VisualTree;
using Vigil.Avalonia.Controls;
using ZentaDex.Net;
using ZentaDex.Settings.UI.ViewModels;

namespace ZentaDex.Settings.UI.Views;

public partial class VCALicensesWindowView : VigilWindow
{
    public VCALicensesWindowView()
    {
        InitializeComponent();

        // Subscribed after InitializeComponent, which assigns the named Licenses control.
        this.Licenses.KeyDown += (s, e) =>
        {
            if(e.Key == Key.Delete)
            {
                (this.DataContext as ZentaDex.Settings.UI.ViewModels.VCALicensesWindowViewModel)?.DeleteSelectedLicense();
            }
        };

    }
}
