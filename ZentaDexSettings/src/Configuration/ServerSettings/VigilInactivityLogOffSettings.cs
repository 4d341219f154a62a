/*
 * Holds an inactivity log-off timeout and optional credentials for logging back on; the class
 * passes itself as VigilSettingsBase's type argument.
 */
namespace ZentaDex.Settings.Configuration.ServerSettings
{
    public class VigilInactivityLogOffSettings : VigilSettingsBase<VigilInactivityLogOffSettings>
    {
        public int Timeout { get; set; }
        public bool RelogonEnabled { get; set; } = false;
        public string RelogonUsername { get; set; } = "";
        public string RelogonPassword { get; set; } = "";
    }
}
