/*
 * A window that, once shown, starts the connection test of its view model when its DataContext
 * holds one.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using System;
using Vigil.Avalonia.Controls;
using Vigil.Avalonia.Views;
using ZentaDex.Settings.UI.ViewModels;

#nullable enable
namespace ZentaDex.Settings.UI.Views
{
    public partial class VigilConnectTestConnectionWindowView : VigilWindow
    {
        public VigilConnectTestConnectionWindowView()
        {
            InitializeComponent();
        }

        protected override async void OnOpened(EventArgs e)
        {
            // The base handler runs first, so the window is already open when the test begins.
            base.OnOpened(e);
            // With a null or other DataContext, no test runs.
            if (DataContext is VigilConnectTestConnectionWindowViewModel vm)
            {
                await vm.RunTest();
            }
        }
    }
}
