/*
 * Implements IUIService on an Avalonia window so the view model it shows can open dialogs, message
 * boxes, a busy window and file pickers. ViewLocator builds each dialog from a view model; the
 * dialog gets that model as its DataContext and its UIService, and is awaited modally against this
 * window. The busy window is a single child kept in busyWindow: ShowBusy creates or re-targets it,
 * UpdateBusy edits it and CloseBusy forgets it.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Platform.Storage;
using Vigil.Avalonia.ViewModels;
using Vigil.Avalonia.Views;

namespace Vigil.Avalonia.Controls;

/// <summary>
/// Window of every view: it does the UI work of the view model it shows (IUIService) and tells
/// that view model when it closes.
/// </summary>
public class VigilWindow : Window, IUIService
{
    private BusyWindowView? busyWindow;

    /// <summary>
    /// Avalonia matches styles by style key, so without this override the theme's Window styles
    /// would not apply to this subclass.
    /// </summary>
    protected override Type StyleKeyOverride => typeof(Window);

    /// <summary>Gives control the focus once it is loaded.</summary>
    public static void SetDefaultControl(Control control) => control.Loaded += (s, e) => control.Focus();

    protected override void OnClosing(WindowClosingEventArgs e)
    {
        base.OnClosing(e);
        // base.OnClosing runs Closing handlers that may set Cancel, and the view model hears of
        // the close only if none did.
        if (!e.Cancel)
            (DataContext as ViewModelBase)?.RaiseClosing();
    }

    async Task IUIService.ShowDialog(ViewModelBase viewModel)
    {
        // A view model with no matching view gets a TextBlock from ViewLocator, and this cast then
        // throws InvalidCastException.
        var view = (Window)new ViewLocator().Build(viewModel)!;
        view.DataContext = viewModel;
        // UIService is null when the view is not a VigilWindow, and that dialog's view-model UI
        // calls then do nothing.
        viewModel.UIService = view as IUIService;
        await view.ShowDialog(this);
    }

    async Task<VigilMessageBox.Result> IUIService.Prompt(string message, string? caption, VigilMessageBox.Icon icon, VigilMessageBox.Buttons buttons)
    {
        var viewModel = new MessageBoxWindowViewModel(message, caption ?? Title ?? "", icon, buttons);
        var view = new MessageBoxWindowView { DataContext = viewModel };
        viewModel.UIService = view;
        await view.ShowDialog(this);
        return viewModel.Result;
    }

    void IUIService.ShowBusy(string text, Task? onCancel)
    {
        var viewModel = new BusyWindowViewModel { Text = text, CancelTask = onCancel };
        if (busyWindow != null)
        {
            // A second ShowBusy reuses the window with a fresh view model, so earlier progress
            // values and the earlier CancelTask are dropped.
            busyWindow.DataContext = viewModel;
            return;
        }
        busyWindow = new BusyWindowView { DataContext = viewModel };
        // Modal to this window while it is shown; the busy window is closed by CloseBusy.
        if (IsVisible)
            _ = busyWindow.ShowDialog(this);
        else
            busyWindow.Show();
    }

    void IUIService.UpdateBusy(string text, string subText, bool progress, int min, int max, int value)
    {
        if (busyWindow?.DataContext is not BusyWindowViewModel viewModel)
            return;
        viewModel.Text = text;
        viewModel.SubText = subText;
        viewModel.ShowProgress = progress;
        viewModel.Minimum = min;
        viewModel.Maximum = max;
        viewModel.Value = value;
        // BusyWindowViewModel's setters raise no change events, so RefreshUI() with no name
        // refreshes every property at once.
        viewModel.RefreshUI();
    }

    void IUIService.CloseBusy()
    {
        busyWindow?.Close();
        busyWindow = null;
    }

    void IUIService.SetBusy(bool busy)
    {
        IsEnabled = !busy;
        Cursor = busy ? new Cursor(StandardCursorType.Wait) : null;
    }

    async Task<string[]> IUIService.PromptFiles(string title, bool multiSelect, string ext, string extDesc)
    {
        var files = await StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
        {
            Title = title,
            AllowMultiple = multiSelect,
            FileTypeFilter = string.IsNullOrEmpty(ext) ? null : new[] { new FilePickerFileType(extDesc) { Patterns = new[] { "*." + ext } } }
        });
        // An item without a local path falls back to its URI's LocalPath. A cancelled picker
        // yields an empty array.
        return files.Select(f => f.TryGetLocalPath() ?? f.Path.LocalPath).ToArray();
    }

    async Task<string> IUIService.PromptSaveFile(string title, string defaultName, string ext, string extDesc)
    {
        var file = await StorageProvider.SaveFilePickerAsync(new FilePickerSaveOptions
        {
            Title = title,
            SuggestedFileName = defaultName,
            DefaultExtension = ext,
            FileTypeChoices = new[] { new FilePickerFileType(extDesc) { Patterns = new[] { "*." + ext } } }
        });
        return file == null ? "" : file.TryGetLocalPath() ?? file.Path.LocalPath;
    }
}
