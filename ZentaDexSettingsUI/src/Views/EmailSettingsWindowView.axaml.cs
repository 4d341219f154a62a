/*
 * Wires double-taps on the To, CC and BCC recipient lists to the view model's matching edit
 * method, and registers Subject as the window's default control.
 */
using ZentaDex.Settings.UI.ViewModels;
using Avalonia.Controls;
using Avalonia.Input;
using Vigil.Avalonia.Controls;
using Avalonia.Threading;
using Avalonia;

namespace ZentaDex.Settings.UI.Views
{
    public partial class EmailSettingsWindowView : VigilWindow
    {
        public EmailSettingsWindowView()
        {
            InitializeComponent();
            // Handlers attach only after InitializeComponent creates the named lists; when
            // DataContext is null or another type, the cast yields null and the tap is ignored.
            ToRecipients.DoubleTapped += (s, e) =>
            {
                (DataContext as EmailSettingsWindowViewModel)?.EditSelectedToRecipient();
            };
            CCRecipients.DoubleTapped += (s, e) =>
            {
                (DataContext as EmailSettingsWindowViewModel)?.EditSelectedCCRecipient();
            };
            BCCRecipients.DoubleTapped += (s, e) =>
            {
                (DataContext as EmailSettingsWindowViewModel)?.EditSelectedBCCRecipient();
            };
            VigilWindow.SetDefaultControl(Subject);
        }
    }
}
