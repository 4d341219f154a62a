using System.Diagnostics.CodeAnalysis;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using ZentaDex.Settings.UI.ViewModels;

namespace ZentaDex.Settings.UI.Views;

public class VCASoundWindowView : Vigil.Avalonia.Controls.VigilWindow
{
    [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.9.0")]
    internal Avalonia.Controls.DataGrid SoundFiles;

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

    [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "11.3.9.0")]
    [ExcludeFromCodeCoverage]
    public void InitializeComponent(bool loadXaml = true, bool attachDevTools = true)
    {
        if (loadXaml)
        {
            Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
        }
        SoundFiles = this.FindNameScope()?.Find<Avalonia.Controls.DataGrid>("SoundFiles");
    }
}
