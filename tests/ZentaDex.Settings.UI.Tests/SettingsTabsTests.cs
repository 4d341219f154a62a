/*
 * Builds the settings window the way the application does after login, on the fixture's server,
 * and exercises each tab and its dialogs. SettingsWindow logs in, loads the settings, and lets an
 * optional edit seed them before the view model is built. It also provides polling helpers: Pump
 * runs queued UI jobs, Dialog and Message wait for windows owned by the view, and Press calls a
 * dialog handler and waits for the dialog to close. Tests check either the VigilConfigurationRoot
 * the view model edits in place or what the server returns after SendAndReadBack.
 */
using Xunit;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using Avalonia.VisualTree;
using Avalonia.Threading;
using Vigil.Avalonia.ViewModels;
using Vigil.Avalonia.Views;
using ZentaDex.Settings.Configuration;
using ZentaDex.Settings.Configuration.COMPorts;
using ZentaDex.Settings.Configuration.RelaysAlarms;
using ZentaDex.Settings.Support;
using ZentaDex.Settings.UI.ViewModels;
using ZentaDex.Settings.UI.Views;
using SettingsTab = ZentaDex.Settings.UI.ViewModels.SettingsWindowViewModel.SettingsTab;

namespace ZentaDex.Settings.UI.Tests;

/// <summary>The settings window behind the login, as App.LoadSettings builds it, on the fixture's server.</summary>
sealed class SettingsWindow
{
    /// <summary>
    /// View, VM, Settings and Server are all filled by Open before the instance is returned.
    /// </summary>
    public SettingsWindowView View = null!;
    public SettingsWindowViewModel VM = null!;
    /// <summary>
    /// The same object passed to the view model, so edits made through the UI show up here
    /// directly, as the tests' asserts on w.Settings rely on.
    /// </summary>
    public VigilConfigurationRoot Settings = null!;
    public ZentaDexService Server = null!;

    /// <summary>Logs in (the licence refuses; the permissions come back), loads the settings and shows the window.</summary>
    public static async Task<SettingsWindow> Open(ServerFixture fixture, Action<VigilConfigurationRoot>? edit = null)
    {
        // Credentials are set on the service so that the window's own later calls can
        // authenticate.
        var w = new SettingsWindow { Server = new ZentaDexService { Host = "127.0.0.1", Port = fixture.Server.DataPort, Username = "admin", Password = "zentadex-admin" } };
        // The login is refused, but its group, admin flag and permissions still come back and are
        // used to build the SettingsUser.
        var login = await w.Server.CheckLogin("admin", "zentadex-admin");
        var loaded = await w.Server.GetSettings();
        w.Settings = loaded.Settings!;
        // The edit runs before the view model exists, so seeded values look to the window as if
        // the server had sent them.
        edit?.Invoke(w.Settings);
        w.View = new SettingsWindowView();
        // LastSettingsChangeTime is read from the server here, giving Apply its baseline for
        // detecting a save made by someone else.
        w.VM = new SettingsWindowViewModel(w.Server, w.Settings, loaded.Caps!, new SettingsUser("admin", login.GroupName, login.IsAdmin, login.Perms))
        {
            UIService = w.View,
            LastSettingsChangeTime = (await w.Server.GetSettingsChangeTime()).ChangeTime,
        };
        w.View.DataContext = w.VM;
        w.VM.Loaded = true;
        w.View.Show();
        // 300 ms is 12 rounds of jobs, enough for the window to open and bind before the test
        // starts.
        await Pump(300);
        return w;
    }

    public static async Task Pump(int ms)
    {
        // Runs ms / 25 rounds of dispatcher jobs with a 25 ms delay between them; Pump(100) runs 4
        // rounds, and anything under 25 runs none.
        for (int i = 0; i < ms / 25; i++)
        {
            Dispatcher.UIThread.RunJobs();
            await Task.Delay(25);
        }
    }

    public async Task Tab(SettingsTab tab, string? inner = null)
    {
        VM.SelectedSettingsTab = tab;
        await Pump(200);
        // inner picks a nested tab by Name or by string Header; First throws if no TabItem in the
        // logical tree matches.
        if (inner != null)
        {
            var item = View.GetLogicalDescendants().OfType<TabItem>().First(t => t.Name == inner || t.Header as string == inner);
            ((TabControl)item.Parent!).SelectedItem = item;
            await Pump(200);
        }
    }

