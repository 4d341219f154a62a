/*
 * Code-behind for the view; the constructor loads its paired XAML markup.
 */
using Avalonia.Controls;
using Vigil.Avalonia.Controls;

namespace ZentaDex.Settings.UI.Views;

public partial class UserWindowView : VigilWindow
{
    public UserWindowView()
    {
        InitializeComponent();
    }
}
