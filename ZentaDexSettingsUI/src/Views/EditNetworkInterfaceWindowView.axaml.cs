/*
 * Window code-behind that only loads its markup layout when constructed.
 */
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;

using Vigil.Avalonia.Controls;

namespace ZentaDex.Settings.UI.Views;

public partial class EditNetworkInterfaceWindowView : VigilWindow
{
    public EditNetworkInterfaceWindowView()
    {
        // Creates the controls declared in the paired markup file.
        this.InitializeComponent();
    }
}
