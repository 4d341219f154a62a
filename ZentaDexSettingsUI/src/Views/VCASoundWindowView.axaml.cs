using System.Diagnostics.CodeAnalysis;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using ZentaDex.Settings.UI.ViewModels;

namespace ZentaDex.Settings.UI.Views;

public partial class VCASoundWindowView : Vigil.Avalonia.Controls.VigilWindow
{
    public VCASoundWindowView()
    {
        InitializeComponent();
        SoundFiles.KeyDown += (s, e) =>
        {
            if (e.Key == Key.Delete)
            {
                var vm = DataContext as VCASoundWindowViewModel;
                if (vm != null)
                {
                    vm.DeleteFile();
                }
            }
        };
        SoundFiles.DoubleTapped += (s, e) =>
        {
            var vm = DataContext as VCASoundWindowViewModel;
            if (vm != null)
            {
                vm.PlayFileLocal();
            }
        };
    }
}
