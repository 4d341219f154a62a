using Xunit;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Vigil.Avalonia.ViewModels;
using Vigil.Avalonia.Views;
using ZentaDex.Settings.Configuration;
using ZentaDex.Settings.Configuration.CameraSetup;
using ZentaDex.Settings.Configuration.VCACore;
using ZentaDex.Settings.Support;
using ZentaDex.Settings.Support.Onvif;
using ZentaDex.Settings.UI.Controls;
using ZentaDex.Settings.UI.ViewModels;
using ZentaDex.Settings.UI.Views;

namespace ZentaDex.Settings.UI.Tests;

/// <summary>
/// The settings window behind the login (which the licence refuses, so it is built as App.LoadSettings builds it),
/// its Cameras tab and the camera dialogs, against the test server.
/// </summary>
[Collection("Server")]
public class CameraDialogTests(ServerFixture fixture)
{
    const string Password = "zentadex-admin";

    ZentaDexService Service(string password = Password) => new() { Host = "127.0.0.1", Port = fixture.Server.DataPort, Username = "admin", Password = password };

    /// <summary>Shows the settings window with the server's settings and caps, for the admin or for a user holding perms.</summary>
    async Task<(SettingsWindowView View, SettingsWindowViewModel VM, VigilConfigurationRoot Settings)> OpenWindow(string password = Password, List<int>? perms = null)
    {
        var server = Service(password);
        var login = await server.CheckLogin("admin", Password);
        var r = await server.GetSettings();
        var view = new SettingsWindowView();
        var user = perms == null ? new SettingsUser("admin", login.GroupName, login.IsAdmin, login.Perms) : new SettingsUser("jo", "Operators", false, perms);
        var vm = new SettingsWindowViewModel(server, r.Settings, r.Caps, user)
        {
            UIService = view,
            LastSettingsChangeTime = (await server.GetSettingsChangeTime()).ChangeTime,
        };
        view.DataContext = vm;
        vm.Loaded = true;
        view.Show();
        Dispatcher.UIThread.RunJobs();
        return (view, vm, r.Settings!);
    }

    static async Task Until(Func<bool> condition)
    {
        for (int i = 0; i < 600; i++)
        {
            Dispatcher.UIThread.RunJobs();
            if (condition())
                return;
            await Task.Delay(25);
        }
        throw new TimeoutException();
    }

    /// <summary>Runs open and returns the window it shows over owner (past any busy window).</summary>
    static async Task<Window> Shown(Window owner, Action open)
    {
        int before = owner.OwnedWindows.Count;
        open();
        await Until(() => owner.OwnedWindows.Count > before && owner.OwnedWindows[^1] is not BusyWindowView);
        return owner.OwnedWindows[^1];
    }

    /// <summary>Waits for the message box over owner, answers it and returns its text.</summary>
    static async Task<string> Message(Window owner, Func<MessageBoxWindowViewModel, Action>? answer = null)
    {
        await Until(() => owner.OwnedWindows.OfType<MessageBoxWindowView>().Any());
        var box = (MessageBoxWindowViewModel)owner.OwnedWindows.OfType<MessageBoxWindowView>().First().DataContext!;
        (answer ?? (b => b.OnOK))(box)();
        Dispatcher.UIThread.RunJobs();
        return box.Message;
    }

    static T Named<T>(Window w, string name) where T : Control => w.GetLogicalDescendants().OfType<T>().First(c => c.Name == name);

    static T First<T>(Window w) where T : Control => w.GetVisualDescendants().OfType<T>().First(c => c.IsEffectivelyEnabled && c.IsEffectivelyVisible);

    /// <summary>Presses a button (by name or caption) as a click does: its command, when the button is enabled.</summary>
    static void Press(Window w, string name)
    {
        var button = w.GetVisualDescendants().OfType<Button>().First(b => b.Name == name || b.Content as string == name);
        Assert.True(button.IsEffectivelyEnabled, name + " is disabled");
        button.Command!.Execute(button.CommandParameter);
        Dispatcher.UIThread.RunJobs();
    }

