using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Vigil.Avalonia.Controls;

namespace ZentaDex.Settings.UI.Views;

public partial class ScheduledStillShotsWindowView:VigilWindow
{
    public ScheduledStillShotsWindowView()
    {
        this.InitializeComponent();
    }
}
