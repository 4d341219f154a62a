using ZentaDex.Core.Utils;
using ZentaDex.Net;
using ZentaDex.Settings.Configuration;
using ZentaDex.Tests;

namespace ZentaDex.Core.Tests;

/// <summary>The recorder's side of VIGIL Connect against the stand-in relay the test server reports to.</summary>
[Collection("Server")]
public class VigilConnectTests(ServerFixture fixture)
{
    readonly TestServer server = fixture.Server;

    /// <summary>Saves VIGIL Connect on with an alias (as the Server tab does) and has the server report itself.</summary>
    void Enable(string alias)
    {
        var settings = VigilConfigurationRoot.FromJson(Rss("GETSERVERSETTINGS").Field("SettingsJSON"));
        settings.ServerSettings.VigilConnectSettings.Enabled = true;
        settings.ServerSettings.VigilConnectSettings.Alias = alias;
        Assert.Equal("OK", Rss("SETSERVERSETTINGS", ("SettingsJSON", settings.ToJson())).Field("Result"));
        Assert.Equal("OK", server.Ask("eVCMCommand", ("Operation", "UpdateVigilConnect")).Field("Result"));
    }

    [Fact]
    public void TheReportedRecorderIsFoundByItsAliasAndTested()
    {
        Enable("core-north");
        VigilParser found = Relay(("SubCommand", "2"), ("Alias", "core-north"));
        Assert.Equal(("1", "127.0.0.1", server.DataPort.ToString()), (found.Field("Result"), found.Field("IP"), found.Field("DataPort")));
        Assert.Equal("Success", Rss("VIGILCONNECT", ("Operation", "TESTVIGILCONNECT"), ("Alias", "core-north")).Field("Result"));
        Assert.Equal("FailedToConnectDvr", Rss("VIGILCONNECT", ("Operation", "TESTVIGILCONNECT"), ("Alias", "nobody")).Field("Result"));
    }

    /// <summary>The critical-error check flags the alias once another recorder holds it, and clears when it is free again.</summary>
    [Fact]
    public void DuplicateAliasIsFlaggedWhenAnotherSerialHoldsIt()
    {
        Relay(("SubCommand", "0"), ("SerialNumber", "0A0B0C0D0E0F"), ("Alias", "core-taken"), ("IP", "127.0.0.1"));
        Enable("core-taken");
        Assert.Equal(1, VigilConnectUtil.CheckDuplicateAliasName(true));
        Enable("core-free");
        Assert.Equal(0, VigilConnectUtil.CheckDuplicateAliasName(true));
    }

    VigilParser Relay(params (string Key, string Value)[] fields)
    {
        var request = new VigilRequest { ServerCommand = VigilRequest.Command.eEasyLinkCommand };
        foreach (var (key, value) in fields)
            request.AddParam(key, value);
        return server.Ask(request, server.VigilConnectPort);
    }

    VigilParser Rss(string op, params (string Key, string Value)[] fields)
        => server.Ask("eRemoteServerSettingsCommand", [("Operator", op), .. fields]);
}
