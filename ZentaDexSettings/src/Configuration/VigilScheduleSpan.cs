/*
 * One schedule entry made of a day, start and end minutes, and a mode number.
 */
namespace ZentaDex.Settings.Configuration;

public class VigilScheduleSpan : VigilSettingsBase<VigilScheduleSpan>
{
    public int Day { get; set; }
    public int StartMinute { get; set; }
    public int EndMinute { get; set; }
    public int Mode { get; set; }
}
