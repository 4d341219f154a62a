namespace Vigil.Avalonia;

/// <summary>
/// The message box's icon, button set and answer. The code spells several values more than one
/// way; the spellings of one value are aliases of it.
/// </summary>
public static class VigilMessageBox
{
    public enum Icon
    {
        None = 0,
        Error = 0x10, Hand = Error, Stop = Error,
        Question = 0x20, Confirmation = Question,
        Warning = 0x30, Exclamation = Warning,
        Information = 0x40, Info = Information, Informational = Information, DialogInformation = Information,
    }

    public enum Buttons
    {
        OK = 0, Ok = OK,
        OKCancel = 1, OkCancel = OKCancel, OC = OKCancel,
        YesNoCancel = 3,
        YesNo = 4,
    }

    public enum Result
    {
        None = 0,
        OK = 1, Ok = OK,
        Cancel = 2,
        Yes = 6,
        No = 7,
    }
}
