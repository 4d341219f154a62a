using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Vigil.Avalonia.ViewModels;

namespace Vigil.Avalonia;

/// <summary>
/// Finds a view model's view by name in the view model's assembly: NS.ViewModels.XWindowViewModel
/// gives NS.Views.XWindowView.
/// </summary>
public class ViewLocator : IDataTemplate
{
    public Control? Build(object? data)
    {
        if (data == null)
            return null;
        var name = data.GetType().FullName!.Replace(".ViewModels.", ".Views.");
        if (name.EndsWith("ViewModel"))
            name = name[..^"Model".Length];
        var type = data.GetType().Assembly.GetType(name);
        return type != null ? (Control)Activator.CreateInstance(type)! : new TextBlock { Text = "Not Found: " + name };
    }

    public bool Match(object? data) => data is ViewModelBase;
}
