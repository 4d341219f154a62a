/*
 * Drives the settings window and its dialogs headlessly, changing real controls and checking which
 * other controls become enabled or visible. Each test opens a fresh window through
 * SettingsWindow.Open on the shared fixture, optionally editing the loaded settings first. It then
 * switches tabs, changes a control and pumps the dispatcher so bindings settle, asserts, and
 * closes the window. Toggle is the common step: it flips a checkbox away from its starting state
 * and back, checking every gated control in both states. Dialogs are opened and confirmed through
 * the window helper, so what they add reaches the main view model and its other tabs.
 */
using Xunit;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using ZentaDex.Settings.Capabilities;
using ZentaDex.Settings.Configuration.MediaDrives;
using ZentaDex.Settings.Configuration.RelaysAlarms;
using ZentaDex.Settings.Support;
using ZentaDex.Settings.UI.ViewModels;
using SettingsTab = ZentaDex.Settings.UI.ViewModels.SettingsWindowViewModel.SettingsTab;

namespace ZentaDex.Settings.UI.Tests;

/// <summary>
/// Controls that a checkbox or a choice enables or shows follow the user's change at once, in the settings
/// window behind the login and in its dialogs. Each change goes through the control.
/// </summary>
[Collection("Server")]
public class GateTests(ServerFixture fixture)
{
    /// <summary>
    /// IsEffectivelyEnabled is false also when any ancestor is disabled, so a control inside a
    /// disabled group counts as disabled.
    /// </summary>
    static bool Enabled(Control root, string name) => SettingsWindow.Find<Control>(root, name).IsEffectivelyEnabled;

    /// <summary>Ticks or unticks the checkbox and checks that each gated control is enabled exactly while it is ticked.</summary>
    static async Task Toggle(Control root, string box, params string[] gated)
    {
        var check = SettingsWindow.Find<CheckBox>(root, box);
        // Two passes, first the opposite of the current state and then the current state, so both
        // states are checked and the box ends as it began. An unset (null) value counts as
        // unticked: it is ticked first, then left unticked.
        foreach (bool on in new[] { check.IsChecked != true, check.IsChecked == true })
        {
            check.IsChecked = on;
            // Pumping for 50 ms lets bindings and command states update before they are read.
            await SettingsWindow.Pump(50);
            // The message names the control, the box and the state, so a failing row can be
            // identified among many.
            Assert.All(gated, name => Assert.True(Enabled(root, name) == on, $"{name} after {box}={on}"));
        }
    }

    [AvaloniaFact]
    public async Task ServerTab_EachCheckboxEnablesItsControls()
    {
        // Each row below gives the page, the gating checkbox and the controls it enables, all
        // checked on this one window in order. CheckBoxRebootDayEnabled is both gated by the
        // reboot box and a gate of its own. Its row runs after Toggle has returned the reboot box
        // to its starting state.
        var w = await SettingsWindow.Open(fixture);
        (string Page, string Box, string[] Gated)[] gates =
        [
            ("TabItemGeneral", "CheckBoxUserAuditEnabled", ["ButtonUserAuditSettings"]),
            ("TabItemGeneral", "CheckBoxWatchdogEnabled", ["ButtonTestWatchdog"]),
            ("TabItemGeneral", "CheckBoxScreenSaverEnabled", ["NumericUpDownScreenSaverTimeout"]),
            ("TabItemStartup", "CheckBoxSentinelFootageCheckEnabled", ["NumericUpDownSentinelFootageCheckThreshold"]),
            ("TabItemStartup", "CheckBoxRebootEnabled", ["NumericUpDownRebootPeriod", "ComboBoxRebootPeriodInterval", "CheckBoxRebootDayEnabled", "CheckBoxRebootHourEnabled"]),
            ("TabItemStartup", "CheckBoxRebootDayEnabled", ["ComboBoxRebootDay"]),
            ("TabItemSearch", "CheckBoxExportAuditing", ["TextBoxExportAuditFileDir", "ButtonExportAuditingFolder"]),
            ("TabItemHardware", "CheckBoxCheckHardDriveTemperature", ["NumericUpDownHardDriveTemperatureThreshold"]),
            ("TabItemVigilConnect", "CheckBoxVigilConnectEnabled", ["TextBoxVigilConnectAlias", "ButtonVigilConnectCheckAvailability", "ButtonVigilConnectTestConnection", "ComboBoxForcePort"]),
            ("TabItemSecurity", "CheckBoxChangeUserPasswordEnabled", ["NumericUpDownChangeUserPasswordPerDays"]),
            ("TabItemSecurity", "CheckBoxUserLoginAttemptsRetentionEnabled", ["NumericUpDownUserLoginAttemptsRetentionMonths"]),
            ("Offsite Backup", "CheckBoxOffsiteBackupEnabled", ["TextBoxOffsiteBackupPath", "ButtonOffsiteBackupFolder", "ComboBoxOffsiteBackupInput", "NumericUpDownOffsiteBackupPreTimer"]),
        ];
        foreach (var (page, box, gated) in gates)
        {
            // Selects the row's page under Server Settings before its checkbox is toggled.
            await w.Tab(SettingsTab.ServerSettings, page);
            await Toggle(w.View, box, gated);
        }
        // Closing keeps each test's window from lingering in the headless session.
        w.View.Close();
    }

