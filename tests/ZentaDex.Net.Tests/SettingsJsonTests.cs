using ZentaDex.Settings.Configuration;
using ZentaDex.Settings.Configuration.RelaysAlarms;
using ZentaDex.Settings.Configuration.Users;
using ZentaDex.Settings.Support;

namespace ZentaDex.Net.Tests;

public class SettingsJsonTests
{
    [Fact]
    public void ConfigurationRootSurvivesJsonRoundTrip()
    {
        var root = new VigilConfigurationRoot();
        root.Users.Users.Add(new VigilUser { Username = "admin", Password = "ABCD", PasswordHashed = true });
        root.Users.UserGroups["admin"] = new List<string> { "Administrators" };
        root.RelaysAlarms.DIODevices.Add(new VigilDIODevice { NumInputs = 8, InputNames = { "Door" } });
        root.RelaysAlarms.DIODevices.Add(new VigilDIODevice { NumInputs = 4 });
        root.CameraSetup.PushStillShotSettings.Path = "ftp://host/dir";
        root.MediaDrives.Destinations.Add(new() { Name = "Exports", Type = EnumDestinationType.ExportSilent });

        var back = VigilConfigurationRoot.FromJson(root.ToJson());

        Assert.True(back.SameAs(root));
        Assert.Equal("admin", back.Users.Users[0].Username);
        Assert.True(back.Users.Users[0].PasswordHashed);
        Assert.Equal(1, back.Users.AdministratorCount);
        Assert.Equal(12, back.RelaysAlarms.NumDigitalInputs);
        Assert.Equal("Door", back.RelaysAlarms.DIODevices[0].InputNames[0]);
        Assert.Equal("ftp://host/dir", back.CameraSetup.PushStillShotSettings.Path);
        Assert.Equal(EnumDestinationType.ExportSilentSend, back.MediaDrives.Destinations[0].Type);
    }

    [Fact]
    public void BadJsonGivesDefaultRoot()
    {
        var root = VigilConfigurationRoot.FromJson("{not json");
        Assert.NotNull(root.Users);
        Assert.Empty(root.Users.Users);
    }
}
