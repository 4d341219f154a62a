using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Vigil.Avalonia.Controls;
using Vigil.Avalonia.Windows;
using ZentaDex.DataModels.Input;
using ZentaDex.DataModels.Output;
using ZentaDex.DataModels.Server;
using ZentaDex.Settings.UI.ViewModels;
using ZentaDex.Settings.UI.Windows;

namespace ZentaDex.Settings.UI.Views
{
    public partial class RelaysAlarmsTabView : UserControl
    {
        /// <summary>
        /// Code-behind for the relays and alarms settings tab; the layout comes from the matching
        /// AXAML file.
        /// </summary>
        public RelaysAlarmsTabView()
        {
            // Must run first so the controls declared in the AXAML exist before anything touches
            // them.
            InitializeComponent();
        }
    }
}
