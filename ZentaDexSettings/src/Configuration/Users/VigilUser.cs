namespace ZentaDex.Settings.Configuration.Users
{
    /// <summary>
    /// A user account; when PasswordHashed is set, Password holds the stored hash as hex.
    /// </summary>
    public class VigilUser : VigilSettingsBase<VigilUser>
    {
        public string Username { get; set; } = "";
        public string Password { get; set; } = "";
        public bool PasswordHashed { get; set; }
    }
}
