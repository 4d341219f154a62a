/*
 * Code-behind for a VigilWindow-derived window whose content is declared entirely in its paired
 * markup file.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using System.Reflection.Metadata;
using Vigil.Avalonia.Controls;
using Vigil.Avalonia.Views;
namespace ZentaDex.Settings.UI.Views
{
    public partial class TCPIPPortsWindowView : VigilWindow
    {
        public TCPIPPortsWindowView()
        {
            // Builds the controls declared in the paired markup; the window sets up nothing else
            // itself.
            InitializeComponent();
        }
    }
}