    /// <summary>Sends the window's settings to the server (SetSettings, as saving does) and returns what it then answers.</summary>
    public async Task<VigilConfigurationRoot> SendAndReadBack()
    {
        // Fails the test if the server refuses the settings, before reading them back.
        Assert.True(await Server.SetSettings(Settings));
        return (await Server.GetSettings()).Settings!;
    }

    public T Find<T>(string name) where T : Control => Find<T>(View, name);

    /// <summary>
    /// Searches the logical tree and takes the first control of type T with that name; First throws
    /// when none exists.
    /// </summary>
    public static T Find<T>(Control root, string name) where T : Control
        => root.GetLogicalDescendants().OfType<T>().First(c => c.Name == name);

    public IEnumerable<Window> Windows() => Owned(View);

    /// <summary>
    /// Lists owned windows depth first, each followed by the windows it owns, so nested dialogs
    /// come after their owners.
    /// </summary>
    static IEnumerable<Window> Owned(Window w) => w.OwnedWindows.SelectMany(o => Owned(o).Prepend(o));

    /// <summary>Runs open and returns the view model of the dialog it shows.</summary>
    public async Task<T> Dialog<T>(Action open) where T : ViewModelBase
    {
        open();
        // 400 polls of 25 ms give a dialog about 10 seconds to appear.
        for (int i = 0; i < 400; i++)
        {
            await Pump(25);
            // LastOrDefault takes the most recently listed match, which is the nested one when
            // dialogs of the same type stack.
            if (Windows().Select(x => x.DataContext).OfType<T>().LastOrDefault() is T vm)
                return vm;
        }
        throw new TimeoutException(typeof(T).Name);
    }

    /// <summary>Waits for a message box, answers it (Yes or OK unless no is set) and returns its text.</summary>
    public async Task<string> Message(bool no = false, int seconds = 30)
    {
        // seconds × 40 polls; the default 30 gives 1200 rounds.
        for (int i = 0; i < seconds * 40; i++)
        {
            await Pump(25);
            if (Windows().OfType<MessageBoxWindowView>().LastOrDefault()?.DataContext is MessageBoxWindowViewModel box)
            {
                // Yes/No boxes get Yes unless no is set; boxes with only OK get OK even when no is
                // set.
                if (box.ShowYesNo && !no) box.OnYes(); else if (box.ShowYesNo) box.OnNo(); else box.OnOK();
                // The extra pump lets whatever the answer triggers run before the text is
                // returned.
                await Pump(50);
                return box.Message;
            }
        }
        throw new TimeoutException("no message box");
    }

    /// <summary>Calls a dialog's handler (OnOK by default) and waits for its window to close.</summary>
    public async Task Press(ViewModelBase dialog, string handler = "OnOK")
    {
        // The handler is found by reflection as a public method with no parameters; an unknown
        // name makes GetMethod return null and the call fail.
        dialog.GetType().GetMethod(handler, Type.EmptyTypes)!.Invoke(dialog, null);
        for (int i = 0; i < 400 && Windows().Any(x => x.DataContext == dialog); i++)
            await Pump(25);
        // Fails the test if the dialog is still open after about 10 seconds.
        Assert.DoesNotContain(Windows(), x => x.DataContext == dialog);
    }
}

[Collection("Server")]
public class SettingsTabsTests(ServerFixture fixture)
{
    [AvaloniaFact]
    public async Task ServerTab_ShowsTheSettingsAndStoresRebootIntervalAndDayAsTheServerReadsThem()
    {
        var w = await SettingsWindow.Open(fixture);
        // TabItemStartup is the inner tab of the server tab that holds the reboot controls.
        await w.Tab(SettingsTab.ServerSettings, "TabItemStartup");
        Assert.Equal(w.Settings.ServerSettings.SiteName, w.Find<TextBox>("TextBoxSiteName").Text);

        w.Find<ComboBox>("ComboBoxRebootPeriodInterval").SelectedIndex = 1;
        // Index 3 is Wednesday because DayOfWeek counts from Sunday as 0, so the combo index and
        // the stored day value are the same number.
        w.Find<ComboBox>("ComboBoxRebootDay").SelectedIndex = 3;

        // Interval index 1 is stored as eWeeks, the enum value the server reads.
        Assert.Equal((int)ATLVIGILLib.eRebootInterval.eWeeks, w.Settings.ServerSettings.RebootPeriodInterval);
        Assert.Equal((int)DayOfWeek.Wednesday, w.Settings.ServerSettings.RebootDay);
        Assert.True(w.VM.IsDirty);
        w.View.Close();
    }