    [AvaloniaFact]
    public async Task SettingsWindow_OpensBehindTheLoginWithItsTabsTitleAndFooter()
    {
        var (view, vm, settings) = await OpenWindow();

        var tabs = view.GetVisualDescendants().OfType<TabItem>().ToList();
        Assert.Equal(10, tabs.Count);
        // The admin holds every tab's permission; VCA Core also needs server version 13.10.
        Assert.All(tabs.Take(9), t => Assert.True(t.IsEnabled, t.Name));
        Assert.False(tabs[9].IsEnabled);
        Assert.Equal(SettingsWindowViewModel.SettingsTab.CameraSetup, vm.SelectedSettingsTab);
        Assert.StartsWith("ZentaDex Management Utility v", view.Title);
        Assert.Equal("admin", Named<TextBlock>(view, "TextBlockSettingsUserName").Text);
        Assert.StartsWith($"127.0.0.1:{fixture.Server.DataPort} <", vm.HostInfo);
        Assert.Equal(settings.CameraSetup.CameraSettings.Count, Named<ListBox>(view, "CameraItems").ItemCount);
        Assert.Equal(settings.CameraSetup.CameraSettings[0].Name, Named<TextBox>(view, "TextBoxCameraName").Text);
        view.Close();
    }

    [AvaloniaFact]
    public async Task SettingsWindow_EnablesOnlyThePermittedTabs()
    {
        var (view, vm, _) = await OpenWindow(perms: [(int)SettingsUser.SettingsPerms.Settings, (int)SettingsUser.SettingsPerms.AudioTab]);

        Assert.Equal(["TabItemAudio"], view.GetVisualDescendants().OfType<TabItem>().Where(t => t.IsEnabled).Select(t => t.Name));
        Assert.Equal(SettingsWindowViewModel.SettingsTab.Audio, vm.SelectedSettingsTab);
        view.Close();
    }

    [AvaloniaFact]
    public async Task SettingsWindow_OnOpenedWarnsOfAWeakPassword()
    {
        var (view, _, _) = await OpenWindow("abc");

        Assert.StartsWith("It has been detected that the user account \"admin\"", await Message(view, b => b.OnNo));
        view.Close();
    }

    [AvaloniaFact]
    public async Task CamerasTab_ShowsTheSelectedCameraAndTheServersStillShot()
    {
        var (view, vm, settings) = await OpenWindow();

        vm.SelectedCameraItem = vm.CameraItems[1];
        Assert.Equal(settings.CameraSetup.CameraSettings[1].Name, Named<TextBox>(view, "TextBoxCameraName").Text);
        var image = view.GetVisualDescendants().OfType<LiveVideo>().First().GetVisualDescendants().OfType<Image>().First();
        await Until(() => image.Source != null);
        view.Close();
    }

    [AvaloniaFact]
    public async Task RecordingSpeed_OKWritesTheSpeedsAndCancelLeavesThem()
    {
        var (view, vm, settings) = await OpenWindow();
        var speeds = settings.CameraSetup.CameraSettings[0].RecordSpeeds;

        var dialog = await Shown(view, vm.OnRecordingSpeedSettings);
        Named<ComboBox>(dialog, "ComboBoxRecordSpeedConstant").SelectedIndex = 1;
        Press(dialog, "ButtonOK");
        Assert.Equal("1", settings.CameraSetup.CameraSettings[0].RecordSpeeds.Constant);
        Assert.True(vm.IsDirty);

        dialog = await Shown(view, vm.OnRecordingSpeedSettings);
        Named<ComboBox>(dialog, "ComboBoxRecordSpeedConstant").SelectedIndex = 2;
        Press(dialog, "ButtonCancel");
        Assert.Equal("1", settings.CameraSetup.CameraSettings[0].RecordSpeeds.Constant);
        Assert.NotSame(speeds, settings.CameraSetup.CameraSettings[0].RecordSpeeds);
        view.Close();
    }

