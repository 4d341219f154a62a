using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;

namespace ZentaDex.Settings.UI.Views
{
    public partial class ExternalAnalyticsWindowView : Vigil.Avalonia.Controls.VigilWindow
    {
        public ExternalAnalyticsWindowView()
        {
            InitializeComponent();

            EventTriggers.DoubleTapped += (object? s, TappedEventArgs e) =>
            {
                if (DataContext is ViewModels.ExternalAnalyticsWindowViewModel model)
                    model.EditSelectedRule();
            };
        }
    }
}
