/*
 * Drives the settings window's Apply, OK, Cancel and Reload actions against the shared in-process
 * server and checks what reaches the server and what the window shows afterwards. Each test opens
 * a window with SettingsWindow.Open, edits controls or view-model properties, calls a handler, and
 * then answers any dialog through Message. Waiting is done with loops built on
 * SettingsWindow.Pump, because the headless UI thread only runs its queued jobs when pumped.
 * RestartWhenAsked stands in for the restart the window requests by stopping and starting the
 * fixture's server.
 */
using Xunit;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Vigil.Avalonia.ViewModels;
using Vigil.Avalonia.Views;
using SettingsTab = ZentaDex.Settings.UI.ViewModels.SettingsWindowViewModel.SettingsTab;

namespace ZentaDex.Settings.UI.Tests;

/// <summary>
/// Joining the "Server" collection gives every test the same ServerFixture, and xUnit runs tests of
/// one collection one at a time, so tests never edit the server concurrently.
/// </summary>
[Collection("Server")]
public class SavingTests(ServerFixture fixture)
{
    /// <summary>
    /// Does what the integrity service and the start script do on RestartVigilService: when the window says it is
    /// restarting, the fixture's server is stopped and started again (a new up-since time).
    /// </summary>
    async Task RestartWhenAsked(SettingsWindow w)
    {
        // 2400 rounds of Pump(25) give roughly 60 seconds for the window to reach its restart
        // step.
        for (int i = 0; i < 2400; i++)
        {
            await SettingsWindow.Pump(25);
            // The busy dialog whose text starts with "Restarting ZentaDex" is the signal that the
            // settings were sent and a restart is being waited for.
            if (w.Windows().Any(x => x.DataContext is BusyWindowViewModel b && b.Text.StartsWith("Restarting ZentaDex")))
            {
                // Off the UI thread: Start waits for the server's answer to a ping.
                var restart = Task.Run(() => { fixture.Server.Stop(); Thread.Sleep(1100); fixture.Server.Start(); });
                // The UI thread keeps being pumped while the restart runs, so the window can go on
                // polling the server during the stop and start.
                while (!restart.IsCompleted)
                    await SettingsWindow.Pump(25);
                // Awaiting the finished task rethrows any exception from Stop or Start into the
                // test.
                await restart;
                return;
            }
        }
        // On timeout the message lists the text of every open busy or message dialog, which shows
        // where the save got stuck.
        throw new TimeoutException("no restart asked: " + string.Join(",", w.Windows().Select(x => x.DataContext switch { BusyWindowViewModel b => b.Text, MessageBoxWindowViewModel m => m.Message, var o => o?.ToString() })));
    }

    /// <summary>
    /// Polls every 25 ms for up to seconds × 40 rounds (60 seconds gives 2400) and then asserts
    /// once more, so a condition that never holds fails the test instead of passing silently.
    /// </summary>
    static async Task Until(Func<bool> condition, int seconds = 60)
    {
        for (int i = 0; i < seconds * 40 && !condition(); i++)
            await SettingsWindow.Pump(25);
        Assert.True(condition());
    }

    /// <summary>
    /// Reads the site name through a fresh service without the window's credentials, so the value
    /// comes from the server and not from the view model.
    /// </summary>
    async Task<string> ServerSiteName() => (await new ZentaDexService { Host = "127.0.0.1", Port = fixture.Server.DataPort }.GetSettings()).Settings!.ServerSettings.SiteName;

    [AvaloniaFact]
    public async Task Apply_SendsTheSettingsRestartsTheServerAndReloads()
    {
        var w = await SettingsWindow.Open(fixture);
        // Kept so the test can show that a real save replaced the change time the window loaded.
        string loadedChangeTime = w.VM.LastSettingsChangeTime;
        await w.Tab(SettingsTab.ServerSettings);
        // Six random hex characters make the name differ from anything an earlier test left on the
        // shared server.
        string site = "Site " + Guid.NewGuid().ToString("N")[..6];
        w.Find<TextBox>("TextBoxSiteName").Text = site;
        Assert.True(w.Find<Button>("ButtonApply").IsEffectivelyEnabled);
        await Task.Delay(1100); // the change time counts seconds

        w.VM.OnApply();
        await RestartWhenAsked(w);
        // The window clears IsDirty only after it has reloaded the settings following the restart.
        await Until(() => !w.VM.IsDirty);

        Assert.Equal(site, await ServerSiteName());
        Assert.Equal(site, w.Find<TextBox>("TextBoxSiteName").Text);
        Assert.NotEqual(loadedChangeTime, w.VM.LastSettingsChangeTime);
        // The window's change time must match the server's new one, so a later Apply does not
        // treat this save as someone else's.
        Assert.Equal((await w.Server.GetSettingsChangeTime()).ChangeTime, w.VM.LastSettingsChangeTime);
        // No busy or message dialog may still be open once the save has finished.
        Assert.Empty(w.Windows());
        w.View.Close();
    }

