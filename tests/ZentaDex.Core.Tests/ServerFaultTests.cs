using ZentaDex.Net;
using ZentaDex.Settings.Configuration;
using ZentaDex.Tests;

namespace ZentaDex.Core.Tests;

/// <summary>Multi-view, reboot, service health, e-mail and a settings save with bad JSON, asked of the test server's data port.</summary>
[Collection("Server")]
public class ServerFaultTests(ServerFixture fixture)
{
    readonly TestServer server = fixture.Server;

    [Fact]
    public void MultiViewIsClaimedRefusedToAnotherClientAndClosedByItsOwner()
    {
        VigilParser claim = server.Ask("eGetMultiView", ("Channel", "256"), ("GUID", "owner-guid"), ("IsSeizeLockedChannel", "1"),
            ("RowsCount", "1"), ("Row1SubChannelsCount", "1"), ("Row1SubChannel1Camera", "2"));
        Assert.Equal(("256", "OK"), (claim.Field("Channel"), claim.Field("Result")));
        Assert.Equal("IsLockedByAnotherClient", server.Ask("eGetMultiView", ("Channel", "256"), ("GUID", "other-guid")).Field("Result"));
        Assert.Equal("NoPermission", server.Ask("eCloseMultiView", ("Channel", "256"), ("GUID", "other-guid")).Field("Result"));
        Assert.Equal("OK", server.Ask("eCloseMultiView", ("Channel", "256"), ("GUID", "OWNER-GUID")).Field("Result"));
    }

    /// <summary>The service manager's reboot is recorded by the systemctl stand-in, never carried out.</summary>
    [Fact]
    public void RebootGoesToTheServiceManager()
    {
        string record = Path.Combine(server.Home, "run", "reboots");
        Assert.Equal("OK", server.Ask("eSystemReboot").Field("Result"));
        TestServer.WaitFor(() => File.Exists(record), "the reboot record", 10);
    }

    /// <summary>A service whose unit has failed is among the health monitor's critical errors until it runs again.</summary>
    [Fact]
    public void AFailedServiceIsReportedToTheHealthMonitor()
    {
        string unit = Path.Combine(server.Home, "run", "units", "vigil.stream.server");
        bool Reported()
        {
            VigilParser answer = server.Ask("eGetInfoforHMonitor");
            return answer.FieldNames.Any(n => n.StartsWith("ServerCriticalError") && answer.Field(n) == "[12457]NoStr");
        }
        File.WriteAllText(unit, "failed (Result: exit-code)\n");
        try { TestServer.WaitFor(Reported, "the failed service's critical error", 10); }
        finally { File.WriteAllText(unit, "active\n"); }
        TestServer.WaitFor(() => !Reported(), "the critical error to clear", 10);
    }

    [Fact]
    public void TestEmailReachesTheSmtpServerAndAClosedPortFails()
    {
        using var sink = new SmtpSink();
        (string, string)[] message = [("Operation", "TestEmail"), ("SMTPServerLocation", "127.0.0.1"), ("FromAddress", "dvr@site.test"),
            ("To", "ops@site.test;boss@site.test"), ("Subject", "Test subject"), ("Body", "Test body")];
        Assert.Equal("OK", server.Ask("eEmailCommand", [.. message, ("SMTPPort", sink.Port.ToString())]).Field("Result"));
        Assert.Equal(["<ops@site.test>", "<boss@site.test>"], sink.Recipients);
        Assert.Contains("Subject: Test subject", sink.Data);
        Assert.Contains("Test body", sink.Data);

        VigilParser failed = server.Ask("eEmailCommand", [.. message, ("SMTPPort", TestServer.FreePort().ToString())]);
        Assert.Equal("FAIL", failed.Field("Result"));
        Assert.Contains("Failure sending mail", failed.Field("Error"));
    }

    /// <summary>Missing or unparsable settings JSON is refused before any section is saved: the admin still logs on.</summary>
    [Fact]
    public void SettingsSaveWithBadJsonFailsAndChangesNothing()
    {
        string before = server.Ask("eRemoteServerSettingsCommand", ("Operator", "GETSERVERSETTINGS")).Field("SettingsJSON");
        Assert.Equal("FAIL", server.Ask("eRemoteServerSettingsCommand", ("Operator", "SETSERVERSETTINGS"), ("SettingsJSON", "{bad")).Field("Result"));
        Assert.Equal("FAIL", server.Ask("eSetServerSettings").Field("Result"));
        Assert.Equal(VigilConfigurationRoot.FromJson(before).Users.ToJson(),
            VigilConfigurationRoot.FromJson(server.Ask("eRemoteServerSettingsCommand", ("Operator", "GETSERVERSETTINGS")).Field("SettingsJSON")).Users.ToJson());
        Assert.Equal("True", server.Ask("eLogin", ("UserName", "admin"), ("Password", "zentadex-admin")).Last("logged_on"));
    }
}
