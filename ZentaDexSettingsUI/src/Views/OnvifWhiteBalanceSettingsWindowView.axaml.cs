namespace ZentaDex.Settings.UI.Views
{
    using Avalonia.Input;
    using Avalonia.Markup.Xaml;
    using Vigil.Avalonia.Controls;

    /// <summary>
    /// Provides a form to set white balance settings.
    /// </summary>
    public partial class OnvifWhiteBalanceSettingsWindowView : VigilWindow
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OnvifWhiteBalanceSettingsWindowView" /> class.
        /// </summary>
        public OnvifWhiteBalanceSettingsWindowView()
        {
            this.InitializeComponent();
            // Escape is caught on the window itself, so it closes the dialog whichever field has
            // focus; nothing here passes the field values on, so they are only confirmed through
            // the OK button's command.
            this.KeyDown += this.OnvifWhiteBalanceSettingsWindowView_KeyDown;
        }

        private void OnvifWhiteBalanceSettingsWindowView_KeyDown(
            object? sender,
            KeyEventArgs e)
        {
            // Any other key is ignored here and reaches the focused control unchanged.
            if (e.Key is Key.Escape)
            {
                this.Close();
            }
        }
    }
}
