/*
 * Lists the schedule observables of one VCA channel and lets the user add, edit or delete them.
 * The list is built from a capabilities snapshot held in vcaCaps. After each successful create,
 * modify or delete, Reload fetches a new snapshot from the server and rebuilds the list from it.
 * Adding and editing go through an EditVCAScheduleWindowViewModel dialog, and deletion is refused
 * while another observable still uses the schedule as its source. OnClose passes somethingChanged
 * out as OK so the opener can tell whether to refresh.
 */
using Avalonia.Media;
using Avalonia.Threading;
using ReactiveUI;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Vigil.Avalonia.ViewModels;
using static Vigil.Avalonia.VigilMessageBox;
using Vigil.Localization;
using ZentaDex.Settings.Support;

namespace ZentaDex.Settings.UI.ViewModels;

/// <summary>
/// VCA schedules window.
/// </summary>
public class VCASchedulesWindowViewModel : ViewModelBase
{
    public VCASchedulesWindowViewModel(string ip, string user, string password, int channel, VCACapabilties vcaCaps, ZentaDexService server)
    {
        this.ip = ip;
        this.user = user;
        this.password = password;
        this.channel = channel;
        this.vcaCaps = vcaCaps;
        this.server = server;
        LoadSchedules();
    }

    public class ScheduleItem
    {
        public VCAObservable Observable { get; set; } = new VCAObservable();
        /// <summary>
        /// The value -1 stays until LoadSchedules assigns the observable's dictionary key, which is
        /// the ID sent to the modify and delete calls.
        /// </summary>
        public long ID { get; set; } = -1;
        public string Name => Observable?.name ?? "";
    }

    private readonly ObservableCollection<ScheduleItem> scheduleItems = new ObservableCollection<ScheduleItem>();
    private readonly string ip;
    private readonly string user;
    private readonly string password;
    private readonly int channel;
    private VCACapabilties vcaCaps;
    private readonly ZentaDexService server;
    private ScheduleItem? selectedScheduleItem;
    private bool somethingChanged = false;

    private void LoadSchedules()
    {
        scheduleItems.Clear();
        // Only observables whose typename is exactly "vca.observable.Schedule" are listed. Other
        // observables in the same dictionary are skipped here but stay in vcaCaps for the in-use
        // check on delete.
        foreach (long key in vcaCaps.observables.Keys)
            if (vcaCaps.observables[key].typename == "vca.observable.Schedule")
                scheduleItems.Add(new ScheduleItem { Observable = vcaCaps.observables[key], ID = key });
    }

    private async void Reload()
    {
        ShowBusy(VigilLocalization.GetString("IDS_PLEASE_WAIT", "Please Wait", false, true));
        var vcaCaps2 = await server.GetVCACapabilities(ip, user, password, channel);
        CloseBusy();
        // A failed fetch keeps the previous snapshot and list, so the window still shows the last
        // known schedules.
        if (vcaCaps2 != null)
        {
            vcaCaps = vcaCaps2;
            LoadSchedules();
        }
        else
            await Prompt(VigilLocalization.GetString("IDS_FAILED_LOAD_SCHEDULES", "Failed to load schedules."), null, Icon.Error);
    }

    public ObservableCollection<ScheduleItem> ScheduleItems => scheduleItems;

    public ScheduleItem? SelectedScheduleItem
    {
        get => selectedScheduleItem;
        set
        {
            this.RaiseAndSetIfChanged(ref selectedScheduleItem, value);
            // CanEdit is computed from the selection, so it is raised here so that bound controls
            // enable or disable with it.
            this.RefreshUI(nameof(CanEdit));
        }
    }
    public bool CanEdit => selectedScheduleItem != null;

    public void EditSelectedSchedule()
    {
        if (selectedScheduleItem != null)
            EditSchedule(selectedScheduleItem);
    }

    public async void EditSchedule(ScheduleItem? schedule)
    {
        // If schedule == null, a new schedule is to be added.
        var context = new EditVCAScheduleWindowViewModel(schedule?.Observable);
        await ShowDialog(context);
        if (context.OK)
        {
            somethingChanged = true;
            ShowBusy(VigilLocalization.GetString("IDS_SAVING_SCHEDULE", "Saving schedule", false, true));
            bool ok;
            // A null schedule means the dialog started empty and its result is created; otherwise
            // the edited observable replaces the one under schedule.ID. Creation counts as success
            // when the server returns any non-null result.
            if (schedule == null)
                ok = (await server.CreateVCAObservable(ip, user, password, channel, context.Observable)) != null;
            else
                ok = await server.ModifyVCAObservable(ip, user, password, channel, schedule.ID, context.Observable);
            CloseBusy();
            if (ok)
                Reload();
            else
                await Prompt(VigilLocalization.GetString("IDS_FAILED_SAVE_SCHEDULE", "Failed to save schedule."), null, Icon.Error);
        }
    }

    public async void DeleteSelectedSchedule()
    {
        if (selectedScheduleItem != null)
        {
            // The check uses the current snapshot. For a selected schedule with ID 7, any
            // observable whose source is 7 blocks deletion before the confirmation prompt is
            // shown.
            if (vcaCaps.observables.Values.Any(o => o.source == selectedScheduleItem.ID))
            {
                await Prompt(VigilLocalization.GetString("IDS_VCA_DELETE_SCHEDULE_IN_USE", "This schedule cannot be deleted because it is in use by one or more rules."), null, Icon.Info);
                return;
            }
            somethingChanged = true;

            var res = await Prompt(VigilLocalization.GetString("IDS_DELETE_SELECTED_SCHEDULE", "Are you sure you want to delete the selected schedule?"), null, Icon.Question, Buttons.YesNo);
            if (res == Result.Yes)
            {
                ShowBusy(VigilLocalization.GetString("IDS_DELETING_SCHEDULE", "Deleting schedule", false, true));
                bool ok = await server.DeleteVCAObservable(ip, user, password, channel, selectedScheduleItem.ID);
                CloseBusy();
                if (ok)
                    Reload();
                else
                    await Prompt(VigilLocalization.GetString("IDS_FAILED_DELETE_SCHEDULE", "Failed to delete schedule."), null, Icon.Error);
            }
        }
    }

    public void OnAdd() => EditSchedule(null);
    public void OnEdit() => EditSelectedSchedule();
    public void OnDelete() => DeleteSelectedSchedule();
    public void OnClose()
    {
        OK = somethingChanged;
        Close();
    }
}
