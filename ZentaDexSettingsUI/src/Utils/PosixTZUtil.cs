/*
 * Holds a fixed list of time zone choices, each pairing the text a picker shows with the POSIX TZ
 * string sent to a camera. The list is built once, when the class is first used, and the same
 * instance is returned to every caller, so a change to one preset's properties is seen everywhere.
 */
namespace ZentaDex.Settings.UI.Utils;

/// <summary>POSIX TZ strings (as ONVIF cameras take them) for common time zones.</summary>
public static class PosixTZUtil
{
    public class TZPreset
    {
        /// <summary>
        /// Both properties start empty rather than null, so a preset whose initializer omits one
        /// still gives a string.
        /// </summary>
        public string DisplayName { get; set; } = "";
        public string PosixTZ { get; set; } = "";
        /// <summary>
        /// Lets list controls that fall back to ToString show the display name.
        /// </summary>
        public override string ToString() => DisplayName;
    }

    /// <summary>
    /// In POSIX form the offset counts hours west of UTC, so "CET-1" is UTC+01:00. "M3.2.0" names
    /// month 3, week 2, day 0: the second Sunday of March. A "/3" suffix moves that change from the
    /// default 02:00 to 03:00. Entries with no rule, such as "MST7", stay on one offset all year.
    /// </summary>
    public static List<TZPreset> TZPresets { get; } = new()
    {
        new() { DisplayName = "(UTC-10:00) Hawaii", PosixTZ = "HST10" },
        new() { DisplayName = "(UTC-09:00) Alaska", PosixTZ = "AKST9AKDT,M3.2.0,M11.1.0" },
        new() { DisplayName = "(UTC-08:00) Pacific Time (US & Canada)", PosixTZ = "PST8PDT,M3.2.0,M11.1.0" },
        new() { DisplayName = "(UTC-07:00) Arizona", PosixTZ = "MST7" },
        new() { DisplayName = "(UTC-07:00) Mountain Time (US & Canada)", PosixTZ = "MST7MDT,M3.2.0,M11.1.0" },
        new() { DisplayName = "(UTC-06:00) Central Time (US & Canada)", PosixTZ = "CST6CDT,M3.2.0,M11.1.0" },
        new() { DisplayName = "(UTC-05:00) Eastern Time (US & Canada)", PosixTZ = "EST5EDT,M3.2.0,M11.1.0" },
        new() { DisplayName = "(UTC-04:00) Atlantic Time (Canada)", PosixTZ = "AST4ADT,M3.2.0,M11.1.0" },
        new() { DisplayName = "(UTC-03:30) Newfoundland", PosixTZ = "NST3:30NDT,M3.2.0,M11.1.0" },
        new() { DisplayName = "(UTC-03:00) Buenos Aires", PosixTZ = "<-03>3" },
        new() { DisplayName = "(UTC) Coordinated Universal Time", PosixTZ = "UTC0" },
        new() { DisplayName = "(UTC+00:00) Dublin, Lisbon, London", PosixTZ = "GMT0BST,M3.5.0/1,M10.5.0" },
        new() { DisplayName = "(UTC+01:00) Amsterdam, Berlin, Madrid, Paris, Rome", PosixTZ = "CET-1CEST,M3.5.0,M10.5.0/3" },
        new() { DisplayName = "(UTC+02:00) Athens, Helsinki, Kyiv", PosixTZ = "EET-2EEST,M3.5.0/3,M10.5.0/4" },
        new() { DisplayName = "(UTC+03:00) Moscow", PosixTZ = "MSK-3" },
        new() { DisplayName = "(UTC+04:00) Dubai", PosixTZ = "<+04>-4" },
        new() { DisplayName = "(UTC+05:30) India", PosixTZ = "IST-5:30" },
        new() { DisplayName = "(UTC+07:00) Bangkok, Jakarta", PosixTZ = "<+07>-7" },
        new() { DisplayName = "(UTC+08:00) Beijing, Singapore, Perth", PosixTZ = "<+08>-8" },
        new() { DisplayName = "(UTC+09:00) Tokyo, Seoul", PosixTZ = "JST-9" },
        new() { DisplayName = "(UTC+10:00) Sydney, Melbourne", PosixTZ = "AEST-10AEDT,M10.1.0,M4.1.0/3" },
        new() { DisplayName = "(UTC+12:00) Auckland", PosixTZ = "NZST-12NZDT,M9.5.0,M4.1.0/3" },
    };
}