    [AvaloniaFact]
    public async Task RelaysAlarmsTab_InputAndOutputCheckboxesEnableTheirSettings()
    {
        // One device with one input, Door, and one output, Siren, so the input and output lists
        // have entries to select.
        var device = new VigilDIODevice { DeviceType = 8, NumInputs = 1, NumOutputs = 1, InputNames = ["Door"], OutputNames = ["Siren"] };
        // The lambda edits the loaded settings before the window is built, replacing any devices
        // with this one.
        var w = await SettingsWindow.Open(fixture, s => s.RelaysAlarms.DIODevices = [device]);
        await w.Tab(SettingsTab.RelaysAlarms);
        // An input and an output must be selected before their checkboxes have settings to enable.
        w.Find<ComboBox>("ComboBoxDIOInput").SelectedIndex = 0;
        w.Find<ComboBox>("ComboBoxDIOOutput").SelectedIndex = 1;
        await SettingsWindow.Pump(50);

        await Toggle(w.View, "CheckBoxDIOEnabled", "CheckBoxDIOScheduledEnabled", "ComboBoxDIOPredicateInput", "NumericUpDownDIOAlarmPriority", "ListBoxDIOAlarmCameras");
        // Left ticked because CheckBoxDIOScheduledEnabled is itself gated by CheckBoxDIOEnabled,
        // as the Toggle above shows. The schedule, email, pulse and latch checks need it on.
        w.Find<CheckBox>("CheckBoxDIOEnabled").IsChecked = true;
        await Toggle(w.View, "CheckBoxDIOScheduledEnabled", "ButtonDIOSchedule");
        await Toggle(w.View, "CheckBoxDIOEmailSleepEnabled", "NumericUpDownDIOEmailSleepTimeout");
        await Toggle(w.View, "CheckBoxOutputPulsed", "NumericUpDownOutputDwell");
        await Toggle(w.View, "CheckBoxLatchRelayOutputEnabled", "ComboBoxLatchRelayOutput");
        w.View.Close();
    }