    [AvaloniaTheory]
    [InlineData("Codec")]
    [InlineData("PushStillShot")]
    [InlineData("Motion")]
    [InlineData("AlarmAlert")]
    [InlineData("AdvancedCameraControl")]
    [InlineData("OSDCaption")]
    [InlineData("DigitalPresets")]
    public async Task CameraDialog_WritesItsValueBackOnOK(string dialogName)
    {
        var (view, vm, settings) = await OpenWindow();
        var camera = settings.CameraSetup.CameraSettings[0];

        (Action Open, Func<Window, Task> Edit, Func<object> Value, object Expected) c = dialogName switch
        {
            "Codec" => (vm.OnShowCodecSettings, w => Set(w, "NumericUpDownQuality", 21), () => camera.CodecSettings.CompressRatio, 21),
            "PushStillShot" => (vm.OnPushStillShotSettings, w => Set(w, "NumericUpDownFTPTimeout", 7), () => settings.CameraSetup.PushStillShotSettings.FTPTimeout, 7),
            "Motion" => (vm.OnShowMotionSettings, w => Set(w, "NumericUpDownTriggerBlocks", 3), () => camera.RecordingModeSettings.MotionSettings.MotionTriggerBlocks, 3),
            "AlarmAlert" => (vm.OnShowMotionAlarmSettings, w => Set(w, "NumericUpDownPostMotionTimer", 9), () => camera.RecordingModeSettings.MotionAlarmSettings.PostMotionTimer, 9),
            "AdvancedCameraControl" => (vm.OnCameraControlAdvancedSettings, w => Check(w, "CheckBoxPushButtonPTZEnabled"), () => camera.CameraControlSettings.PushButtonPTZ, true),
            "OSDCaption" => (() => vm.OnOSDCaptionSettings(), w => Check(w, "CheckBoxTransparent"), () => settings.ServerSettings.CaptionSettings.Transparent, true),
            _ => (vm.OnDigitalPresets, async w =>
            {
                // A preset is added through its own dialog.
                var edit = await Shown(w, () => Press(w, "ButtonAdd"));
                First<TextBox>(edit).Text = "Door";
                Press(edit, "ButtonOK");
            }, () => string.Join(",", camera.DigitalPresets.Select(p => p.Name)), "Door"),
        };
        var dialog = await Shown(view, c.Open);
        Assert.IsNotType<MessageBoxWindowView>(dialog);
        await c.Edit(dialog);
        Press(dialog, "ButtonOK");
        await Until(() => !dialog.IsVisible);

        Assert.Equal(c.Expected, c.Value());
        view.Close();

        static Task Set(Window w, string name, int value) { Named<NumericUpDown>(w, name).Value = value; return Task.CompletedTask; }
        static Task Check(Window w, string name) { Named<CheckBox>(w, name).IsChecked = true; return Task.CompletedTask; }
    }

    [AvaloniaFact]
    public async Task CameraNameAndSpeed_RoundTripThroughSetSettingsAndGetSettings()
    {
        var (view, vm, settings) = await OpenWindow();
        vm.SelectedCameraItem = vm.CameraItems[3];
        Named<TextBox>(view, "TextBoxCameraName").Text = "Loading Bay";
        var dialog = await Shown(view, vm.OnRecordingSpeedSettings);
        Named<ComboBox>(dialog, "ComboBoxRecordSpeedAlarm").SelectedIndex = 3;   // one frame per 4 seconds
        Press(dialog, "ButtonOK");
        view.Close();

        Assert.True(await Service().SetSettings(settings));
        var camera = (await Service().GetSettings()).Settings!.CameraSetup.CameraSettings[3];
        Assert.Equal("Loading Bay", camera.Name);
        Assert.Equal("0.25", camera.RecordSpeeds.Alarm);
    }

    [AvaloniaFact]
    public async Task Apply_RefusesAnEmptyCameraName()
    {
        var (view, vm, _) = await OpenWindow();
        Named<TextBox>(view, "TextBoxCameraName").Text = "  ";

        Press(view, "ButtonApply");
        Assert.Equal("Camera names cannot be left blank.", await Message(view));
        Assert.True(vm.IsDirty);
        view.Close();
    }

