namespace Vigil.Avalonia.ViewModels;

/// <summary>The busy window's text, optional progress and optional Cancel.</summary>
public class BusyWindowViewModel : ViewModelBase
{
    public string Text { get; set; } = "";
    public string SubText { get; set; } = "";
    public bool ShowProgress { get; set; }
    public int Minimum { get; set; }
    public int Maximum { get; set; }
    public int Value { get; set; }

    /// <summary>Started by Cancel; the busy window stays until the caller closes it.</summary>
    public Task? CancelTask { get; set; }
    public bool CanCancel => CancelTask?.Status == TaskStatus.Created;

    public void OnCancel()
    {
        if (CanCancel)
            CancelTask!.Start();
        RefreshUI(nameof(CanCancel));
    }
}