    /// <summary>Outputs added in Aux Devices offer the Cameras tab's video-loss trigger and the Data tab's POS alarm relay.</summary>
    [AvaloniaFact]
    public async Task AuxDevices_AddedOutputsEnableTheVideoLossTriggerAndThePOSAlarmRelay()
    {
        // Starts with no devices, so there are no outputs to trigger or to relay to.
        var w = await SettingsWindow.Open(fixture, s => s.RelaysAlarms.DIODevices = []);
        await w.Tab(SettingsTab.Data);
        w.Find<CheckBox>("CheckBoxPOSConnectionEnabled").IsChecked = true;
        w.Find<CheckBox>("CheckBoxPOSAlarmEnabled").IsChecked = true;
        // With the POS connection and alarm both ticked, the relay choice stays disabled only for
        // lack of outputs.
        Assert.False(Enabled(w.View, "ComboBoxPOSAlarmRelay"));
        await w.Tab(SettingsTab.CameraSetup);
        // The camera's Video Loss group is off while the camera is inactive; the checkbox's own gate is the outputs.
        Assert.False(w.Find<CheckBox>("CheckBoxVideoLossTriggerEnabled").IsEnabled);

        // Opens Aux Devices, then its Add dialog from within it. w.Dialog returns each dialog's
        // view model once the dialog is shown.
        var devices = await w.Dialog<AuxDeviceSettingsWindowViewModel>(w.VM.OnAuxDeviceSettings);
        var add = await w.Dialog<EditAuxDeviceWindowViewModel>(devices.OnAddDevice);
        // Any network DIO type with outputs. Its OutputCount is how many entries the video-loss
        // output combo must list afterwards.
        add.SelectedDeviceItem = add.DeviceItems.First(d => d.IsNetworkDIO && d.OutputCount > 0);
        add.IPAddress = "10.0.0.7";
        // Confirms the Add dialog first, then Aux Devices, so the new device reaches the settings
        // in the main window.
        await w.Press(add);
        await w.Press(devices);

        Assert.True(w.Find<CheckBox>("CheckBoxVideoLossTriggerEnabled").IsEnabled);
        Assert.Equal(add.OutputCount, w.Find<ComboBox>("ComboBoxVideoLossTriggerOutput").ItemCount);
        await w.Tab(SettingsTab.Data);
        Assert.True(Enabled(w.View, "ComboBoxPOSAlarmRelay"));
        w.View.Close();
    }

    [AvaloniaFact]
    public async Task CamerasTab_CameraControlTypeShowsTheCameraFieldOnlyForTypesWithCameras()
    {
        var w = await SettingsWindow.Open(fixture);
        await w.Tab(SettingsTab.CameraSetup);
        // The camera number field's visibility is expected to equal the selected type's
        // SupportsCamera.
        var type = w.Find<ComboBox>("ComboBoxCameraControlType");
        var camera = w.Find<NumericUpDown>("NumericUpDownCameraControlCameraNumber");
        var types = type.Items.Cast<VigilCameraControlCaps>().ToList();
        // One type that supports a camera and one that neither does nor is digital PTZ, so each
        // visibility state is seen once. First throws if the list lacks either kind.
        foreach (var caps in new[] { types.First(t => t.SupportsCamera), types.First(t => !t.SupportsCamera && !t.IsDigitalPTZ) })
        {
            type.SelectedItem = caps;
            await SettingsWindow.Pump(50);
            Assert.Equal(caps.SupportsCamera, camera.IsVisible);
        }
        w.View.Close();
    }

    [AvaloniaFact]
    public async Task AudioTab_TheAudioButtonFollowsTheLastChannelDeletedAndTheFirstAdded()
    {
        var w = await SettingsWindow.Open(fixture);
        await w.Tab(SettingsTab.Audio);
        var grid = w.Find<DataGrid>("AudioRecordingDevices");
        // Deletes the first channel until none remain, pumping after each so the count is current.
        while (w.VM.AudioRecordingDeviceItems.Count > 0)
        {
            grid.SelectedItem = w.VM.AudioRecordingDeviceItems[0];
            // Runs the button's bound command directly; the null-forgiving operator treats a
            // missing binding as a test failure.
            w.Find<Button>("ButtonDeleteAudioChannel").Command!.Execute(null);
            await SettingsWindow.Pump(50);
        }
        Assert.False(Enabled(w.View, "ButtonAudioRecorderSettings"));

        // The Add button's command opens the channel dialog, which is given a name and address
        // before it is confirmed.
        var channel = await w.Dialog<AudioChannelWindowViewModel>(() => w.Find<Button>("ButtonAddAudioChannel").Command!.Execute(null));
        (channel.ChannelName, channel.Address) = ("Lobby", "10.0.0.5");
        await w.Press(channel);
        Assert.True(Enabled(w.View, "ButtonAudioRecorderSettings"));
        w.View.Close();
    }

