using Vigil.PInvoke;
using static Vigil.PInvoke.RegistryPInvokeUtil;

namespace ZentaDex.Lib.Tests;

/// <summary>The registry as 001 reaches it, through RegistryPInvokeUtil.</summary>
public class RegistryTests
{
    const int HKLM = (int)RegistryHive.LocalMachine;
    const string Key = @"SOFTWARE\ZENLELIX Tech\Vigil DVR\RegistryTests";

    [Fact]
    public void ValuesOutliveTheProcessAndKeysAreListedAndDeleted()
    {
        WriteStringValue(HKLM, Key + @"\Channel1", "Name", "Door");
        WriteIntValue(HKLM, @"Software\ZENLELIX Tech\Vigil DVR\RegistryTests\Channel2\", "Port", 80);

        Assert.Equal("Door", Store.RunChild(@"Software\Zenlelix Tech\Vigil DVR\RegistryTests\Channel1", "Name"));
        Assert.Equal(80, ReadIntValue(HKLM, Key.ToUpper() + @"\CHANNEL2", "port", 0));
        Assert.Equal(new[] { "Channel1", "Channel2" }, GetSubKeyNames(HKLM, Key));

        DeleteKey(HKLM, Key + @"\Channel1");

        Assert.False(KeyExists(HKLM, Key + @"\Channel1"));
        Assert.Equal("missing", Store.RunChild(Key + @"\Channel1", "Name"));
        Assert.Equal(new[] { "Channel2" }, GetSubKeyNames(HKLM, Key));
    }

    [Fact]
    public void MissingValuesGiveTheDefault()
    {
        Assert.Equal("x", ReadStringValue(HKLM, Key + @"\Nothing", "Name", "x"));
        Assert.Equal(7, ReadIntValue(HKLM, Key + @"\Nothing", "Count", 7));
        Assert.True(ReadBoolValue(HKLM, Key + @"\Nothing", "On", true));
        Assert.Equal(new[] { "a", "b" }, ReadMultiStringValue(HKLM, Key + @"\Nothing", "List", new[] { "a", "b" }));
    }
}
