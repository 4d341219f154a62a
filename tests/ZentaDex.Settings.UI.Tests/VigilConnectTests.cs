/*
 * Tests the Server tab's VIGIL Connect section in a headless settings window against the shared
 * fixture's server. Each test's constructor points the relay list file at the server's VIGIL
 * Connect port on loopback, and Dispose puts back the file's earlier text, or deletes the file if
 * none existed. Open saves the section on with its alias, pushes the settings through the server
 * and selects the tab. The tests then drive the view-model commands and dialogs and compare the
 * messages shown. The "Server" collection keeps these tests from running in parallel on the one
 * file and server.
 */
using Xunit;
using Avalonia.Headless.XUnit;
using ZentaDex.Net;
using ZentaDex.Settings.UI.ViewModels;
using SettingsTab = ZentaDex.Settings.UI.ViewModels.SettingsWindowViewModel.SettingsTab;

namespace ZentaDex.Settings.UI.Tests;

/// <summary>
/// The Server tab's VIGIL Connect section and the login by alias, against the VIGIL Connect stand-in of the fixture's
/// server: the client's relay list points at it for each test, and the server has reported itself as "lab-north".
/// </summary>
[Collection("Server")]
public class VigilConnectTests : IDisposable
{
    const string RelayList = "/opt/belbeTec/VIGIL/.3x/vigilconnectservers.txt";
    readonly ServerFixture fixture;
    readonly string? relayList = File.Exists(RelayList) ? File.ReadAllText(RelayList) : null;

    public VigilConnectTests(ServerFixture fixture)
    {
        this.fixture = fixture;
        // CreateDirectory does nothing if the directory already exists.
        Directory.CreateDirectory(Path.GetDirectoryName(RelayList)!);
        File.WriteAllText(RelayList, $"127.0.0.1:{fixture.Server.VigilConnectPort}\n");
    }

    public void Dispose()
    {
        if (relayList == null) File.Delete(RelayList); else File.WriteAllText(RelayList, relayList);
    }

    /// <summary>Opens the section with VIGIL Connect saved on as "lab-north" and the server's report made (as at its start).</summary>
    async Task<SettingsWindow> Open()
    {
        var w = await SettingsWindow.Open(fixture, s => (s.ServerSettings.VigilConnectSettings.Enabled, s.ServerSettings.VigilConnectSettings.Alias) = (true, "lab-north"));
        await w.SendAndReadBack();
        new ATLVIGILLib.VigilConnect().Dispose();
        await w.Tab(SettingsTab.ServerSettings, "TabItemVigilConnect");
        return w;
    }

    [AvaloniaFact]
    public async Task AliasCheck_FindsTheOwnAliasFreeAndAnotherRecordersInUse()
    {
        // Registers a second recorder under "lab-south" before the window opens, so that alias is
        // already taken at the server when the check runs.
        var other = new VigilRequest { ServerCommand = VigilRequest.Command.eEasyLinkCommand };
        foreach (var (key, value) in new[] { ("SubCommand", "0"), ("SerialNumber", "0A0B0C0D0E0F"), ("Alias", "lab-south") })
            other.AddParam(key, value);
        await VigilSocket.GetParserAsync("127.0.0.1", fixture.Server.VigilConnectPort, other);
        var w = await Open();
        // The saved alias is still "lab-north", which belongs to this server, so it counts as
        // available rather than in use.
        w.VM.OnVigilConnectCheckAvailability();
        Assert.Equal("The alias is available.", await w.Message());
        w.VM.VigilConnectAlias = "lab-south";
        w.VM.OnVigilConnectCheckAvailability();
        Assert.Equal("The alias is already in use.", await w.Message());
        w.View.Close();
    }

    [AvaloniaFact]
    public async Task Region_IsSetAndReadBackTwice()
    {
        var w = await Open();
        foreach (int pick in new[] { 1, 2 })
        {
            // Two regions are set in turn, so each read-back must show the newest pick and not
            // merely the first change.
            var dialog = await w.Dialog<VigilConnectRegionWindowViewModel>(w.VM.OnVigilConnectRegionSettings);
            dialog.SelectedRegionItem = dialog.RegionItems[pick];
            await w.Press(dialog);
            // The reboot notice is asserted only on the first pick.
            if (pick == 1)
                Assert.StartsWith("A server reboot is required", await w.Message());
            // Gives the change time to reach the server before the region is read back.
            await SettingsWindow.Pump(500);
            Assert.Equal(dialog.RegionItems[pick], await ZentaDex.Settings.Support.VigilConnect.GetServerRegion(w.VM.ServerSerialNumber));
        }
        w.View.Close();
    }

    [AvaloniaFact]
    public async Task InformationWindow_ShowsTheDeviceStatus()
    {
        var w = await Open();
        var info = await w.Dialog<VigilConnectInformationWindowViewModel>(w.VM.OnVigilConnectVIGILConnectInfo);
        // Polls up to 100 times at 50 ms, about five seconds, until the status is no longer empty.
        for (int i = 0; i < 100 && info.DirectConnectionStatus == ""; i++)
            await SettingsWindow.Pump(50);
        Assert.Equal(("127.0.0.1", "Connected", fixture.Server.VigilConnectPort.ToString()), (info.InternalIP, info.DirectConnectionStatus, info.ServerPort));
        info.Close();
        w.View.Close();
    }

    /// <summary>The relay reaches the data port (which answers eCheckServer), and not a port where nothing listens.</summary>
    [AvaloniaFact]
    public async Task ConnectionTest_PassesForTheDataPortAndFailsForAClosedPort()
    {
        var w = await Open();
        // A free port has no listener, so the remote-update test must fail while the data port
        // passes.
        w.Settings.ServerSettings.IPPortSettings.RemoteUpdatePort = ZentaDex.Tests.TestServer.FreePort();
        var test = await w.Dialog<VigilConnectTestConnectionWindowViewModel>(w.VM.OnVigilConnectTestConnection);
        await test.RunTest();
        Assert.True(test.DataTestOK);
        Assert.True(test.RemoteUpdateTestFail);
        test.Close();
        w.View.Close();
    }

    [AvaloniaFact]
    public async Task ServerTest_SucceedsAndTheCustomerLoginIsRefused()
    {
        var w = await Open();
        w.VM.OnVigilConnectTest();
        Assert.Equal("The VIGIL Connect test has completed successfully.", await w.Message());
        var user = await w.Dialog<VigilConnectUserWindowViewModel>(w.VM.OnVigilConnectUserSettings);
        // The server refuses this token, which the login error checked below shows.
        user.CustomerToken = "customer";
        user.OnOK();
        Assert.StartsWith("Incorrect Account Username or Password.", await w.Message());
        user.Close();
        w.View.Close();
    }

    /// <summary>The alias leads to the server, whose answer is the licence's refusal; an unknown or empty alias is reported.</summary>
    [AvaloniaTheory]
    [InlineData("lab-north", "Login failed. The User Name or Password is incorrect.")]
    [InlineData("nobody", "Failed to find a ZentaDex with the specified VIGIL Connect Alias.")]
    [InlineData(" ", "Please enter a VIGIL Connect Alias.")]
    public async Task LoginWindow_ByAlias(string alias, string message)
    {
        var w = await Open();
        // The settings window is needed only to save the alias, so it closes before the login
        // dialog is tried on its own.
        w.View.Close();
        var vm = new AppLoginWindowViewModel { UseVigilConnect = true, VigilConnectAlias = alias, Username = "admin", Password = "zentadex-admin" };
        Assert.Equal(message, await LoginTests.PressOK(vm));
    }
}
