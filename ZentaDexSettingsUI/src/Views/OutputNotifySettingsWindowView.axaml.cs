/*
 * Code-behind for a VigilWindow whose layout is loaded from its paired markup on construction.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Vigil.Avalonia.Controls;

namespace ZentaDex.Settings.UI.Views
{
    public partial class OutputNotifySettingsWindowView : VigilWindow
    {
        public OutputNotifySettingsWindowView()
        {
            // Controls declared in the markup exist only after this call returns.
            InitializeComponent();
        }
    }
}
