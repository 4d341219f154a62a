using Avalonia.Controls;
using Avalonia.Input;
using Vigil.Avalonia.Controls;

namespace ZentaDex.Settings.UI.Views
{
    /// <summary>
    /// Code behind for EditRuleWindowView.
    /// </summary>
    public partial class EditRuleWindowView : VigilWindow
    {
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        public EditRuleWindowView() => InitializeComponent();
    }
}
