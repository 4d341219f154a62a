using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Vigil.Avalonia.Controls;

namespace ZentaDex.Settings.UI.Views
{
    public partial class EditKeyboardDeviceWindowView : VigilWindow
    {
        public EditKeyboardDeviceWindowView()
        {
            // Builds the controls declared in the paired axaml markup; without this call the
            // window opens empty.
            InitializeComponent();
        }
    }
}
