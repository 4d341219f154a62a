/*
 * Window code-behind; its constructor only builds the layout from the paired markup.
 */
using Vigil.Avalonia.Controls;

namespace ZentaDex.Settings.UI.Views;

public partial class EditUserAuditCriteriaWindowView : VigilWindow
{
    public EditUserAuditCriteriaWindowView()
    {
        this.InitializeComponent();
    }
}