    [AvaloniaFact]
    public async Task COMPortsPage_ShowsEachPortByNameAndEditsTheSelectedOne()
    {
        // The server lists no COM ports on Linux (it keeps "COMn" names only), so one is added to what it sent.
        var port = new VigilCOMPort { Name = "COM3", Number = 3, Baud = 9600 };
        var w = await SettingsWindow.Open(fixture, s => s.COMPorts.COMPorts.Add(port));
        await w.Tab(SettingsTab.ServerSettings, "TabItemCOMPortsSettings");

        var combo = w.Find<ComboBox>("ComboBoxCOMPort");
        // The very object added to the settings is selected, so edits in the page go into the
        // settings list itself.
        Assert.Same(port, combo.SelectedItem);
        Assert.Contains(combo.GetVisualDescendants().OfType<TextBlock>(), t => t.Text == "COM3");
        // The parity combo index is used as the enum value, so eEven's index selects eEven.
        w.Find<ComboBox>("ComboBoxCOMParity").SelectedIndex = (int)EnumCOMParity.eEven;
        Assert.Equal(EnumCOMParity.eEven, port.Parity);
        w.View.Close();
    }

    [AvaloniaFact]
    public async Task SequencePage_AddsAndMovesEntriesThatOutliveTheKeyboardDialog()
    {
        // Every sequence starts without cameras, so the counts and numbers asserted below start
        // from zero.
        var w = await SettingsWindow.Open(fixture, s => s.ServerSettings.SequenceSettings.ForEach(q => q.Cameras.Clear()));
        await w.Tab(SettingsTab.ServerSettings, "TabItemSequence");
        // Two entries are added with dwells 5 and 7, using the first and second camera items.
        foreach (int dwell in new[] { 5, 7 })
        {
            var cam = await w.Dialog<SequenceCameraWindowViewModel>(w.VM.OnAddSequence);
            cam.SelectedCameraItem = cam.CameraItems[dwell == 5 ? 0 : 1];
            cam.Dwell = dwell;
            await w.Press(cam);
        }
        w.VM.OnMoveSequenceUp();

        // The keyboard dialog hands back a copy of the whole Server settings; the sequence edits go on in it.
        var keyboard = await w.Dialog<KeyboardSettingsWindowViewModel>(w.VM.OnKeyboardSettings);
        await w.Press(keyboard);
        w.VM.SelectedSequenceCameraItem = w.VM.SequenceCameraItems[0];
        w.VM.OnMoveSequenceDown();
        var cam3 = await w.Dialog<SequenceCameraWindowViewModel>(w.VM.OnAddSequence);
        cam3.Dwell = 9;
        await w.Press(cam3);

        // Dwells 5, 7 and 9 in the settings object show that the moves and the add made after the
        // keyboard dialog went into the settings the window holds.
        Assert.Equal([5, 7, 9], w.Settings.ServerSettings.SequenceSettings[0].Cameras.Select(c => c.Dwell));
        // Sequence numbers are renumbered 1 to 3 after the moves.
        Assert.Equal([1, 2, 3], w.VM.SequenceCameraItems.Select(i => i.SequenceNum));
        w.View.Close();
    }

