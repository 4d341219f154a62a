/*
 * Window code-behind whose constructor only builds the control tree defined in its paired markup.
 */
using Vigil.Avalonia.Controls;
using ZentaDex.Settings.UI.ViewModels;

namespace ZentaDex.Settings.UI.Views
{
    public partial class FTPSettingsWindowView : VigilWindow
    {
        public FTPSettingsWindowView()
        {
            // Named controls from the markup stay unset until this call runs.
            InitializeComponent();
        }
    }
}
