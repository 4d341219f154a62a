using System.Runtime.CompilerServices;
using ReactiveUI;

namespace Vigil.Avalonia.ViewModels;

/// <summary>
/// Base of every view model. All UI work (dialogs, prompts, busy window, file pickers, closing)
/// goes through UIService, the window that shows this view model.
/// </summary>
public class ViewModelBase : ReactiveObject
{
    public IUIService? UIService { get; set; }

    /// <summary>Set by a dialog's view model when it closes with OK; read by the opener.</summary>
    public bool OK { get; set; }

    public virtual string WindowTitle => "";

    /// <summary>Raised when the window showing this view model closes.</summary>
    public event EventHandler? Closing;

    internal void RaiseClosing() => Closing?.Invoke(this, EventArgs.Empty);

    protected TRet RaiseAndSetIfChanged<TRet>(ref TRet backingField, TRet newValue, [CallerMemberName] string? propertyName = null)
        => IReactiveObjectExtensions.RaiseAndSetIfChanged(this, ref backingField, newValue, propertyName);

    /// <summary>Raises PropertyChanged for prop, or for every property when prop is null.</summary>
    public void RefreshUI(string? prop = null) => this.RaisePropertyChanged(prop ?? "");

    /// <summary>Raises PropertyChanged for each of props, or for every property when props is null.</summary>
    public void RefreshUI(IEnumerable<string>? props)
    {
        if (props == null)
            RefreshUI();
        else
            foreach (var prop in props)
                RefreshUI(prop);
    }

    public Task<VigilMessageBox.Result> Prompt(string message, string? caption = null, VigilMessageBox.Icon icon = VigilMessageBox.Icon.Information, VigilMessageBox.Buttons buttons = VigilMessageBox.Buttons.OK)
        => UIService?.Prompt(message, caption, icon, buttons) ?? Task.FromResult(VigilMessageBox.Result.None);

    public void Close() => UIService?.Close();

    /// <summary>Shows the view of viewModel (XWindowViewModel gives XWindowView) modal to this one's window.</summary>
    public Task ShowDialog(ViewModelBase viewModel) => UIService?.ShowDialog(viewModel) ?? Task.CompletedTask;

    /// <summary>Shows the busy window; onCancel, when given, is started by its Cancel button.</summary>
    public void ShowBusy(string text, Task? onCancel = null) => UIService?.ShowBusy(text, onCancel);

    public void UpdateBusy(string text, string subText = "", bool progress = false, int min = 0, int max = 0, int value = 0)
        => UIService?.UpdateBusy(text, subText, progress, min, max, value);

    public void CloseBusy() => UIService?.CloseBusy();

    /// <summary>Marks the window busy (disabled, wait cursor) or not.</summary>
    public void SetBusy(bool busy) => UIService?.SetBusy(busy);

    /// <summary>Returns the chosen files' paths, or none when cancelled; ext without the dot.</summary>
    public Task<string[]> PromptFiles(string title, bool multiSelect, string ext = "", string extDesc = "")
        => UIService?.PromptFiles(title, multiSelect, ext, extDesc) ?? Task.FromResult(Array.Empty<string>());

    /// <summary>Returns the chosen path, or "" when cancelled.</summary>
    public Task<string> PromptSaveFile(string title, string defaultName, string ext, string extDesc)
        => UIService?.PromptSaveFile(title, defaultName, ext, extDesc) ?? Task.FromResult("");
}
