/*
 * Window whose constructor only loads its layout from the paired markup.
 */
using Avalonia;
using Vigil.Avalonia.Controls;

namespace ZentaDex.Settings.UI.Views;

public partial class EmailRecipientWindowView : VigilWindow
{
    public EmailRecipientWindowView()
    {
        // Builds the controls declared in the markup.
        InitializeComponent();
    }
}
