/*
 * Window code-behind whose constructor builds its layout from the paired markup file.
 */
namespace ZentaDex.Settings.UI.Views
{
    public partial class POSIgnoreFieldWindowView : Vigil.Avalonia.Controls.VigilWindow
    {
        public POSIgnoreFieldWindowView()
        {
            InitializeComponent(true);
        }
    }
}