    [AvaloniaFact]
    public async Task EditDigitalPreset_RefusesAnEmptyOrTakenName()
    {
        var (view, vm, _) = await OpenWindow();
        var dialog = await Shown(view, () => vm.ShowDialog(new EditDigitalPresetWindowViewModel(new VigilDigitalPreset(), ["Door"], 0, Service(), 1)));

        Press(dialog, "ButtonOK");
        Assert.Equal("Please enter a name.", await Message(dialog));
        First<TextBox>(dialog).Text = "Door";
        Press(dialog, "ButtonOK");
        Assert.Equal("Please enter a unique name.", await Message(dialog));
        Assert.True(dialog.IsVisible);
        view.Close();
    }

    [AvaloniaFact]
    public async Task ChangeCameraIP_RefusesAnOutOfRangeAddress()
    {
        var (view, vm, _) = await OpenWindow();
        var dialog = await Shown(view, () => vm.ShowDialog(new ChangeCameraIPWindowViewModel(new OnvifCamera(),
            new OnvifCameraNetworkInfo { IP = "10.0.0.7", SubnetMask = "255.255.255.0" }, "255.255.255.0", "u", "p", Service())));

        Named<TextBox>(dialog, "IPAddress").Text = "10.0.0.300";
        Dispatcher.UIThread.RunJobs();
        Assert.Equal("Invalid IP address.", Named<TextBlock>(dialog, "TextBlockError").Text);
        Assert.False(Named<Button>(dialog, "ButtonOK").IsEnabled);
        view.Close();
    }

    [AvaloniaFact]
    public async Task NetworkCamera_EnablingIsRefusedByTheLicenceAndCancelLeavesItOff()
    {
        var (view, vm, _) = await OpenWindow();

        var dialog = await Shown(view, () => Named<CheckBox>(view, "CheckBoxNetworkCamera").IsChecked = true);
        Press(dialog, "ButtonOK");
        Assert.Equal("IDS_IPCAMERA_REACH_LIMIT", await Message(dialog));
        Press(dialog, "ButtonCancel");
        Assert.False(vm.IsNetworkCamera);
        Assert.False(Named<CheckBox>(view, "CheckBoxNetworkCamera").IsChecked);
        view.Close();
    }

    [AvaloniaTheory]
    [InlineData("DetectCameras", "IDS_FAIL_DETECT_NETWORK_CAMERAS")]
    [InlineData("EncoderTab", "IDS_FAILED_TO_LOAD_ENCODER_SETTINGS")]
    [InlineData("VCASound", "Failed to retrieve sound files.")]
    [InlineData("VCAServerLogin", "Authentication failed.")]
    [InlineData("VCAServerChangeIP", "Failed to update network settings on the device.")]
    [InlineData("VCALicenses", "Failed to apply license key.")]
    public async Task DeviceDialog_EndsARequestTheServerCannotServeInItsOwnMessage(string dialogName, string message)
    {
        var (view, vm, _) = await OpenWindow();
        var ncsWindow = await Shown(view, vm.OnNetworkCameraSettings);
        var ncs = (NetworkCameraSettingsWindowViewModel)ncsWindow.DataContext!;
        var network = new VCANetwork { devices = { ["eth0"] = new() { ipv4 = new() { address = "10.0.0.9", subnet = "255.255.255.0", gateway = "10.0.0.1", method = "manual" } } } };
        var licences = new VCALicensesWindowViewModel("10.0.0.9", "u", "p", 0, new VCACapabilties(), Service()) { ActivationKey = "ABCD-1234" };

        Window owner = dialogName switch
        {
            "DetectCameras" => await Shown(ncsWindow, ncs.OnDetectCameras),
            "EncoderTab" => ncsWindow,
            "VCASound" => await Shown(ncsWindow, () => ncs.ShowDialog(new VCASoundWindowViewModel("10.0.0.9", "u", "p", 0, Service()))),
            "VCAServerLogin" => await Shown(view, () => vm.ShowDialog(new VCAServerLoginWindowViewModel(Service(), "10.0.0.9", 80) { Username = "u" })),
            "VCAServerChangeIP" => await Shown(view, () => vm.ShowDialog(new VCAServerChangeIPWindowViewModel(network, "eth0", 80, "u", "p", "10.0.0.2", "255.255.255.0", Service()))),
            _ => await Shown(view, () => vm.ShowDialog(licences)),
        };
        if (dialogName == "EncoderTab")
            ncs.SelectedTab = NetworkCameraSettingsWindowViewModel.SettingsTab.Encoder;
        if (dialogName is "VCAServerLogin" or "VCAServerChangeIP")
            Press(owner, "ButtonOK");
        if (dialogName == "VCALicenses")
            Press(owner, "Apply");

        Assert.Equal(message, await Message(owner));
        view.Close();
    }

