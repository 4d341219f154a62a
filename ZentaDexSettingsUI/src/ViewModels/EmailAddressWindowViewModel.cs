/*
 * Holds an email address for an edit dialog. OnOK trims it, shows the trimmed text, and closes
 * with OK set only if the format check passes; otherwise it shows a warning and stays open.
 */
using Vigil.Avalonia;
using Vigil.Avalonia.ViewModels;
using Vigil.Localization;

namespace ZentaDex.Settings.UI.ViewModels;

public class EmailAddressWindowViewModel : ViewModelBase
{
    private string address;

    public EmailAddressWindowViewModel(string address) 
    { 
        this.address = address;
    }

    private bool Validate()
    {
        int atIndex = address.IndexOf('@');
        int dotIndex = address.LastIndexOf('.');

        return
            atIndex > 0 &&
            dotIndex > atIndex &&
            !address.EndsWith('.') &&
            address.IndexOf(';') < 0;
    }

    public string Address
    {
        get { return address; }
        set { address = value; }
    }

    public async void OnOK()
    {
        address = address.Trim();
        RefreshUI(nameof(Address));

        if (Validate())
        {
            OK = true;
            Close();
        }
        else
        {
            await Prompt(
                VigilLocalization.GetString("IDS_EMAILADDRESSERROR", "You have entered an invalid email address. Please try again."),
                icon: VigilMessageBox.Icon.Warning
            );
        }
    }

    public void OnCancel()
    {
        Close();
    }
}