    [AvaloniaFact]
    public async Task StorageTab_DeletingTheDriveWithThePOSReservationDisablesPartitionPriority()
    {
        // Main carries a POS reservation of 2048 and Spare carries none, so deleting Main leaves
        // no drive reserved for POS.
        var pos = new VigilDestination { Name = "Main", Path = "/tmp/main", Type = EnumDestinationType.Video, PosReserved = 2048 };
        var w = await SettingsWindow.Open(fixture, s => s.MediaDrives.Destinations.AddRange([pos, new VigilDestination { Name = "Spare", Path = "/tmp/spare", Type = EnumDestinationType.Video }]));
        await w.Tab(SettingsTab.MediaDrives);
        Assert.True(Enabled(w.View, "RadioButtonPartitionPriorityPOS"));

        w.Find<DataGrid>("VideoDestinations").SelectedItem = w.VM.VideoDestItems.First(i => i.Destination == pos);
        w.Find<Button>("ButtonDeleteVideoDest").Command!.Execute(null);
        // The delete shows a message, which w.Message handles before the radio button is read.
        await w.Message();
        Assert.False(Enabled(w.View, "RadioButtonPartitionPriorityPOS"));
        w.View.Close();
    }

    [AvaloniaFact]
    public async Task PushStillShotDialog_TheFTPTimeoutFollowsThePathTyped()
    {
        var w = await SettingsWindow.Open(fixture);
        var dialog = await w.Dialog<PushStillShotSettingsWindowViewModel>(w.VM.OnPushStillShotSettings);
        // The dialog's window is found by its DataContext, taking the last one opened.
        var window = w.Windows().Last(x => x.DataContext == dialog);
        foreach (var (path, ftp) in new[] { ("/srv/shots", false), ("ftp://shots.example.test", true) })
        {
            SettingsWindow.Find<TextBox>(window, "TextBoxPath").Text = path;
            await SettingsWindow.Pump(50);
            Assert.Equal(ftp, Enabled(window, "NumericUpDownFTPTimeout"));
        }
        // Cancels so the dialog changes no settings.
        await w.Press(dialog, "OnCancel");
        w.View.Close();
    }

    /// <summary>An existing rule reporting updates: its interval shows with TCP ticked, and a line zone offers no triggers or relay.</summary>
    [AvaloniaFact]
    public async Task VCARuleDialog_TCPAndTheZoneTypeShowTheirTriggerControls()
    {
        var w = await SettingsWindow.Open(fixture);
        var rule = new EditVCARuleWindowViewModel();
        // A rule with detection on, a Presence observable and an action that reports on updates.
        // The caps objects are freshly constructed.
        rule.InitVCACameraRule(false, new VCAZone(true) { detection = true }, new VCAObservable { typename = "vca.observable.Presence" }, null, null,
            new VCARuleEventAction { TriggeredAtUpdated = true }, new VCACapabilties(), new VCAEventActionCaps());
        await w.Dialog<EditVCARuleWindowViewModel>(() => w.VM.ShowDialog(rule));
        var window = w.Windows().Last(x => x.DataContext == rule);
        var interval = SettingsWindow.Find<NumericUpDown>(window, "NumericUpDownTriggeredAtInterval");
        var relay = SettingsWindow.Find<CheckBox>(window, "CheckBoxDOEvent");

        SettingsWindow.Find<CheckBox>(window, "CheckBoxTCPEvent").IsChecked = true;
        await SettingsWindow.Pump(50);
        // The interval's parent must be visible as well, because a control can report visible
        // inside a hidden container.
        Assert.True(((Control)interval.Parent!).IsVisible && interval.IsVisible && relay.IsVisible);
        // Index 2 selects the line zone named in the summary. After it, the interval, its
        // container and the relay all hide.
        SettingsWindow.Find<ComboBox>(window, "ComboBoxZoneType").SelectedIndex = 2;
        await SettingsWindow.Pump(50);
        Assert.False(((Control)interval.Parent!).IsVisible || interval.IsVisible || relay.IsVisible);
        await w.Press(rule, "OnCancel");
        w.View.Close();
    }
}