    [AvaloniaFact]
    public async Task RelaysAlarmsTab_NumbersInputsAcrossDevicesAndKeepsEachInputsAlarmCameras()
    {
        // Builds a device with one input per given name and a single output.
        static VigilDIODevice Device(params string[] inputs) => new() { DeviceType = 8, NumInputs = inputs.Length, NumOutputs = 1, InputNames = [.. inputs], OutputNames = ["Siren"] };
        var w = await SettingsWindow.Open(fixture, s => s.RelaysAlarms.DIODevices = [Device("Door", "Window"), Device("Gate")]);
        await w.Tab(SettingsTab.RelaysAlarms);

        // Inputs are numbered across devices: the first device gives 1 and 2, and the second
        // device's only input becomes 3.
        Assert.Equal(["1: Door", "2: Window", "3: Gate"], w.VM.DIOInputItems);
        // Index 2 is the third input, so its settings entry is DIOSettings[2].
        w.Find<ComboBox>("ComboBoxDIOInput").SelectedIndex = 2;
        w.Find<CheckBox>("CheckBoxDIOEnabled").IsChecked = true;
        w.VM.DIOAlarmCameraItems[0].Enabled = true;
        var dio = w.Settings.RelaysAlarms.DIOSettings[2];
        Assert.True(dio.DioEnabled);
        // The input keeps the channel of each alarm camera ticked for it.
        Assert.Equal([w.VM.DIOAlarmCameraItems[0].Channel], dio.AlarmCameras);

        var schedule = await w.Dialog<ScheduleWindowViewModel>(w.VM.OnDIOSchedule);
        // The schedule dialog names the selected input in its title and offers the same input
        // list.
        Assert.EndsWith("3: Gate", schedule.Title);
        Assert.Equal(w.VM.DIOInputItems, schedule.DeviceItems);
        await w.Press(schedule);
        w.View.Close();
    }

    [AvaloniaFact]
    public async Task UsersTab_AddsAGroupAndAUserInIt_RefusingAnEmptyName()
    {
        var w = await SettingsWindow.Open(fixture);
        await w.Tab(SettingsTab.Users);
        var group = await w.Dialog<GroupWindowViewModel>(w.VM.OnAddGroup);
        group.Name = "Night Shift";
        await w.Press(group);

        var user = await w.Dialog<UserWindowViewModel>(w.VM.OnAddUser);
        // OK with an empty name shows a message and leaves the dialog open for the fields set
        // below.
        user.OnOK();
        Assert.Equal("Please enter a name.", await w.Message());
        user.Username = "nightly";
        user.Password = user.ConfirmPassword = "N1ght-shift";
        // The group added above is looked up by name among the dialog's group items.
        user.SelectedGroupIndex = user.GroupItems.IndexOf("Night Shift");
        await w.Press(user);

        Assert.Contains("Night Shift", w.Settings.Users.Groups);
        // UserGroups maps each username to the list of its groups.
        Assert.Equal(["Night Shift"], w.Settings.Users.UserGroups["nightly"]);
        w.View.Close();
    }

    [AvaloniaFact]
    public async Task DataTab_AddsAnIgnoreFieldAFilterAndAPriorityCamera()
    {
        var w = await SettingsWindow.Open(fixture);
        await w.Tab(SettingsTab.Data);
        var ignore = await w.Dialog<POSIgnoreFieldWindowViewModel>(w.VM.OnAddPOSIgnoreField);
        ignore.Text = "TRAINING";
        await w.Press(ignore);
        w.Find<CheckBox>("CheckBoxPOSConnectionEnabled").IsChecked = true;
        // The filter settings button is enabled only once a POS connection is enabled.
        Assert.True(w.Find<Button>("ButtonPOSFilterSettings").IsEffectivelyEnabled);
        var filter = await w.Dialog<POSFilterWindowViewModel>(w.VM.OnPOSFilterSettings);
        filter.NoSale = true;
        await w.Press(filter);
        var priority = await w.Dialog<POSPriorityCamerasWindowViewModel>(w.VM.OnPriorityCameraSettings);
        var camera = await w.Dialog<POSPriorityCameraSettingsWindowViewModel>(priority.OnAdd);
        camera.Register = 3;
        camera.SelectedCameraItem = camera.CameraItems.Last();
        await w.Press(camera);
        await w.Press(priority);

        var back = (await w.SendAndReadBack()).Data;
        Assert.Contains(back.POSIgnoreFields, f => f.Text == "TRAINING");
        Assert.True(back.POSConnectionSettings[1].AlarmFilter.NoSale);
        // Priority cameras are keyed by connection, and the stored camera number is the channel
        // plus one, so channel 0 is stored as 1.
        Assert.Contains(back.PriorityCameras[camera.Connection], p => p.Register == 3 && p.Camera == camera.SelectedCameraItem.Channel + 1);
        w.View.Close();
    }

