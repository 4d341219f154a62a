/*
 * Backs the settings dialog for one video-analytics rule. The constructor clones the rule and each
 * email recipient, builds the title from the rule type name, and clears AlertSettingsAvailable
 * when the rule is marked silent on the matching external analytics device. OnAlertSettings opens
 * a nested alert-settings dialog with the recipients and the rule's alert settings. It takes back
 * both only if that dialog returns OK. OnOK and OnCancel just set the result and close.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ZentaDex.Settings.Configuration.EmailOverview;
using ZentaDex.Settings.Configuration.CameraSetup;
using ZentaDex.Settings.Configuration;
using ZentaDex.Settings.Configuration.ExternalAnalytics;

using ZentaDex.Settings.Support;
using ZentaDex.Settings.Capabilities;

using Vigil.Localization;

using Vigil.Avalonia.ViewModels;
using Vigil.Avalonia;

namespace ZentaDex.Settings.UI.ViewModels;

public class EditRuleWindowViewModel: ViewModelBase
{
    private readonly int camera;
    private readonly VigilConfigurationRoot serverSettings;
    private readonly ZentaDexCaps serverCaps;
    private readonly ZentaDexService serverService;

    public EditRuleWindowViewModel(VigilAnalyticRule rule, string ruleTypeName, int camera, List<VigilEmailRecipient> emailRecipients, VigilConfigurationRoot serverSettings, ZentaDexCaps serverCaps, ZentaDexService serverService)
    {
        Rule = rule.Clone();
        this.camera = camera;
        this.serverSettings = serverSettings;
        this.serverCaps = serverCaps;
        this.serverService = serverService;

        foreach (VigilEmailRecipient recipient in emailRecipients)
        {
            EmailRecipients.Add(recipient.Clone());
        }

        Title = VigilLocalization.GetString("IDS_VA_RULE_SETTINGS", "Rule Settings") + " - " + ruleTypeName;

        // The camera index here counts from zero while VigilCameraNumber counts from one, so
        // camera 0 matches device number 1.
        VigilAnalyticsDevice device = serverSettings.ExternalAnalytics.Devices.FirstOrDefault(d => d.VigilCameraNumber == (camera + 1));

        if (device != null)
        {
            VigilAnalyticRuleMap ruleMap = device.Rules.SingleOrDefault(r => r.VigilRuleID == rule.ID);
            // The flag stays true when no device or rule map matches; it becomes false only for a
            // mapped rule whose Silent is set.
            AlertSettingsAvailable = !(ruleMap?.Silent ?? false);
        }
    }

    public VigilAnalyticRule Rule { get; private set; }
    public List<VigilEmailRecipient> EmailRecipients { get; private set; } = new List<VigilEmailRecipient>();
    public bool AlertSettingsAvailable { get; private set; } = true;

    public string Title { get; private set; }
    public string Name => Rule.Name;

    public string Description
    {
        get => Rule.Description;
        set => Rule.Description = value;
    }

    public int SelectedDisplayOptionIndex
    {
        // The selected index is the enum's integer value, so the display options must be listed in
        // the enum's order.
        get => (int)Rule.DisplayType;
        set => Rule.DisplayType = (EnumAnalyticsDisplayType)value;
    }

    public int AlarmDwell
    {
        get => Rule.AlarmDwell;
        set => Rule.AlarmDwell = value;
    }

    public async void OnAlertSettings()
    {
        // The nested dialog receives this window's recipient list and the rule's current alert
        // settings, together with the camera and rule ID.
        AlarmAlertSettingsWindowViewModel context = new AlarmAlertSettingsWindowViewModel(AlarmAlertSettingsWindowViewModel.AlarmAlertType.VideoAnalytics, EmailRecipients, Rule.AlarmAlertSettings, 0, camera, Rule.ID, serverSettings, serverCaps, serverService);
        await ShowDialog(context);

        // On cancel, the rule keeps its earlier alert settings and the recipient list stays as it
        // was.
        if (context.OK)
        {
            this.Rule.AlarmAlertSettings = context.Settings;
            this.EmailRecipients = context.EmailRecipients;
        }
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
