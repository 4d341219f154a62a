/*
 * Edits a weekly schedule observable by converting between its stored form, seven 48-character
 * strings where '1' marks an active half hour, and the list of 30-minute spans the view works on.
 * The constructor works on a clone, or on a new Schedule-type observable when given null, and
 * unpacks it. OnOK packs the spans back only after the name passes Validate, then closes.
 */
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

using Vigil.Avalonia;
using Vigil.Avalonia.ViewModels;
using Vigil.Localization;

using ZentaDex.Settings.Configuration;
using ZentaDex.Settings.Support;

namespace ZentaDex.Settings.UI.ViewModels;

public class EditVCAScheduleWindowViewModel : ViewModelBase
{
    public VCAObservable Observable { get; set; }
    /// <summary>
    /// LoadSchedule adds one entry here for each '1' slot, with Day from 1 to 7 and minutes counted
    /// from the start of that day's string.
    /// </summary>
    public List<VigilScheduleSpan> Schedule { get; set; } = [];
    /// <summary>
    /// True when the constructor got null; it picks the Add or the Edit title.
    /// </summary>
    private readonly bool newSchedule;

    public EditVCAScheduleWindowViewModel(VCAObservable observable)
    {
        newSchedule = observable == null;
        Observable =
            observable?.Clone() ??
            new VCAObservable
            {
                typename = "vca.observable.Schedule"
            };

        LoadSchedule();
    }

    private void LoadSchedule()
    {
        // Any list that does not hold exactly seven days, including an empty one, is replaced by a
        // blank week before it is indexed.
        if (Observable.schedule.Count != 7)
            Observable.schedule = GetEmptyVCASchedule();

        Schedule.Clear();
        for (int day = 1; day <= 7; ++day)
        {
            // Day 1 reads the last stored string (index 6) and day 2 reads the first (index 0);
            // Validate uses the same mapping to write back.
            int dayIndex = (day + 5) % 7;
            int time = 0;

            string line = Observable.schedule[dayIndex];
            for (int i = 0; i < line.Length; ++i)
            {
                if (line[i] == '1')
                {
                    Schedule.Add(
                        new VigilScheduleSpan
                        {
                            Day = day,
                            StartMinute = time,
                            EndMinute = time + 30
                        }
                    );
                }

                // Each character is one 30-minute slot, so character i starts at minute i * 30,
                // and 48 characters cover 1440 minutes.
                time += 30;
            }
        }
    }

    private static List<string> GetEmptyVCASchedule()
    {
        List<string> schedule = [];

        for (int i = 0; i < 7; ++i)
        {
            schedule.Add(new string('0', 48));
        }

        return schedule;
    }

    private async Task<bool> Validate()
    {
        Name = Name.Trim();
        if (Name.Length == 0)
        {
            await Prompt(
                VigilLocalization.GetString("IDS_ERRNONAME", "Please enter a name."),
                icon: VigilMessageBox.Icon.Warning,
                buttons: VigilMessageBox.Buttons.OK
            );

            return false;
        }

        // Starts from a blank week, so slots that no span covers any more end up '0'.
        List<string> newSchedule = GetEmptyVCASchedule();
        foreach (VigilScheduleSpan span in Schedule)
        {
            int dayIndex = (span.Day + 5) % 7;
            for (int offset = span.StartMinute; offset < span.EndMinute; offset += 30)
            {
                StringBuilder half = new(newSchedule[dayIndex]);
                // Marks every half-hour slot from the span's start: a span from minute 90 to
                // minute 150 sets characters 3 and 4.
                half[offset / 30] = '1';
                newSchedule[dayIndex] = half.ToString();
            }
        }

        Observable.schedule = newSchedule;
        return true;
    }

    public string Title
    {
        get
        {
            if (!newSchedule)
                return VigilLocalization.GetString("IDS_EDIT_SCHEDULE", "Edit Schedule");

            return VigilLocalization.GetString("IDS_ADD_SCHEDULE", "Add Schedule");
        }
    }

    public string Name
    {
        get { return Observable.name; }
        set { Observable.name = value; }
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