    [AvaloniaFact]
    public async Task AudioTab_RenamesAChannelThroughItsDialog()
    {
        var w = await SettingsWindow.Open(fixture);
        await w.Tab(SettingsTab.Audio);
        // The audio channel dialog edits the recording device selected here.
        w.VM.SelectedAudioRecordingDeviceItem = w.VM.AudioRecordingDeviceItems[0];
        var channel = await w.Dialog<AudioChannelWindowViewModel>(w.VM.OnEditAudioChannel);
        channel.ChannelName = "Lobby";
        channel.Address = "10.0.0.5";
        await w.Press(channel);

        Assert.Equal("Lobby", w.Settings.Audio.RecordingDevices[0].ChannelName);
        w.View.Close();
    }

    [AvaloniaFact]
    public async Task EmailTab_AddsAnAddressToTheMasterListAndARecipientOfIt()
    {
        var w = await SettingsWindow.Open(fixture);
        await w.Tab(SettingsTab.EmailOverview);
        var address = await w.Dialog<EmailAddressWindowViewModel>(w.VM.OnAddMasterListItem);
        address.Address = "guard@example.test";
        await w.Press(address);
        // The address must be in the master list before a recipient can use it.
        Assert.Contains("guard@example.test", w.Settings.EmailOverview.EmailMasterList);

        var recipient = await w.Dialog<EmailRecipientWindowViewModel>(w.VM.OnAddEmailRecipientItem);
        recipient.SelectedAddressItem = "guard@example.test";
        // The notification type is chosen by its ID rather than by its position in the list.
        recipient.SelectedNotificationTypeItem = recipient.NotificationTypeItems.First(t => t.ID == (int)EnumEmailNotificationType.VP_VIDEOLOSS_NOTIFICATION);
        recipient.SelectedCameraItem = recipient.CameraItems.Last();
        await w.Press(recipient);

        var back = (await w.SendAndReadBack()).EmailOverview.EmailRecipients.Last();
        Assert.Equal(("guard@example.test", EnumEmailNotificationType.VP_VIDEOLOSS_NOTIFICATION, recipient.SelectedCameraItem.ID), (back.Address, back.NotificationType, back.Camera));
        w.View.Close();
    }

    /// <summary>Test Email goes through the server's mailer to the SMTP server of the tab's (unsaved) settings.</summary>
    [AvaloniaFact]
    public async Task EmailTab_TestEmailArrivesAtTheSmtpServer()
    {
        // SmtpSink listens on its own port and records recipients; using disposes it at the end of
        // the test.
        using var sink = new ZentaDex.Tests.SmtpSink();
        // The SMTP host, port and sender are seeded before the window is built, so the test email
        // uses these unsaved values.
        var w = await SettingsWindow.Open(fixture, s => (s.EmailOverview.SMTPServerLocation, s.EmailOverview.SMTPPort, s.EmailOverview.DefaultEmailAddress) = ("127.0.0.1", sink.Port, "dvr@example.test"));
        await w.Tab(SettingsTab.EmailOverview);
        var address = await w.Dialog<EmailAddressWindowViewModel>(w.VM.OnTestEmail);
        address.Address = "ops@example.test";
        await w.Press(address);
        Assert.Equal("The test email message has been sent.", await w.Message());
        // The recipient is recorded in angle brackets, as in an SMTP RCPT TO command.
        Assert.Equal(["<ops@example.test>"], sink.Recipients);
        w.View.Close();
    }

