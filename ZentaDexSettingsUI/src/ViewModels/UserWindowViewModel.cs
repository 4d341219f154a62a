/*
 * Backs the add-user, edit-user and update-password dialog. It edits a clone of the given user, or
 * a new user when none is passed, and a null user also means the dialog is adding rather than
 * editing. The group is chosen by index into a list that starts with a None entry, and a change
 * that would leave no administrator is refused. OnOK runs Validate, which may show prompts, and
 * sets OK and closes only when every check passes.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Vigil.Avalonia;
using Vigil.Avalonia.ViewModels;
using Vigil.Localization;
using ZentaDex.Settings.Configuration.Users;
using ZentaDex.Settings.Support;

namespace ZentaDex.Settings.UI.ViewModels;

public class UserWindowViewModel : ViewModelBase
{
    private readonly VigilUsersRoot usersSettings;
    private readonly bool editing;
    private readonly bool canEditGroup;
    private readonly bool canEditUser;
    private bool requireComplexPassword;

    public VigilUser User { get; private set; }
    public string UserGroup { get; private set; }
    public bool UpdatePasswordOnly { get; private set; }

    public UserWindowViewModel(VigilUser user, string userGroup, VigilUsersRoot usersSettings, bool canEditGroup, bool canEditUser, bool updatePasswordOnly, bool requireComplexPassword)
    {
        User = user?.Clone() ?? new VigilUser();
        UserGroup = userGroup;
        this.usersSettings = usersSettings;
        // Group editing is off in password-only mode, whatever canEditGroup says.
        this.canEditGroup = canEditGroup && !updatePasswordOnly;
        this.canEditUser = canEditUser;
        UpdatePasswordOnly = updatePasswordOnly;
        this.requireComplexPassword = requireComplexPassword;
        // Decided from the original argument, not the clone, so a null user means adding.
        editing = user != null;
    }

    /// <summary>
    /// Checks run in order and stop at the first failure after showing its prompt: name present,
    /// then for a newly typed password the complexity or non-blank rule and the confirmation match,
    /// then for a new user with no group an OK/Cancel question.
    /// </summary>
    private async Task<bool> Validate()
    {
        // Trimming through the property updates User.Username, and the refresh shows the trimmed
        // text.
        Username = Username.Trim();
        RefreshUI(nameof(Username));

        if (string.IsNullOrEmpty(User.Username))
        {
            await Prompt(VigilLocalization.GetString("IDS_ERRNONAME", "Please enter a name."));
            return false;
        }

        // A password still marked as hashed was not retyped, so it is not checked; the Password
        // and ConfirmPassword setters clear the flag.
        if (!User.PasswordHashed)
        {
            if (requireComplexPassword)
            {
                if (!ValidateStrongPassword(Password))
                {
                    string errorMessage = VigilLocalization.GetString("IDS_STRONG_PASSWORD_WARNING", 
                        "Your password does not meet complexity requirements. Passwords must be 8-45 characters long and contain at least two of the following character types: lower case letters, upper case letters, numbers, symbols.");
                    await Prompt(errorMessage);
                    return false;
                }
            }
            else if (Password.Length == 0)
            {
                string errorMessage = VigilLocalization.GetString("IDS_BLANKPASSWORD", "Blank passwords are not allowed. Please enter a password and try again.");
                await Prompt(errorMessage);
                return false;
            }

            if (Password != ConfirmPassword)
            {
                string errorMessage = VigilLocalization.GetString("IDS_CONFIRM_PWD_ERR", "Please ensure that you have entered the same password in the 'Confirm Password' box.");
                await Prompt(errorMessage);
                return false;
            }
        }

        if (!editing && string.IsNullOrEmpty(UserGroup))
        {
            string errorMessage = VigilLocalization.GetString("IDS_NEW_USER_NO_GROUP_PROMPT", "This user has not been assigned to a group and will have no permissions. Continue?");
            if (await Prompt(errorMessage, icon: VigilMessageBox.Icon.Question, buttons: VigilMessageBox.Buttons.OKCancel) == VigilMessageBox.Result.Cancel)
            {
                return false;
            }
        }

        return true;
    }
    
    private static bool ValidateStrongPassword(string password)
    {
        // Password requirements: 8-45 characters, 2 of 4 character types
        // Types: lower case, upper case, numbers, symbols
        
        if (password.Length < 8 || password.Length > 45)
        {
            return false;
        }
        
        bool hasNumber = false;
        bool hasLower = false;
        bool hasUpper = false;
        bool hasSymbol = false;
        
        // Classes are tested by ASCII ranges: every other character, including spaces and accented
        // letters, counts as a symbol. "abcdefgh" has one class and fails, "abcdefg1" has two and
        // passes.
        foreach (char c in password)
        {
            if (c >= '0' && c <= '9')
            {
                hasNumber = true;
            }
            else if (c >= 'a' && c <= 'z')
            {
                hasLower = true;
            }
            else if (c >= 'A' && c <= 'Z')
            {
                hasUpper = true;
            }
            else
            {
                hasSymbol = true;
            }
        }
        
        int typeCount = (hasNumber ? 1 : 0) + (hasLower ? 1 : 0) + (hasUpper ? 1 : 0) + (hasSymbol ? 1 : 0);
        return typeCount > 1;
    }

    /// <summary>
    /// async void, so callers start the prompt without waiting for it.
    /// </summary>
    private async void ShowNeedAdminError()
    {
        string errorMessage = VigilLocalization.GetString("IDS_CANTDELETELASTADMIN", "You must have at least one user who belongs to the Administrators group.");
        await Prompt(errorMessage);
    }

    public string WindowTitle => UpdatePasswordOnly 
        ? VigilLocalization.GetString("IDS_UPDATE_PASSWORD", "Update Password")
        : editing ? VigilLocalization.GetString("IDS_EDITUSER", "Edit Selected User")
        : VigilLocalization.GetString("IDS_ADDUSER", "Add New User");

    public List<string> GroupItems
    {
        get
        {
            // Index 0 is the None entry, so group i in usersSettings.Groups sits at index i + 1.
            List<string> groupItems = ["<" + VigilLocalization.GetString("IDS_NONE", "None") + ">"];
            groupItems.AddRange(usersSettings.Groups);
            return groupItems;
        }
    }

    public int SelectedGroupIndex
    {
        // A group not in the list gives IndexOf -1, which maps to 0, the None entry.
        get => usersSettings.Groups.IndexOf(UserGroup) + 1;
        set
        {
            // When editing the only administrator, any choice other than the Administrators group
            // is refused: the refresh makes the view read back the unchanged index, and an error
            // is shown.
            if (editing && usersSettings.IsAdministrator(Username) && usersSettings.AdministratorCount == 1)
            {
                if (value < 1 || usersSettings.Groups[value - 1] != "Administrators")
                {
                    RefreshUI(nameof(SelectedGroupIndex));
                    ShowNeedAdminError();
                    return;
                }
            }
            // Index 0 clears the group to an empty string.
            UserGroup = value > 0 ? usersSettings.Groups[value - 1] : "";
        }
    }

    public bool CanEditGroup => canEditGroup;

    public string Username
    {
        get => User.Username;
        set => User.Username = value;
    }

    public bool CanEditUser => canEditUser;

    public string Password
    {
        // A hashed password shows as empty so the stored value never reaches the text box; typing
        // replaces it and marks it as plain text for Validate.
        get => User.PasswordHashed ? "" : User.Password;
        set
        {
            User.Password = value;
            User.PasswordHashed = false;
        }
    }

    private string confirmPassword = "";
    public string ConfirmPassword
    {
        get => User.PasswordHashed ? "" : confirmPassword;
        set
        {
            confirmPassword = value;
            User.PasswordHashed = false;
        }
    }

    public async void OnOK()
    {
        if (await Validate())
        {
            OK = true;
            Close();
        }
    }

    public void OnCancel()
    {
        Close();
    }
}
