/*
 * Backs the dialog that edits one user-audit criterion: a minimum value and a daily, weekly or
 * monthly time span. The constructor works on the Clone() of the criterion, or on a new one, and
 * builds the three time-span choices. Selecting a choice writes its enum value straight into
 * Criteria. OnOK only sets OK and closes, with no validation.
 */
using System.Collections.Generic;

using ReactiveUI;

using ZentaDex.Settings.Support;
using ZentaDex.Settings.Configuration.ServerSettings;

using Vigil.Localization;

using Vigil.Avalonia.ViewModels;

namespace ZentaDex.Settings.UI.ViewModels;
public class EditUserAuditCriteriaWindowViewModel: ViewModelBase
{
    public EditUserAuditCriteriaWindowViewModel(VigilUserAuditCriteria criteria, string typeName, string units)
    {
        Criteria = criteria?.Clone() ?? new VigilUserAuditCriteria();
        this.typeName = typeName;
        this.units = units;

        timeSpanItems.Add(new TimeSpanItem { Name = VigilLocalization.GetString("IDS_DAILY", "Daily"), Value = EnumUserAuditCriteriaTimeSpan.Daily });
        timeSpanItems.Add(new TimeSpanItem { Name = VigilLocalization.GetString("IDS_WEEKLY", "Weekly"), Value = EnumUserAuditCriteriaTimeSpan.Weekly });
        timeSpanItems.Add(new TimeSpanItem { Name = VigilLocalization.GetString("IDS_MONTHLY", "Monthly"), Value = EnumUserAuditCriteriaTimeSpan.Monthly });

        // An unmatched CriteriaType selects Daily in the list, but Criteria.CriteriaType itself
        // stays unchanged until an item is picked, because the field is set directly rather than
        // through the property.
        selectedTimeSpanItem = timeSpanItems.Find(c => c.Value == Criteria.CriteriaType) ?? timeSpanItems[0];
    }

    public VigilUserAuditCriteria Criteria { get; private set; }

    private readonly string typeName;
    public string TypeName => typeName;

    private readonly string units;
    public string Units => units;

    public int MinValue
    {
        get => Criteria.CriteriaValue;
        set => Criteria.CriteriaValue = value;
    }

    private readonly List<TimeSpanItem> timeSpanItems = new();
    public List<TimeSpanItem> TimeSpanItems => timeSpanItems;

    private TimeSpanItem selectedTimeSpanItem;
    public TimeSpanItem SelectedTimeSpanItem
    {
        get => selectedTimeSpanItem;
        set
        {
            this.RaiseAndSetIfChanged(ref selectedTimeSpanItem, value);

            // A null selection leaves the stored type as it was.
            if (value != null)
            {
                Criteria.CriteriaType = value.Value;
            }
        }
    }

    public class TimeSpanItem
    {
        public string Name { get; set; } = "";
        public EnumUserAuditCriteriaTimeSpan Value { get; set; }

        /// <summary>
        /// A list control that shows the item by its string therefore displays the localized name.
        /// </summary>
        public override string ToString() => Name;
    }

    public void OnOK()
    {
        OK = true;
        Close();
    }

    public void OnCancel()
    {
        Close();
    }
}