    [AvaloniaFact]
    public async Task StorageTab_AnExportDestinationTakesTheFolderChosenOnTheServer()
    {
        var w = await SettingsWindow.Open(fixture);
        await w.Tab(SettingsTab.MediaDrives);
        var media = await w.Dialog<MediaControlWindowViewModel>(w.VM.OnAddExportDest);
        media.Name = "USB";
        var browser = await w.Dialog<FileSystemBrowserWindowViewModel>(media.OnFullPathSelect);
        // Gives the browser time to receive the server's folder listing.
        await SettingsWindow.Pump(500);
        // Any item whose path is only one character long is skipped.
        browser.SelectedFileItem = browser.FileItems.First(f => f.Path.Length > 1);
        string folder = browser.SelectedPath!;
        await w.Press(browser);
        Assert.Equal(folder, media.FullPath);
        await w.Press(media);

        Assert.Contains(w.Settings.MediaDrives.Destinations, d => d.Name == "USB" && d.Path == folder);
        w.View.Close();
    }

    [AvaloniaFact]
    public async Task OSTab_TimeSyncGoesToTheServerAndComesBack()
    {
        var w = await SettingsWindow.Open(fixture);
        await w.Tab(SettingsTab.OSSettings);
        w.Find<CheckBox>("CheckBoxTimeSyncEnabled").IsChecked = true;
        // The padded name comes back trimmed from the server, as the assert below shows.
        w.Find<TextBox>("TextBoxNTPServer").Text = " pool.example.test ";
        w.Find<NumericUpDown>("NumericUpDownNTPSyncInterval").Value = 6;

        var back = await w.SendAndReadBack();
        Assert.True(back.ServerSettings.NTPTimeSyncEnabled);
        Assert.Equal("pool.example.test", back.ServerSettings.NTPServer);
        Assert.Equal(6, back.ServerSettings.NTPSyncInterval);
        // Sync off again, as the server had it.
        back.ServerSettings.NTPTimeSyncEnabled = false;
        // Writing the settings back keeps the shared server as other tests expect it.
        Assert.True(await w.Server.SetSettings(back));
        w.View.Close();
    }

    /// <summary>Yes to the DHCP server's prompts cleans up old leases and asks for the factory configuration.</summary>
    [AvaloniaFact]
    public async Task OSTab_DHCPServerDoesWhatItsPromptsAreAnswered()
    {
        var w = await SettingsWindow.Open(fixture);
        await w.Tab(SettingsTab.OSSettings);
        // Enabling the DHCP server raises a prompt, and Message answers it with Yes.
        w.Find<CheckBox>("CheckBoxIsDHCPServerEnabled").IsChecked = true;
        await w.Message();
        Assert.True(w.Settings.OSSettings.DHCPClearLeases);
        // The factory configuration button's command is executed directly; its prompt is also
        // answered Yes.
        w.Find<Button>("ButtonFactoryConfig").Command!.Execute(null);
        await w.Message();
        Assert.True(w.Settings.OSSettings.DHCPFactoryConfig);
        // IsDirty is cleared before closing so the window is not left holding unsaved edits.
        w.VM.IsDirty = false;
        w.View.Close();
    }

    [AvaloniaFact]
    public async Task KeyboardDialog_AddsADeviceOfTheChosenTypeAndEditsItInPlace()
    {
        var w = await SettingsWindow.Open(fixture);
        await w.Tab(SettingsTab.ServerSettings);
        var keyboards = await w.Dialog<KeyboardSettingsWindowViewModel>(w.VM.OnKeyboardSettings);
        var add = await w.Dialog<EditKeyboardDeviceWindowViewModel>(keyboards.OnAdd);
        // The type at index 1 is chosen; the asserts below expect that device to be stored first,
        // with Type 1.
        add.SelectedKeyboardItem = add.KeyboardItems[1];
        await w.Press(add);
        keyboards.SelectedKeyboardItem = keyboards.KeyboardItems[0];
        var edit = await w.Dialog<EditKeyboardDeviceWindowViewModel>(keyboards.OnEdit);
        Assert.Equal(add.KeyboardItems[1], edit.SelectedKeyboardItem);
        await w.Press(edit);
        // The dialog's items and its Settings.InputDevices must list the same devices in the same
        // order.
        Assert.Equal(keyboards.KeyboardItems.Select(i => i.Device), keyboards.Settings.InputDevices);
        await w.Press(keyboards);

        var back = await w.SendAndReadBack();
        Assert.Equal(1, back.ServerSettings.InputDevices[0].Type);
        // The equal counts show that the dialog's OK wrote its list back to the window's settings.
        Assert.Equal(w.Settings.ServerSettings.InputDevices.Count, back.ServerSettings.InputDevices.Count);
        w.View.Close();
    }