    [AvaloniaFact]
    public async Task Apply_RefusesWhatTheChecksReject_AndSendsNothing()
    {
        var w = await SettingsWindow.Open(fixture);
        string site = await ServerSiteName(), changeTime = w.VM.LastSettingsChangeTime;

        await w.Tab(SettingsTab.ServerSettings);
        // A name of only spaces counts as empty.
        w.Find<TextBox>("TextBoxSiteName").Text = "  ";
        w.VM.OnApply();
        Assert.Equal("Please enter a site name.", await w.Message());

        // The site name is put back so that the next Apply fails only on the NTP check.
        w.Find<TextBox>("TextBoxSiteName").Text = site;
        await w.Tab(SettingsTab.OSSettings);
        w.VM.NTPServer = "";
        w.VM.TimeSyncEnabled = true;
        // Apply is called from another tab so the test can show that the window jumps to the tab
        // holding the rejected field.
        await w.Tab(SettingsTab.CameraSetup);
        w.VM.OnApply();
        Assert.Equal("Please enter an NTP server.", await w.Message());
        Assert.Equal(SettingsTab.OSSettings, w.VM.SelectedSettingsTab);

        // An unchanged server change time proves that neither rejected Apply sent anything.
        Assert.Equal(changeTime, (await w.Server.GetSettingsChangeTime()).ChangeTime);
        Assert.True(w.VM.IsDirty);
        // IsDirty is cleared before closing so the window is not left holding unsaved edits.
        w.VM.IsDirty = false;
        w.View.Close();
    }

    [AvaloniaFact]
    public async Task Apply_AsksBeforeOverwritingASaveMadeSinceTheLoad()
    {
        var w = await SettingsWindow.Open(fixture);
        string site = await ServerSiteName();
        // An old change time makes the server's current one look newer, which is the condition for
        // the overwrite warning.
        w.VM.LastSettingsChangeTime = "2000-01-01 00:00:00";
        w.VM.SiteName = "Overwritten";

        w.VM.OnApply();
        // Answering No must stop the save.
        Assert.Contains("changed by another user", await w.Message(no: true));
        // The pause gives a wrongly continued save time to reach the server before the site name
        // is checked.
        await SettingsWindow.Pump(500);

        Assert.Equal(site, await ServerSiteName());
        w.VM.IsDirty = false;
        w.View.Close();
    }

    [AvaloniaFact]
    public async Task OK_SavesOnlyWhenSomethingWasEdited()
    {
        var w = await SettingsWindow.Open(fixture);
        string changeTime = w.VM.LastSettingsChangeTime;
        // Tabs that rebuild their lists on opening do not count as edits.
        await w.Tab(SettingsTab.RelaysAlarms);
        await w.Tab(SettingsTab.Users);
        Assert.False(w.VM.IsDirty);
        Assert.False(w.Find<Button>("ButtonApply").IsEffectivelyEnabled);

        w.VM.OnOK();
        // With nothing edited, OK must close the window within 10 seconds and without a save,
        // which the unchanged change time confirms.
        await Until(() => !w.View.IsVisible, 10);
        Assert.Equal(changeTime, (await w.Server.GetSettingsChangeTime()).ChangeTime);
    }

    [AvaloniaFact]
    public async Task CancelAndReload_AskFirstWhenThereAreChanges()
    {
        var w = await SettingsWindow.Open(fixture);
        await w.Tab(SettingsTab.ServerSettings);
        var watchdog = w.Find<CheckBox>("CheckBoxWatchdogEnabled");
        // The original state is kept so the test can check that Reload restores it.
        bool was = watchdog.IsChecked == true;
        watchdog.IsChecked = !was;

        w.VM.OnCancel();
        // No leaves the window open with its edits.
        Assert.Equal("There are unsaved changes. Continue without saving?", await w.Message(no: true));
        Assert.True(w.View.IsVisible);

        w.VM.OnReload();
        // Yes to the same prompt on Reload discards the edit and reloads from the server.
        Assert.Equal("There are unsaved changes. Continue without saving?", await w.Message());
        await Until(() => !w.VM.IsDirty);
        Assert.Equal(was, watchdog.IsChecked == true);
        w.View.Close();
    }

    [AvaloniaFact]
    public async Task OK_AfterAChangeNeedingAReboot_SavesThenPromptsAndRebootsOnExit()
    {
        var w = await SettingsWindow.Open(fixture);
        // Flipping this value is the edit that needs a reboot.
        w.VM.NTSCCameras = !w.VM.NTSCCameras;

        w.VM.OnOK();
        await RestartWhenAsked(w);
        Assert.Equal("ZentaDex will now be rebooted.", await w.Message());
        await Until(() => !w.View.IsVisible, 20);
        // The reboot flag is reset once the reboot has been requested on exit.
        Assert.False(w.VM.ServerRebootOnExit);
        // The service manager's stand-in records the reboot.
        await Until(() => File.Exists(Path.Combine(fixture.Server.Home, "run", "reboots")), 10);
    }

    [AvaloniaFact]
    public async Task Apply_GivesUpWaitingForTheRestartAfterThreeMinutes()
    {
        // Nothing restarts the fixture's server here, so its up-since time never changes.
        var w = await SettingsWindow.Open(fixture);
        string site = "Site " + Guid.NewGuid().ToString("N")[..6];
        w.VM.SiteName = site;

        w.VM.OnApply();
        // 240 seconds is longer than the three minutes the window waits before reporting the
        // failed restart.
        Assert.Equal("Failed to restart ZentaDex.", await w.Message(seconds: 240));
        // The settings did reach the server; only the restart was never seen.
        Assert.Equal(site, await ServerSiteName());
        // The window stays dirty because its save never completed.
        Assert.True(w.VM.IsDirty);
        w.VM.IsDirty = false;
        w.View.Close();
    }
}
