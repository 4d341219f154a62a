/*
 * Holds one selectable time zone's ID, display name and daylight saving support.
 */
namespace ZentaDex.Settings.Capabilities
{
    public class VigilTimeZone
    {
        public string ID { get; set; } = "";
        public string DisplayName { get; set; } = "";
        public bool SupportsDaylightSavingTime { get; set; }
    }
}