    [AvaloniaFact]
    public async Task AuxDeviceDialog_AddsANetworkDeviceWithItsTypesDefaults_RefusingNoAddress()
    {
        var w = await SettingsWindow.Open(fixture);
        await w.Tab(SettingsTab.RelaysAlarms);
        var devices = await w.Dialog<AuxDeviceSettingsWindowViewModel>(w.VM.OnAuxDeviceSettings);
        var add = await w.Dialog<EditAuxDeviceWindowViewModel>(devices.OnAddDevice);
        // The first network DIO type is used, because that type needs an IP address.
        var type = add.DeviceItems.First(d => d.IsNetworkDIO);
        add.SelectedDeviceItem = type;
        // OK without an address shows a message and keeps the dialog open.
        add.OnOK();
        Assert.Equal("Please enter an IP address.", await w.Message());
        add.IPAddress = "10.0.0.7";
        await w.Press(add);
        await w.Press(devices);

        var device = (await w.SendAndReadBack()).RelaysAlarms.DIODevices.Last();
        // The type's ID, default port and input count are copied into the new device.
        Assert.Equal((type.TypeID, "10.0.0.7", type.IPPort, type.InputCount), (device.DeviceType, device.IP, device.IPPort, device.NumInputs));
        w.View.Close();
    }

    [AvaloniaFact]
    public async Task TalkDeviceDialog_AddsADeviceOfTheShownTypeThatADeleteRemoves()
    {
        var w = await SettingsWindow.Open(fixture);
        await w.Tab(SettingsTab.Audio);
        var talk = await w.Dialog<AudioTalkWindowViewModel>(w.VM.OnAddAudioTalkDevice);
        talk.Name = "Lobby talk";
        talk.Address = "10.0.0.9";
        await w.Press(talk);

        var device = (await w.SendAndReadBack()).Audio.AudioTalkDevices.Single(d => d.DeviceName == "Lobby talk");
        Assert.Equal((talk.SelectedAudioTalkDeviceItem!.TypeID, "10.0.0.9"), (device.IPAudioDevType, device.IP));
        w.VM.SelectedAudioTalkDeviceItem = w.VM.AudioTalkDeviceItems.Single(i => i.Name == "Lobby talk");
        // Deleting removes the device from the settings, which the next read-back confirms.
        w.VM.OnDeleteAudioTalkDevice();
        Assert.DoesNotContain((await w.SendAndReadBack()).Audio.AudioTalkDevices, d => d.DeviceName == "Lobby talk");
        w.View.Close();
    }

    [AvaloniaFact]
    public async Task ServerTabDialogs_StillShotsFTPPortsAndUserAudit_WriteBackWhatTheServerThenKeeps()
    {
        var w = await SettingsWindow.Open(fixture);
        await w.Tab(SettingsTab.ServerSettings);
        var shots = await w.Dialog<ScheduledStillShotsWindowViewModel>(w.VM.OnScheduledStillShotsSettings);
        shots.RunInterval = true;
        shots.Interval = 45;
        var ftp = await w.Dialog<FTPSettingsWindowViewModel>(shots.OnFTPSettings);
        ftp.OnOK();
        // With no address, the FTP dialog shows this message text as asserted.
        Assert.Equal("IDS_INPUT_IP_DNS", await w.Message());
        // The padded address is stored trimmed.
        ftp.Address = " ftp.example.test ";
        await w.Press(ftp);
        await w.Press(shots);
        var ports = await w.Dialog<TCPIPPortsWindowViewModel>(w.VM.OnTCPIPPorts);
        // Adding 100 to the current port guarantees a changed value; its OK shows a note that
        // Message answers.
        int http = ports.HTTPPort + 100;
        ports.HTTPPort = http;
        ports.OnOK();
        Assert.StartsWith("Note: Changing the TCP/IP ports", await w.Message());
        await SettingsWindow.Pump(100);
        var audit = await w.Dialog<UserAuditSettingsWindowViewModel>(w.VM.OnUserAuditSettings);
        audit.IdleTimeout = 7;
        audit.UserMode = true;
        audit.SelectedUserOrGroupItem = audit.UserOrGroupItems[0];
        // Ticking a criterion opens its editor.
        var criteria = await w.Dialog<EditUserAuditCriteriaWindowViewModel>(() => audit.CriteriaItems[1].Enabled = true);
        criteria.MinValue = 12;
        await w.Press(criteria);
        await w.Press(audit);

        var back = (await w.SendAndReadBack()).ServerSettings;
        Assert.Equal((45, "ftp.example.test", http), (back.ScheduledStillShotsSettings.Interval, back.ScheduledStillShotsSettings.FTPAddress, back.IPPortSettings.HTTPPort));
        // An idle timeout of 7 entered in the dialog is stored as 7000, a factor of 1000.
        Assert.Equal(7000, back.UserAuditSettings.IdleTimeout);
        Assert.Contains(back.UserAuditSettings.Criteria, c => c.CriteriaValue == 12 && c.ReportID == audit.CriteriaItems[1].ReportID && c.Username == audit.UserOrGroupItems[0]);
        w.View.Close();
    }

