/*
 * Backs the dialog that edits one email notification recipient: the address, the To/CC/BCC type,
 * the notification type, and the single camera, digital input, V-POS exception, V-POS event flag
 * or analytics rule that the type needs. The constructor fills every combo list from the
 * configuration root and the server capabilities, then selects the entries that match the
 * recipient. Each Selected setter writes its item's ID straight into Settings, and choosing a
 * camera reloads that camera's analytics rules. On OK, Validate resets the targets the chosen type
 * does not use to -1 and refuses to close while the required one is unset.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

using ReactiveUI;

using Vigil.Avalonia;
using Vigil.Localization;

using ZentaDex.Settings.Capabilities;
using ZentaDex.Settings.Configuration;
using ZentaDex.Settings.Configuration.EmailOverview;
using ZentaDex.Settings.Support;

namespace ZentaDex.Settings.UI.ViewModels;

public class EmailRecipientWindowViewModel : Vigil.Avalonia.ViewModels.ViewModelBase
{
    /// <summary>
    /// Pairs display text with the numeric value stored in Settings; ToString returns Name, so a
    /// combo box shows the name.
    /// </summary>
    public class ComboItem
    {
        public string Name { get; set; } = "";
        public int ID { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// The working copy that the setters edit; it starts as Clone() of the constructor argument, or
    /// as a new recipient when that argument is null.
    /// </summary>
    public VigilEmailRecipient Settings { get; private set; }

    private readonly List<string> addressItems = [];
    private string selectedAddressItem;

    private readonly List<ComboItem> recipientTypeItems = [];
    private ComboItem selectedRecipientTypeItem;

    private readonly List<ComboItem> notificationTypeItems = [];
    private ComboItem selectedNotificationTypeItem;

    private readonly List<ComboItem> cameraItems = [];
    private ComboItem selectedCameraItem;

    private readonly List<ComboItem> dioItems = [];
    private ComboItem selectedDIOItem;

    private readonly List<ComboItem> vposExceptionItems = [];
    private ComboItem selectedVPOSExceptionItem;

    private readonly List<ComboItem> vposEventFlagItems = [];
    private ComboItem selectedVPOSEventFlagItem;

    /// <summary>
    /// Unlike the other lists, this one is refilled whenever the camera changes, so it is an
    /// ObservableCollection whose instance never changes, and the view can follow its Clear and Add
    /// calls.
    /// </summary>
    private readonly ObservableCollection<ComboItem> analyticRuleItems = [];
    private ComboItem selectedAnalyticRuleItem;

    /// <summary>
    /// Supplies the address master list, the cameras with their analytic rules, and the digital I/O
    /// devices.
    /// </summary>
    private readonly VigilConfigurationRoot vigilSettings;
    /// <summary>
    /// Supplies the V-POS exception names and alarm flag names, keyed by their IDs.
    /// </summary>
    private readonly ZentaDexCaps serverCaps;

    public EmailRecipientWindowViewModel(
        VigilEmailRecipient settings,
        VigilConfigurationRoot vigilSettings,
        ZentaDexCaps caps)
    {
        Settings = settings?.Clone() ?? new();
        this.vigilSettings = vigilSettings;
        serverCaps = caps;

        // Runs after Settings is assigned, because the selection step at its end reads Settings
        // and the setters write back into it.
        SetupComboBoxItems();
    }

    private void SetupComboBoxItems()
    {
        // Addresses are offered only from the master list; a stored address that is not in the
        // list is replaced below.
        addressItems.AddRange(vigilSettings.EmailOverview.EmailMasterList);

        recipientTypeItems.Add(
            new ComboItem()
            {
                Name = VigilLocalization.GetString("IDS_EC_RECIPIENT", "To"),
                ID = (int)EnumEmailRecipientType.RECIPIENT_TYPE_TO
            }
        );
        recipientTypeItems.Add(
            new ComboItem()
            {
                Name = VigilLocalization.GetString("IDS_EC_CC_RECIPIENT", "CC"),
                ID = (int)EnumEmailRecipientType.RECIPIENT_TYPE_CC
            }
        );
        recipientTypeItems.Add(
            new ComboItem()
            {
                Name = VigilLocalization.GetString("IDS_EC_BCC_RECIPIENT", "BCC"),
                ID = (int)EnumEmailRecipientType.RECIPIENT_TYPE_BCC
            }
        );

        // The order matters: the first entry, Video Loss, is the fallback when the stored type
        // matches no item.
        notificationTypeItems.Add(
            new ComboItem
            {
                Name = VigilLocalization.GetString("IDS_VIDEO_LOSS", "Video Loss"),
                ID = (int)EnumEmailNotificationType.VP_VIDEOLOSS_NOTIFICATION
            }
        );
        notificationTypeItems.Add(
            new ComboItem
            {
                Name = VigilLocalization.GetString("IDS_MOTION_ALARM", "Video Motion Alarm"),
                ID = (int)EnumEmailNotificationType.VP_MOTION_ALARM_NOTIFICATION
            }
        );
        notificationTypeItems.Add(
            new ComboItem
            {
                Name = VigilLocalization.GetString("IDS_POSDATA", "POS/ATM Data"),
                ID = (int)EnumEmailNotificationType.VP_POS_PATTERN_NOTIFICATION
            }
        );
        notificationTypeItems.Add(
            new ComboItem
            {
                Name = VigilLocalization.GetString("IDS_DIGITAL_INPUT", "Digital Input"),
                ID = (int)EnumEmailNotificationType.VP_DIGITAL_INPUT_NOTIFICATION
            }
        );
        notificationTypeItems.Add(
            new ComboItem
            {
                Name = VigilLocalization.GetString("IDS_VPOS_EXCEPTION", "V-POS Exception"),
                ID = (int)EnumEmailNotificationType.VP_VPOS_EXCEPTION_NOTIFICATION
            }
        );
        notificationTypeItems.Add(
            new ComboItem
            {
                Name = VigilLocalization.GetString("IDS_MOTION_ANALYTICS", "Video Analytics"),
                ID = (int)EnumEmailNotificationType.VP_VIDEO_ANALYTICS_NOTIFICATION
            }
        );
        notificationTypeItems.Add(
            new ComboItem
            {
                Name = VigilLocalization.GetString("IDS_EMPLOYEE_EXCEPTIONS", "Employee Exceptions"),
                ID = (int)EnumEmailNotificationType.VP_EMPLOYEE_EXCEPTIONS
            }
        );
        notificationTypeItems.Add(
            new ComboItem
            {
                Name = VigilLocalization.GetString("IDS_VPOS_EVENT_FLAG", "V-POS Event Flag"),
                ID = (int)EnumEmailNotificationType.VP_VPOS_EVENT_FLAG
            }
        );
        notificationTypeItems.Add(
            new ComboItem
            {
                Name = VigilLocalization.GetString("IDS_SCHEDULED_STILL_SHOTS", "Scheduled Still Shots"),
                ID = (int)EnumEmailNotificationType.VP_SCHEDULED_STILL_COUNT
            }
        );

        // Cameras are listed by DisplayOrder, but each item's ID is the camera's channel, which is
        // the value Settings.Camera stores.
        foreach (var camera in vigilSettings.CameraSetup.CameraSettings.OrderBy(c => c.DisplayOrder))
        {
            cameraItems.Add(
                new ComboItem
                {
                    Name = camera.Name,
                    ID = camera.Channel
                }
            );
        }

        int dioIndex = 1;
        foreach (var device in vigilSettings.RelaysAlarms.DIODevices)
        {
            foreach (var input in device.InputNames)
            {
                // IDs run from 0 across all devices in order, while names count from 1. Two inputs
                // on the first device and one on the second give the names "1: …", "2: …" and "3:
                // …" with IDs 0, 1 and 2.
                dioItems.Add(new ComboItem() { Name = $"{dioIndex}: {input}", ID = dioIndex++ - 1 });
            }
        }

        // Items follow the dictionary's key order; each key becomes the ID and its value becomes
        // the name.
        foreach (int key in serverCaps.VPOSExceptions.Keys)
        {
            vposExceptionItems.Add(new ComboItem() { Name = serverCaps.VPOSExceptions[key], ID = key }); ;
        }

        foreach (int key in serverCaps.VPOSAlarmFlags.Keys)
        {
            vposEventFlagItems.Add(new ComboItem() { Name = serverCaps.VPOSAlarmFlags[key], ID = key }); ;
        }

        // These assignments go through the property setters, so each one also writes into
        // Settings. A stored address that is not in the master list becomes the first master-list
        // entry.
        SelectedAddressItem =
            addressItems.SingleOrDefault(x => x == Settings.Address) ??
            addressItems[0];

        // There is no fallback here, nor for the DIO, V-POS exception and event flag selections.
        // An unmatched value leaves the selection null, and the setter then stores 0 for the
        // recipient type or -1 for the others.
        SelectedRecipientTypeItem =
            recipientTypeItems.SingleOrDefault(
                x => x.ID == (int)Settings.RecipientType
            );
        SelectedNotificationTypeItem =
            notificationTypeItems.SingleOrDefault(
                x => x.ID == (int)Settings.NotificationType
            ) ??
            notificationTypeItems[0];
        // Falls back to the first camera, or to null when there are none. The setter stores the
        // channel or -1, then loads that camera's analytic rules.
        SelectedCameraItem =
            cameraItems.SingleOrDefault(
                x => x.ID == Settings.Camera
            ) ??
            (cameraItems.Count > 0
                ? cameraItems[0]
                : null);
        SelectedDIOItem =
            dioItems.SingleOrDefault(
                x => x.ID == Settings.DIOInput
            );
        SelectedVPOSExceptionItem =
            vposExceptionItems.SingleOrDefault(
                x => x.ID == Settings.VPOSException
            );
        SelectedVPOSEventFlagItem =
            vposEventFlagItems.SingleOrDefault(
                x => x.ID == Settings.VPOSAlarmFlag
            );
    }

    private void LoadAnalyticRules()
    {
        // Cleared in place rather than replaced, because AnalyticRuleItems hands this same
        // instance to the view.
        analyticRuleItems.Clear();

        if (vigilSettings.CameraSetup.CameraSettings.Count > 0)
        {
            // The selected item's ID, which is a channel number, is used as the position in
            // CameraSettings; with no camera selected, position 0 is used.
            foreach (var rule in vigilSettings.CameraSetup.CameraSettings[selectedCameraItem?.ID ?? 0].AnalyticRules)
            {
                analyticRuleItems.Add(
                    new ComboItem()
                    {
                        Name = rule.Name,
                        ID = rule.ID
                    }
                );
            }
        }

        // Keeps the stored rule only if the newly loaded camera has a rule with that ID. Otherwise
        // the selection is null and the setter sets VARule to -1, so switching cameras usually
        // drops the rule.
        SelectedAnalyticRuleItem =
            analyticRuleItems.SingleOrDefault(
                x => x.ID == Settings.VARule
            );
    }

    private async Task<bool> Validate()
    {
        // First resets to -1 every target the chosen type does not use, so a saved recipient
        // carries no camera, input or rule left over from an earlier type. This reset happens even
        // when a check below then fails.
        switch (Settings.NotificationType)
        {
            case EnumEmailNotificationType.VP_VIDEOLOSS_NOTIFICATION:
            case EnumEmailNotificationType.VP_MOTION_ALARM_NOTIFICATION:
                Settings.DIOInput = -1;
                Settings.VARule = -1;
                Settings.VPOSAlarmFlag = -1;
                Settings.VPOSException = -1;
                break;

            case EnumEmailNotificationType.VP_DIGITAL_INPUT_NOTIFICATION:
                Settings.Camera = -1;
                Settings.VARule = -1;
                Settings.VPOSAlarmFlag = -1;
                Settings.VPOSException = -1;
                break;

            case EnumEmailNotificationType.VP_VPOS_EXCEPTION_NOTIFICATION:
                Settings.Camera = -1;
                Settings.DIOInput = -1;
                Settings.VARule = -1;
                Settings.VPOSAlarmFlag = -1;
                break;

            // Video analytics keeps both Camera and VARule; video loss and motion keep only
            // Camera.
            case EnumEmailNotificationType.VP_VIDEO_ANALYTICS_NOTIFICATION:
                Settings.DIOInput = -1;
                Settings.VPOSAlarmFlag = -1;
                Settings.VPOSException = -1;
                break;

            case EnumEmailNotificationType.VP_VPOS_EVENT_FLAG:
                Settings.Camera = -1;
                Settings.DIOInput = -1;
                Settings.VARule = -1;
                Settings.VPOSException = -1;
                break;

            // POS/ATM data, employee exceptions, scheduled still shots and any other type keep no
            // target at all.
            default:
                Settings.Camera = -1;
                Settings.DIOInput = -1;
                Settings.VARule = -1;
                Settings.VPOSAlarmFlag = -1;
                Settings.VPOSException = -1;
                break;
        }

        // Each branch checks the one target its type requires, which the switch above left
        // untouched; -1 means nothing was selected.
        if (Settings.NotificationType == EnumEmailNotificationType.VP_DIGITAL_INPUT_NOTIFICATION &&
            Settings.DIOInput < 0)
        {
            await Prompt(
                VigilLocalization.GetString("IDS_DIO_INPUT_REQUIRED_FOR_EMAIL", "A Digital Input is required for this type of notification."),
                icon: VigilMessageBox.Icon.Warning
            );

            return false;
        }
        else if (Settings.NotificationType == EnumEmailNotificationType.VP_VPOS_EXCEPTION_NOTIFICATION &&
            Settings.VPOSException < 0)
        {
            await Prompt(
                VigilLocalization.GetString("IDS_VPOS_EXCEPTION_REQUIRED_FOR_EMAIL", "A V-POS Exception is required for this type of notification."),
                icon: VigilMessageBox.Icon.Warning
            );

            return false;
        }
        else if (Settings.NotificationType == EnumEmailNotificationType.VP_VIDEO_ANALYTICS_NOTIFICATION &&
            Settings.VARule < 0)
        {
            await Prompt(
                VigilLocalization.GetString("IDS_VA_RULE_REQUIRED_FOR_EMAIL", "An Analytics Rule is required for this type of notification."),
                icon: VigilMessageBox.Icon.Warning
            );

            return false;
        }
        else if (Settings.NotificationType == EnumEmailNotificationType.VP_VPOS_EVENT_FLAG &&
            Settings.VPOSAlarmFlag < 0)
        {
            await Prompt(
                VigilLocalization.GetString("IDS_VPOS_EVENT_FLAG_REQUIRED_FOR_EMAIL", "A V-POS Event Flag is required for this type of notification."),
                icon: VigilMessageBox.Icon.Warning
            );

            return false;
        }

        return true;
    }

    public List<string> AddressItems => addressItems;
    public List<ComboItem> RecipientTypeItems => recipientTypeItems;
    public List<ComboItem> NotificationTypeItems => notificationTypeItems;
    public List<ComboItem> CameraItems => cameraItems;
    public List<ComboItem> DIOItems => dioItems;
    public List<ComboItem> VPOSExceptionItems => vposExceptionItems;
    public List<ComboItem> VPOSEventFlagItems => vposEventFlagItems;
    public ObservableCollection<ComboItem> AnalyticRuleItems => analyticRuleItems;

    public string SelectedAddressItem
    {
        get { return selectedAddressItem; }
        set
        {
            // RaiseAndSetIfChanged notifies only when the value differs, but Settings is written
            // on every set, and a null selection stores an empty address.
            this.RaiseAndSetIfChanged(ref selectedAddressItem, value);
            Settings.Address = value ?? "";
        }
    }

    public ComboItem SelectedRecipientTypeItem
    {
        get { return selectedRecipientTypeItem; }
        set
        {
            this.RaiseAndSetIfChanged(ref selectedRecipientTypeItem, value);
            Settings.RecipientType = (EnumEmailRecipientType)(value?.ID ?? 0);
        }
    }

    public ComboItem SelectedNotificationTypeItem
    {
        get { return selectedNotificationTypeItem; }
        set
        {
            this.RaiseAndSetIfChanged(ref selectedNotificationTypeItem, value);
            // A null selection stores 0 cast to the enum. RefreshUI is then called with no
            // property name, because the Available properties below are computed from
            // NotificationType and raise no notification of their own.
            Settings.NotificationType = (EnumEmailNotificationType)(value?.ID ?? 0);

            RefreshUI();
        }
    }

    public ComboItem SelectedCameraItem
    {
        get { return selectedCameraItem; }
        set
        {
            this.RaiseAndSetIfChanged(ref selectedCameraItem, value);
            Settings.Camera = value?.ID ?? -1;

            // Runs after Settings.Camera is written, so the rule list is built for the camera just
            // chosen.
            LoadAnalyticRules();
        }
    }

    public ComboItem SelectedDIOItem
    {
        get { return selectedDIOItem; }
        set
        {
            this.RaiseAndSetIfChanged(ref selectedDIOItem, value);
            // -1 is the "none" value that Validate tests for; the other target setters below use
            // it the same way.
            Settings.DIOInput = value?.ID ?? -1;
        }
    }

    public ComboItem SelectedVPOSExceptionItem
    {
        get { return selectedVPOSExceptionItem; }
        set
        {
            this.RaiseAndSetIfChanged(ref selectedVPOSExceptionItem, value);
            Settings.VPOSException = value?.ID ?? -1;
        }
    }

    public ComboItem SelectedVPOSEventFlagItem
    {
        get { return selectedVPOSEventFlagItem; }
        set
        {
            this.RaiseAndSetIfChanged(ref selectedVPOSEventFlagItem, value);
            Settings.VPOSAlarmFlag = value?.ID ?? -1;
        }
    }

    public ComboItem SelectedAnalyticRuleItem
    {
        get { return selectedAnalyticRuleItem; }
        set
        {
            this.RaiseAndSetIfChanged(ref selectedAnalyticRuleItem, value);
            Settings.VARule = value?.ID ?? -1;
        }
    }

    /// <summary>
    /// These flags mirror the switch in Validate: each is true exactly for the types whose target
    /// that switch keeps.
    /// </summary>
    public bool CameraAvailable =>
        Settings.NotificationType == EnumEmailNotificationType.VP_VIDEOLOSS_NOTIFICATION ||
        Settings.NotificationType == EnumEmailNotificationType.VP_MOTION_ALARM_NOTIFICATION ||
        Settings.NotificationType == EnumEmailNotificationType.VP_VIDEO_ANALYTICS_NOTIFICATION;

    public bool DIOAvailable =>
        Settings.NotificationType == EnumEmailNotificationType.VP_DIGITAL_INPUT_NOTIFICATION;

    public bool VPOSExceptionAvailable =>
        Settings.NotificationType == EnumEmailNotificationType.VP_VPOS_EXCEPTION_NOTIFICATION;

    public bool VPOSEventFlagAvailable =>
        Settings.NotificationType == EnumEmailNotificationType.VP_VPOS_EVENT_FLAG;

    public bool AnalyticRuleAvailable =>
        Settings.NotificationType == EnumEmailNotificationType.VP_VIDEO_ANALYTICS_NOTIFICATION;

    /// <summary>
    /// Closes with OK set only when Validate succeeds; after a failed check the warning has already
    /// been shown and the window stays open.
    /// </summary>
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
