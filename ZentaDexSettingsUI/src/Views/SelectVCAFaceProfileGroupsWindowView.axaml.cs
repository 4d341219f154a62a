/*
 * Window code-behind whose constructor only loads the layout declared in its paired markup file.
 */
using Avalonia.Controls;

namespace ZentaDex.Settings.UI.Views
{
    public partial class SelectVCAFaceProfileGroupsWindowView : Vigil.Avalonia.Controls.VigilWindow
    {
        public SelectVCAFaceProfileGroupsWindowView()
        {
            InitializeComponent();
        }
    }
}
