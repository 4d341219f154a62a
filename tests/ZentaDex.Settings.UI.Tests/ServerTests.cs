/*
 * ServerFixture holds one in-process TestServer that xUnit shares, through the "Server"
 * collection, across every test class that joins it, and it disposes the server at the end of the
 * run. ServerTests call that server directly through ZentaDexService on its data port, without any
 * window.
 */
using Xunit;
using ZentaDex.Tests;

namespace ZentaDex.Settings.UI.Tests;

/// <summary>The one in-process server of this test run (TestServer), on free ports.</summary>
public sealed class ServerFixture : IDisposable
{
    /// <summary>
    /// Created once per collection, so every test class in it sees the same server, ports and
    /// stored settings.
    /// </summary>
    public TestServer Server { get; } = new();

    public void Dispose() => Server.Dispose();
}

[CollectionDefinition("Server")]
public sealed class ServerCollection : ICollectionFixture<ServerFixture>;

[Collection("Server")]
public class ServerTests(ServerFixture fixture)
{
    /// <summary>
    /// A new service object is created on each access; it has no username or password set.
    /// </summary>
    ZentaDexService Service => new() { Host = "127.0.0.1", Port = fixture.Server.DataPort };

    [Fact]
    public async Task CheckLogin_TheServerRefusesAWrongPasswordAndAnUnlicensedLogin()
    {
        var wrong = await Service.CheckLogin("admin", "not-the-password");
        Assert.False(wrong.LoggedOn);
        Assert.False(wrong.UserLocked);
        // A refused password returns no server version at all.
        Assert.Equal("", wrong.ServerVersion);

        // The documented user is known (version, group, permissions come back), but the licence refuses the login.
        var admin = await Service.CheckLogin("admin", "zentadex-admin");
        // The login is refused here even though the user and password are accepted.
        Assert.False(admin.LoggedOn);
        Assert.Equal("12.40.0000", admin.ServerVersion);
        Assert.True(admin.IsAdmin);
        Assert.True(admin.IsLinux);
        Assert.Contains((int)SettingsUser.SettingsPerms.Settings, admin.Perms);
    }

    [Fact]
    public async Task GetSettings_ReturnsSettingsAndCaps()
    {
        var r = await Service.GetSettings();
        Assert.NotNull(r.Settings);
        Assert.NotNull(r.Caps);
        Assert.Equal("12.40.0000", r.Caps.ServerVersion);
        Assert.True(r.Caps.IsLinux);
    }
}