    [AvaloniaTheory]
    [InlineData("EditVCARule", "Please enter a name of at least 3 characters.")]
    [InlineData("AxisScenario", "Please enter a name.")]
    [InlineData("FaceProfileGroups", "Please select at least one profile group.")]
    [InlineData("AudioChannelName", "You have specified a duplicate channel name: [Mic 1]. Please edit the channel name and ensure it is unique.")]
    public async Task AnalyticsDialog_RefusesAnIncompleteEntry(string dialogName, string message)
    {
        var (view, vm, _) = await OpenWindow();
        var rule = new EditVCARuleWindowViewModel();
        rule.InitVCAServerZone(true, new VCAZone(true) { detection = true }, new VCACapabilties());
        rule.SetVideoParameters(0, 1, Service());
        ViewModelBase dialogVM = dialogName switch
        {
            "EditVCARule" => rule,
            "AxisScenario" => new EditAxisScenarioWindowViewModel("10.0.0.5", 80, "root", "pw", new AxisScenario(), 0, 1, Service()),
            "FaceProfileGroups" => new SelectVCAFaceProfileGroupsWindowViewModel(new VCAFaceProfileGroups(), []),
            _ => new AudioChannelNameWindowViewModel("Audio Name", 15, ["Mic 1"]) { Name = "Mic 1" },
        };
        var dialog = await Shown(view, () => vm.ShowDialog(dialogVM));

        Press(dialog, "ButtonOK");
        Assert.Equal(message, await Message(dialog));
        Assert.False(dialogVM.OK);
        view.Close();
    }

    [AvaloniaFact]
    public async Task DeviceDialogs_ReturnTheirEntriesOnOK()
    {
        var (view, vm, _) = await OpenWindow();
        var arecont = new ArecontSettingsWindowViewModel(new NetworkCameraSettings(), "", 30);
        var login = new CameraLoginWindowViewModel();
        var tracker = new VCATrackerEngineWindowViewModel(new VCAEngineConfig { tracking_engine = "dl_people_tracker" }, true);
        var still = (await Service().GetStillShot(0, 352, 240, 80, false))!.ImageBytes!;

        var dialog = await Shown(view, () => vm.ShowDialog(arecont));
        First<Slider>(dialog).Value = 13;
        Press(dialog, "ButtonOK");
        Assert.Contains("quality=13", arecont.EncodedURL);

        dialog = await Shown(view, () => vm.ShowDialog(login));
        Named<TextBox>(dialog, "Username").Text = "root";
        Press(dialog, "ButtonOK");
        Assert.Equal("root", login.Username);

        dialog = await Shown(view, () => vm.ShowDialog(tracker));
        dialog.GetVisualDescendants().OfType<RadioButton>().First(r => r.Content as string == "DL Object Tracker").IsChecked = true;
        Press(dialog, "ButtonOK");
        Assert.Equal("Changing the tracker will reset all VCA settings. Continue?", await Message(dialog));
        Assert.Equal("dl_object_tracker", tracker.TrackingEngine);
        Assert.True(tracker.OK);

        dialog = await Shown(view, () => vm.ShowDialog(new ImageViewerWindowViewModel(still)));
        Assert.NotNull(dialog.GetVisualDescendants().OfType<Image>().First().Source);
        view.Close();
    }
}
