/*
 * Edits a cloned copy of user audit settings: per-report criteria for a chosen user, group or all
 * users, plus threshold percentages and a few general options. The three mode flags choose where
 * the subject list comes from and how stored criteria are filtered. Changing the mode or the
 * selected subject rebuilds the criteria rows through LoadCriteria. Ticking a row raises Updated,
 * which Item_Updated turns into an edit dialog via EditCriteria; a confirmed dialog writes into
 * Settings.Criteria and the rows are rebuilt. The red and green bar fractions are derived from the
 * thresholds in Initialize and written back by UpdateThresholdSettings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ReactiveUI;
using Vigil.Localization;
using Vigil.Avalonia.ViewModels;
using ZentaDex.Settings.Configuration.ServerSettings;
using ZentaDex.Settings.Configuration.Users;
using ZentaDex.Settings.Support;

namespace ZentaDex.Settings.UI.ViewModels;

public class UserAuditSettingsWindowViewModel : ViewModelBase
{
    public VigilUserAuditSettings Settings { get; private set; } = default!;

    /// <summary>
    /// One row of the criteria list: a fixed report type with its label and units, optionally
    /// linked to a stored criterion. Criteria stays null for report types that have no stored entry
    /// for the current subject.
    /// </summary>
    public class UserAuditCriteriaItem
    {
        private bool enabled = false;

        public event EventHandler? Updated;

        public VigilUserAuditCriteria? Criteria { get; set; } = null;
        public int ReportID { get; set; }
        public string ReportType { get; set; } = "";
        public string Units { get; set; } = "";
        public bool Enabled
        {
            get => enabled;
            set
            {
                // Updated is raised on every assignment, including one that keeps the same value.
                enabled = value;
                Updated?.Invoke(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Rows with no linked criterion show 0 and the Day time span name.
        /// </summary>
        public int MinValue => Criteria?.CriteriaValue ?? 0;
        public string TimeSpan => Criteria?.CriteriaType.ToString() ?? EnumUserAuditCriteriaTimeSpan.Day.ToString();
    }

    private readonly ObservableCollection<UserAuditCriteriaItem> criteriaItems = [];
    private UserAuditCriteriaItem? selectedCriteriaItem = null;

    private bool userMode = true;
    private readonly VigilUsersRoot userSettings;
    private readonly ObservableCollection<string> userOrGroupItems = [];
    private string? selectedUserOrGroupItem = null;
    private bool groupMode = false;
    private bool allUsersMode = false;

    /// <summary>
    /// Fractions of the threshold bar, derived in Initialize and turned back into percentages by
    /// UpdateThresholdSettings; the middle share is 1 minus both.
    /// </summary>
    private double redPercent = 0;
    private double greenPercent = 0;

    public UserAuditSettingsWindowViewModel(VigilUserAuditSettings settings, VigilUsersRoot userSettings)
    {
        // Edits go to the object returned by settings.Clone(), exposed as Settings, while the user
        // list is only read.
        Settings = settings.Clone();
        this.userSettings = userSettings;
        Initialize();
    }

    public void Initialize()
    {
        // Loading the subject list sets SelectedUserOrGroupItem, whose setter already calls
        // LoadCriteria, so the criteria are built twice here.
        LoadUserOrGroupItems();
        LoadCriteria();

        // redSize is the middle share between red and green. With YellowThresholdPercent 40 and
        // GreenThresholdPercent 70: redSize = (100 - 40 - 30) / 100 = 0.3, greenPercent = 0.3 and
        // redPercent = 1 - 0.3 - 0.3 = 0.4, which UpdateThresholdSettings maps back to 40 and 70.
        // In red/green mode redSize is 0, so green threshold 70 gives green 0.3 and red 0.7.
        double redSize = Settings.RedGreenOnly
            ? 0
            : (100 - Settings.YellowThresholdPercent - (100 - Settings.GreenThresholdPercent)) / 100.0;
        greenPercent = (100 - Settings.GreenThresholdPercent) / 100.0;
        redPercent = 1 - redSize - greenPercent;
    }

    /// <summary>
    /// Runs when a row's Enabled is toggled. A row without a criterion gets a new one tied to the
    /// current subject, but it joins Settings.Criteria only when the edit dialog is confirmed.
    /// Enabling opens the editor with disableOnCancel set, so cancelling turns the criterion back
    /// off; unticking only clears Enabled on the criterion.
    /// </summary>
    private void Item_Updated(object? sender, EventArgs e)
    {
        if (sender is UserAuditCriteriaItem item)
        {
            // The row is selected first because EditCriteria works on SelectedCriteriaItem.
            SelectedCriteriaItem = item;

            if (item.Criteria == null)
            {
                item.Criteria = new VigilUserAuditCriteria
                {
                    ReportID = item.ReportID,
                    Username = userMode ? selectedUserOrGroupItem ?? "" : "",
                    Groupname = groupMode ? selectedUserOrGroupItem ?? "" : ""
                };
            }
            item.Criteria.Enabled = item.Enabled;

            if (item.Enabled)
            {
                EditCriteria(true);
            }
        }
    }

    /// <summary>
    /// Fills the subject list from users or groups depending on the mode; in all-users mode it
    /// stays empty. Selecting the first entry, or null for an empty list, triggers LoadCriteria
    /// through the setter.
    /// </summary>
    private void LoadUserOrGroupItems()
    {
        userOrGroupItems.Clear();
        if (userMode)
        {
            foreach (var user in userSettings.Users)
            {
                userOrGroupItems.Add(user.Username);
            }
        }
        else if (groupMode)
        {
            foreach (var groupName in userSettings.Groups)
            {
                userOrGroupItems.Add(groupName);
            }
        }
        RefreshUI(nameof(UserOrGroupItems));

        SelectedUserOrGroupItem = userOrGroupItems.Count > 0 ? userOrGroupItems[0] : null;
    }

    /// <summary>
    /// Rebuilds the rows from scratch with new objects for the nine report types, in this fixed
    /// display order, each linked to the stored criterion with the same ReportID for the current
    /// subject. With no subject outside all-users mode the list stays empty. selectedReportID
    /// reselects a row after a reload; the default 0 matches no report type, so the selection
    /// becomes null.
    /// </summary>
    private void LoadCriteria(int selectedReportID = 0)
    {
        criteriaItems.Clear();
        if (!allUsersMode && string.IsNullOrEmpty(selectedUserOrGroupItem))
        {
            return;
        }

        var reportTypes = new List<UserAuditCriteriaItem>
            {
                new()
                {
                    ReportID = 7,
                    ReportType = VigilLocalization.GetString("IDS_FOOTAGE_VIEWED", "Footage Viewed"),
                    Units = VigilLocalization.GetString("IDS_CAP_MINUTES", "Minutes"),
                },
                new()
                {
                    ReportID = 8,
                    ReportType = VigilLocalization.GetString("IDS_FRAMES_VIEWED", "Frames Viewed"),
                    Units = VigilLocalization.GetString("IDS_FRAMES", "Frames"),
                },
                new()
                {
                    ReportID = 10,
                    ReportType = VigilLocalization.GetString("IDS_POS_QUERY", "POS/ATM Query"),
                    Units = VigilLocalization.GetString("IDS_QUERIES", "Queries"),
                },
                new()
                {
                    ReportID = 9,
                    ReportType = VigilLocalization.GetString("IDS_SEARCHES_DONE", "Searches Done"),
                    Units = VigilLocalization.GetString("IDS_SEARCHES", "Searches"),
                },
                new()
                {
                    ReportID = 2,
                    ReportType = VigilLocalization.GetString("IDS_TIME_LOGGED_IN", "Time Logged in"),
                    Units = VigilLocalization.GetString("IDS_CAP_MINUTES", "Minutes"),
                },
                new()
                {
                    ReportID = 11,
                    ReportType = VigilLocalization.GetString("IDS_ACTIVE_TIME", "Active Time"),
                    Units = VigilLocalization.GetString("IDS_CAP_MINUTES", "Minutes"),
                },
                new()
                {
                    ReportID = 12,
                    ReportType = VigilLocalization.GetString("IDS_VPOS_EVENTS_FLAGGED", "POS/ATM Events Flagged"),
                    Units = VigilLocalization.GetString("IDS_EVENTS", "Events"),
                },
                new()
                {
                    ReportID = 13,
                    ReportType = VigilLocalization.GetString("IDS_PERCENT_VPOS_EVENTS_FLAGGED", "POS/ATM Events Flagged %"),
                    Units = VigilLocalization.GetString("IDS_PERCENT_CAP", "Percent"),
                },
                new()
                {
                    ReportID = 14,
                    ReportType = VigilLocalization.GetString("IDS_SHIFT_ANALYSIS_TAGS_VIEWED", "Shift Analysis Tags Viewed"),
                    Units = VigilLocalization.GetString("IDS_TAGS", "Tags"),
                }
            };

        List<VigilUserAuditCriteria> criteria;
        if (userMode)
        {
            // Matching ignores case through ToLower, so a stored name "Admin" matches the
            // selection "admin".
            criteria = Settings.Criteria.Where(c => c.Username.ToLower() == selectedUserOrGroupItem?.ToLower()).ToList();
        }
        else if (groupMode)
        {
            criteria = Settings.Criteria.Where(c => c.Groupname.ToLower() == selectedUserOrGroupItem?.ToLower()).ToList();
        }
        else
        {
            // All-users criteria are the ones with neither a username nor a group name.
            criteria = Settings.Criteria.Where(c => string.IsNullOrEmpty(c.Username) && string.IsNullOrEmpty(c.Groupname)).ToList();
        }

        foreach (var ci in reportTypes)
        {
            // If several stored criteria share a ReportID, Find takes the first.
            var item = criteria.Find(c => c.ReportID == ci.ReportID);
            if (item != null)
            {
                ci.Criteria = item;
                ci.Enabled = item.Enabled;
            }
            // Subscribed only after Enabled was copied above, so loading a stored criterion does
            // not open the edit dialog.
            ci.Updated += Item_Updated;
            criteriaItems.Add(ci);
        }

        SelectedCriteriaItem = reportTypes.Find(i => i.ReportID == selectedReportID);
    }

    /// <summary>
    /// Writes the bar fractions back as whole percentages. In red/green mode only the green
    /// threshold is written, taken from the red share: red 0.65 gives 65. Otherwise red 0.4 and
    /// green 0.25 give yellow 40 and green 75.
    /// </summary>
    private void UpdateThresholdSettings()
    {
        if (RedGreenOnly)
        {
            Settings.GreenThresholdPercent = (int)Math.Round(redPercent * 100);
            RefreshUI(nameof(GreenThresholdLabel));
        }
        else
        {
            Settings.YellowThresholdPercent = (int)Math.Round(redPercent * 100);
            Settings.GreenThresholdPercent = (int)Math.Round((1 - greenPercent) * 100);
            RefreshUI(nameof(YellowThresholdLabel));
            RefreshUI(nameof(GreenThresholdLabel));
        }
    }

    /// <summary>
    /// Opens the editor for the selected row and waits for it. On OK the row's criterion, or a new
    /// one when the row has none, is added to Settings.Criteria if absent and overwritten with the
    /// dialog's type and value and the current subject; a value of 0 leaves it disabled. The rows
    /// are then rebuilt with the same report reselected. On cancel only the tick-to-enable path
    /// resets an existing criterion.
    /// </summary>
    private async void EditCriteria(bool disableOnCancel)
    {
        if (selectedCriteriaItem != null)
        {
            var context = new EditUserAuditCriteriaWindowViewModel(
                selectedCriteriaItem.Criteria,
                selectedCriteriaItem.ReportType,
                selectedCriteriaItem.Units);
            await ShowDialog(context);
            if (context.OK)
            {

                var criteria = selectedCriteriaItem.Criteria ?? new VigilUserAuditCriteria();
                if (!Settings.Criteria.Contains(criteria))
                {
                    Settings.Criteria.Add(criteria);
                }
                // An existing criterion gets its own ID again; a new one gets 0.
                criteria.ID = selectedCriteriaItem.Criteria?.ID ?? 0;
                criteria.Enabled = context.Criteria.CriteriaValue > 0;
                criteria.ReportID = selectedCriteriaItem.ReportID;
                criteria.Username = userMode ? selectedUserOrGroupItem ?? "" : "";
                criteria.Groupname = groupMode ? selectedUserOrGroupItem ?? "" : "";
                criteria.CriteriaType = context.Criteria.CriteriaType;
                criteria.CriteriaValue = context.Criteria.CriteriaValue;
                LoadCriteria(criteria.ReportID);
            }
            else if (disableOnCancel && selectedCriteriaItem.Criteria != null)
            {
                selectedCriteriaItem.Criteria.Enabled = false;
                selectedCriteriaItem.Criteria.CriteriaValue = 0;
                LoadCriteria(selectedCriteriaItem.Criteria.ReportID);
            }
        }
    }

    /// <summary>
    /// Only a true value reloads the subject list and criteria; false just stores the flag.
    /// </summary>
    public bool UserMode
    {
        get => userMode;
        set
        {
            this.RaiseAndSetIfChanged(ref userMode, value);
            if (value)
            {
                LoadUserOrGroupItems();
                LoadCriteria();
            }
        }
    }

    public bool GroupMode
    {
        get => groupMode;
        set
        {
            this.RaiseAndSetIfChanged(ref groupMode, value);
            if (value)
            {
                LoadUserOrGroupItems();
                LoadCriteria();
            }
        }
    }

    public bool AllUsersMode
    {
        get => allUsersMode;
        set
        {
            this.RaiseAndSetIfChanged(ref allUsersMode, value);
            if (value)
            {
                // The subject list is not reloaded here; LoadCriteria skips its empty-selection
                // check in this mode.
                LoadCriteria();
            }
        }
    }

    public ObservableCollection<string> UserOrGroupItems => userOrGroupItems;

    public string? SelectedUserOrGroupItem
    {
        get => selectedUserOrGroupItem;
        set
        {
            this.RaiseAndSetIfChanged(ref selectedUserOrGroupItem, value);
            // LoadCriteria runs on every set, even when the value did not change.
            LoadCriteria();
        }
    }

    public int IdleTimeout
    {
        // Stored in milliseconds, shown in seconds; integer division drops the remainder, so 90500
        // ms shows as 90.
        get => Settings.IdleTimeout / 1000;
        set => Settings.IdleTimeout = value * 1000;
    }

    public bool CanEdit => selectedCriteriaItem != null;

    public ObservableCollection<UserAuditCriteriaItem> CriteriaItems => criteriaItems;
    public UserAuditCriteriaItem? SelectedCriteriaItem
    {
        get => selectedCriteriaItem;
        set
        {
            this.RaiseAndSetIfChanged(ref selectedCriteriaItem, value);
            RefreshUI(nameof(CanEdit));
        }
    }

    public double RedPercent
    {
        get => redPercent;
        set
        {
            this.RaiseAndSetIfChanged(ref redPercent, value);
            UpdateThresholdSettings();
        }
    }

    public double GreenPercent
    {
        get => greenPercent;
        set
        {
            this.RaiseAndSetIfChanged(ref greenPercent, value);
            UpdateThresholdSettings();
        }
    }

    public bool RedGreenOnly
    {
        get => Settings.RedGreenOnly;
        set
        {
            // The flag is stored before GreenPercent changes because UpdateThresholdSettings picks
            // its branch from it.
            Settings.RedGreenOnly = value;
            RefreshUI(nameof(RedGreenOnly));
            if (value)
            {
                // Red/green mode gives green all of the bar not used by red; otherwise the rest is
                // split evenly, so red 0.4 gives green 0.3 and a middle share of 0.3.
                GreenPercent = 1 - redPercent;
            }
            else
            {
                GreenPercent = (1 - redPercent) / 2;
            }
        }
    }

    /// <summary>
    /// The localized text carries a [XXX] placeholder that is replaced with the current percentage.
    /// </summary>
    public string YellowThresholdLabel => VigilLocalization.GetString("IDS_YELLOW_THRESHOLD_X_PERCENT", "Yellow Threshold: [XXX]%").Replace("[XXX]", Settings.YellowThresholdPercent.ToString());
    public string GreenThresholdLabel => VigilLocalization.GetString("IDS_GREEN_THRESHOLD_X_PERCENT", "Green Threshold: [XXX]%").Replace("[XXX]", Settings.GreenThresholdPercent.ToString());

    public bool ShowMonthlyPerformance
    {
        get => Settings.ShowMonthlyPerformance;
        set => Settings.ShowMonthlyPerformance = value;
    }

    public void OnEdit()
    {
        EditCriteria(false);
    }

    public void OnOK()
    {
        // OK is set before closing so the result can be told apart from OnCancel, which closes
        // without setting it.
        OK = true;
        Close();
    }

    public void OnCancel()
    {
        Close();
    }
}
