/*
 * Holds one message box's text, caption, icon and buttons, and records the answer. The Show flags
 * decide which buttons appear. Each button handler stores its Result, sets OK for OK or Yes, and
 * closes the window; the opener reads Result after its ShowDialog await returns.
 */
using static Vigil.Avalonia.VigilMessageBox;

namespace Vigil.Avalonia.ViewModels;

/// <summary>A message box: its text, caption, icon and buttons, and the button pressed.</summary>
public class MessageBoxWindowViewModel : ViewModelBase
{
    public MessageBoxWindowViewModel(string message, string caption, Icon icon, Buttons buttons)
    {
        Message = message;
        Caption = caption;
        IconKind = icon;
        ButtonSet = buttons;
        // Closing the box without a button gives the answer of its Cancel or No.
        Result = buttons switch
        {
            Buttons.OK => Result.OK,
            Buttons.YesNo => Result.No,
            _ => Result.Cancel,
        };
    }

    public string Message { get; }
    public string Caption { get; }
    public Icon IconKind { get; }
    public Buttons ButtonSet { get; }
    public Result Result { get; private set; }

    public string IconText => IconKind switch
    {
        Icon.Error => "\u2716",
        Icon.Warning => "\u26A0",
        Icon.Question => "?",
        Icon.Information => "\u2139",
        _ => "",
    };

    /// <summary>
    /// For YesNoCancel this shows Yes, No and Cancel but not OK; for OK it shows only OK.
    /// </summary>
    public bool ShowOK => ButtonSet is Buttons.OK or Buttons.OKCancel;
    public bool ShowYesNo => ButtonSet is Buttons.YesNo or Buttons.YesNoCancel;
    public bool ShowCancel => ButtonSet is Buttons.OKCancel or Buttons.YesNoCancel;

    public void OnOK() => Answer(Result.OK);
    public void OnCancel() => Answer(Result.Cancel);
    public void OnYes() => Answer(Result.Yes);
    public void OnNo() => Answer(Result.No);

    private void Answer(Result result)
    {
        // Result is set before Close so that it is in place when the opener's ShowDialog await
        // resumes.
        Result = result;
        OK = result is Result.OK or Result.Yes;
        Close();
    }
}
