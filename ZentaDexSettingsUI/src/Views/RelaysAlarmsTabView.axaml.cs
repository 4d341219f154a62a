/*
 * Code-behind for a user control whose constructor only loads its XAML-defined layout.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Vigil.Avalonia.Controls;
using ZentaDex.Settings.UI.ViewModels;

namespace ZentaDex.Settings.UI.Views
{
    public partial class RelaysAlarmsTabView : UserControl
    {
        public RelaysAlarmsTabView()
        {
            // Builds the control tree from the paired markup file.
            InitializeComponent();
        }
    }
}
