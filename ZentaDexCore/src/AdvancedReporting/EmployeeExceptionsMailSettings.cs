/*
 * Loads and stores the settings of a recurring mailed report under one LocalMachine registry key,
 * and works out when the report is next due. The constructor reads each value with a default, and
 * computes the first send after now only when no stored NextSend parses. SaveSettings writes every
 * setting and then resets NextSend from the current time. After a send, IncrementNextSend steps
 * NextSend forward and UpdateLastSent stamps LastSent. Dates are written in one invariant fixed
 * format so that TryParseExact can read them back.
 */
using System.Globalization;
using Vigil.PInvoke;
using ZentaDex.Core.Utils;

namespace ZentaDex.Core.AdvancedReporting
{
    /// <summary>
    /// The employee-exceptions report schedule and recipients, kept in the registry. A new object
    /// holds the stored values; SaveSettings writes them and schedules the next send afresh.
    /// </summary>
    public class EmployeeExceptionsMailSettings
    {
        /// <summary>
        /// These numbers are what the registry holds under IntervalType, so renumbering them would
        /// misread stored settings.
        /// </summary>
        public enum EnumIntervalType
        {
            Daily = 0,
            Weekly = 1,
        }

        private const string RegistryPath = @"Software\ZENLELIX Tech\Vigil DVR\EmployeeExceptions";
        /// <summary>
        /// Used with the invariant culture for every date written here, so the stored text does not
        /// depend on the machine's locale. Fractions of a second are not kept.
        /// </summary>
        private const string DateFormat = "yyyy-MM-dd HH:mm:ss";

        public bool Enabled { get; set; }
        public List<string> Recipients { get; set; }
        /// <summary>
        /// Days or weeks per interval. ReportDays treats values below 1 as 1.
        /// </summary>
        public int IntervalValue { get; set; }
        public EnumIntervalType IntervalType { get; set; }
        public DayOfWeek IntervalDayOfWeek { get; set; }
        public TimeSpan TimeOfDay { get; set; }
        /// <summary>
        /// Set only by the constructor, SaveSettings and IncrementNextSend.
        /// </summary>
        public DateTime NextSend { get; private set; }

        /// <summary>
        /// Days the report covers: one interval.
        /// </summary>
        public int ReportDays => Math.Max(1, IntervalValue) * (IntervalType == EnumIntervalType.Weekly ? 7 : 1);

        public EmployeeExceptionsMailSettings()
        {
            Enabled = RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, RegistryPath, "Enabled", false);
            // The recipients are stored as one ';'-joined string. Empty pieces and surrounding
            // spaces are dropped, so "a; ;b " gives two recipients.
            Recipients = RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, RegistryPath, "Recipients", "")
                .Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList();
            IntervalValue = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, RegistryPath, "IntervalValue", 1);
            // The stored int is cast without a check. ReportDays and FirstSendAfter treat any
            // value other than Weekly as daily.
            IntervalType = (EnumIntervalType)RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, RegistryPath, "IntervalType", 0);
            // A missing value gives 0, which is DayOfWeek.Sunday.
            IntervalDayOfWeek = (DayOfWeek)RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, RegistryPath, "DayOfWeek", 0);
            // A missing or unparsable time gives midnight.
            TimeOfDay = TimeSpan.TryParse(RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, RegistryPath, "TimeOfDay", ""), out var time) ? time : TimeSpan.Zero;
            // This must come last, because FirstSendAfter reads IntervalType, IntervalDayOfWeek
            // and TimeOfDay, which are set above.
            NextSend = DateTime.TryParseExact(RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, RegistryPath, "NextSend", ""), DateFormat,
                CultureInfo.InvariantCulture, DateTimeStyles.None, out var next) ? next : FirstSendAfter(DateTime.Now);
        }

        public void SaveSettings()
        {
            RegistryUtil.WriteBoolValue(RegistryHive.LocalMachine, RegistryPath, "Enabled", Enabled);
            // A null list is stored as an empty string.
            RegistryUtil.WriteStringValue(RegistryHive.LocalMachine, RegistryPath, "Recipients", string.Join(";", Recipients ?? new List<string>()));
            RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, RegistryPath, "IntervalValue", IntervalValue);
            RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, RegistryPath, "IntervalType", (int)IntervalType);
            RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, RegistryPath, "DayOfWeek", (int)IntervalDayOfWeek);
            // TimeSpan.ToString() gives text such as "08:30:00", which the constructor's
            // TimeSpan.TryParse reads back.
            RegistryUtil.WriteStringValue(RegistryHive.LocalMachine, RegistryPath, "TimeOfDay", TimeOfDay.ToString());
            // The stored NextSend is discarded, so an edited schedule counts from the current
            // time.
            NextSend = FirstSendAfter(DateTime.Now);
            RegistryUtil.WriteStringValue(RegistryHive.LocalMachine, RegistryPath, "NextSend", NextSend.ToString(DateFormat, CultureInfo.InvariantCulture));
        }

        public void UpdateLastSent()
        {
            // LastSent is only written here and is never read by this class.
            RegistryUtil.WriteStringValue(RegistryHive.LocalMachine, RegistryPath, "LastSent", DateTime.Now.ToString(DateFormat, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Moves NextSend on by whole intervals until it lies in the future.
        /// </summary>
        public void IncrementNextSend()
        {
            // The do-while steps at least once, even when NextSend is already in the future. For
            // example, with a weekly interval of 2 (ReportDays 14) and a NextSend 20 days past,
            // the first step is still in the past and the second lands 8 days ahead.
            do
            {
                NextSend = NextSend.AddDays(ReportDays);
            } while (NextSend <= DateTime.Now);
            // The new NextSend is persisted so that a new object reads the same due time.
            RegistryUtil.WriteStringValue(RegistryHive.LocalMachine, RegistryPath, "NextSend", NextSend.ToString(DateFormat, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The first TimeOfDay after from, on IntervalDayOfWeek for a weekly report.
        /// </summary>
        private DateTime FirstSendAfter(DateTime from)
        {
            // Starts from the day of from, at TimeOfDay.
            DateTime next = from.Date + TimeOfDay;
            // A weekly report moves forward 0 to 6 days to the chosen weekday. From a Wednesday
            // (3) with Monday (1) chosen: (1 - 3 + 7) % 7 = 5 days.
            if (IntervalType == EnumIntervalType.Weekly)
                next = next.AddDays(((int)IntervalDayOfWeek - (int)next.DayOfWeek + 7) % 7);
            // A candidate that is not strictly after from moves on by one day, or one week for a
            // weekly report. With a daily 08:00 time and from at 09:00, the result is 08:00 the
            // next day.
            return next > from ? next : next.AddDays(IntervalType == EnumIntervalType.Weekly ? 7 : 1);
        }
    }
}
