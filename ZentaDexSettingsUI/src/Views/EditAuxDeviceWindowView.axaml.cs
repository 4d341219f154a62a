/*
 * Code-behind that loads the window's markup and makes the device combo box its default control.
 */
using Avalonia.Controls;
using Vigil.Avalonia.Controls;


namespace ZentaDex.Settings.UI.Views;

public partial class EditAuxDeviceWindowView : VigilWindow
{
    public EditAuxDeviceWindowView()
    {
        InitializeComponent();
        // Must follow InitializeComponent, which creates ComboBoxDevice from the markup.
        SetDefaultControl(ComboBoxDevice);
    }
}
