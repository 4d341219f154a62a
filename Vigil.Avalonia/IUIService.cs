using Vigil.Avalonia.ViewModels;

namespace Vigil.Avalonia;

/// <summary>
/// The view-side work a view model asks of the window that shows it (ViewModelBase.UIService).
/// </summary>
public interface IUIService
{
    Task ShowDialog(ViewModelBase viewModel);
    Task<VigilMessageBox.Result> Prompt(string message, string? caption, VigilMessageBox.Icon icon, VigilMessageBox.Buttons buttons);
    void ShowBusy(string text, Task? onCancel);
    void UpdateBusy(string text, string subText, bool progress, int min, int max, int value);
    void CloseBusy();
    void SetBusy(bool busy);
    Task<string[]> PromptFiles(string title, bool multiSelect, string ext, string extDesc);
    Task<string> PromptSaveFile(string title, string defaultName, string ext, string extDesc);
    void Close();
}