    [AvaloniaFact]
    public async Task SequenceControlAndMultiplexer_SwitchTheServersSequenceAndKeepTheScreensCamera()
    {
        var w = await SettingsWindow.Open(fixture);
        await w.Tab(SettingsTab.ServerSettings, "TabItemSequence");
        // A monitor's sequence runs only with cameras in it.
        await w.Press(await w.Dialog<SequenceCameraWindowViewModel>(w.VM.OnAddSequence));
        // Sending first puts a sequence with a camera on the server before the control dialog
        // reads its state.
        await w.SendAndReadBack();
        var control = await w.Dialog<SequenceControlWindowViewModel>(w.VM.OnSequenceControl);
        await SettingsWindow.Pump(300);
        // The current state is read, flipped, checked through a freshly opened dialog, and then
        // flipped back for the other tests.
        bool running = control.Monitor1Enabled;
        control.Monitor1Enabled = !running;
        await SettingsWindow.Pump(300);
        // This dialog is closed through OnClose rather than OnOK.
        await w.Press(control, "OnClose");
        control = await w.Dialog<SequenceControlWindowViewModel>(w.VM.OnSequenceControl);
        await SettingsWindow.Pump(300);
        Assert.Equal(!running, control.Monitor1Enabled);
        control.Monitor1Enabled = running;
        await SettingsWindow.Pump(300);
        await w.Press(control, "OnClose");

        var mux = await w.Dialog<AnalogMultiplexerWindowViewModel>(w.VM.OnAnalogMultiplexer);
        var camera = w.Settings.CameraSetup.CameraSettings.First();
        mux.SelectCamera(0, camera.Name);
        await SettingsWindow.Pump(500);
        // The layout is read from the server directly, not from the dialog.
        var kept = (await w.Server.GetAnalogMultiplexerSettings())!.Monitors.Values.First();
        // The camera chosen for screen 0 is stored by channel at LayoutPageScreenCamera[0][0][0].
        Assert.Equal(camera.Channel, kept.LayoutPageScreenCamera[0][0][0]);
        await w.Press(mux, "OnClose");
        w.View.Close();
    }

    [AvaloniaFact]
    public async Task AudioRecorder_StartsAndStopsTheSelectedChannelOnTheServer()
    {
        var w = await SettingsWindow.Open(fixture);
        await w.Tab(SettingsTab.Audio);
        var recorder = await w.Dialog<AudioRecorderWindowViewModel>(w.VM.OnAudioRecorderSettings);
        recorder.SelectedRecordingDeviceItem = recorder.RecordingDeviceItems[0];
        recorder.OnStart();
        await SettingsWindow.Pump(500);
        // The recording state is read from the server after each command; Recording[0] belongs to
        // the channel selected above.
        Assert.True((await w.Server.GetAudioChannelStatus(-1))!.Recording[0]);
        recorder.OnStop();
        await SettingsWindow.Pump(500);
        Assert.False((await w.Server.GetAudioChannelStatus(-1))!.Recording[0]);
        await w.Press(recorder);
        w.View.Close();
    }
}
