/*
 * Code-behind for a window whose layout comes from its paired XAML markup, loaded when the window
 * is constructed.
 */
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Vigil.Avalonia;
using Vigil.Avalonia.Controls;
using Vigil.Avalonia.Views;

namespace ZentaDex.Settings.UI.Views
{
    public partial class VCAServerChangeIPWindowView : VigilWindow
    {
        public VCAServerChangeIPWindowView()
        {
            // Passing true loads the XAML, so the window's controls exist once construction
            // finishes.
            InitializeComponent(true);
        }
    }
}
