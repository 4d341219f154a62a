/*
 * Builds the window from its markup, then makes Address its default control.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Vigil.Avalonia.Controls;

namespace ZentaDex.Settings.UI.Views;

public partial class EmailAddressWindowView : VigilWindow
{
    public EmailAddressWindowView()
    {
        InitializeComponent();
        // Runs after InitializeComponent, which assigns the Address field from the markup.
        SetDefaultControl(Address);
    }
}
