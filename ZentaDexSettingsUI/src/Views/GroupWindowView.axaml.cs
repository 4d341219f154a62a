/*
 * Code-behind for a VigilWindow that loads its XAML layout, then passes the GroupName control to
 * VigilWindow.SetDefaultControl.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using Vigil.Avalonia.Controls;

namespace ZentaDex.Settings.UI.Views
{
    public partial class GroupWindowView : VigilWindow
    {
        public GroupWindowView()
        {
            this.InitializeComponent();
            // This must follow InitializeComponent, which sets the GroupName field from the
            // markup.
            VigilWindow.SetDefaultControl(this.GroupName);
        }
    }
}
