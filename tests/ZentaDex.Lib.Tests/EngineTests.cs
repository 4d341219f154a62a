using System.Security.Cryptography;
using System.Text;
using ATLMACLib;
using ATLVIGILLib;
using Vigil.Localization;
using Vigil.PInvoke;

namespace ZentaDex.Lib.Tests;

/// <summary>The recorder's settings, engine objects, licensing and language module as 001 uses them.</summary>
public class EngineTests
{
    [Fact]
    public void SettingsKeepPlainIndexedAndOneBasedValues()
    {
        using (var s = new ATLVIGILLib.Settings())
        {
            s.SiteName = "Shop";
            s.COMBaudRate[2] = eCOMBaudRate.e19200;
            string[] names = s.CameraNames;
            names[1] = "Door";
            s.CameraNames = names;
        }

        using var again = new ATLVIGILLib.Settings();
        Assert.Equal("Shop", again.SiteName);
        Assert.Equal(eCOMBaudRate.e19200, again.COMBaudRate[2]);
        Assert.Equal(eCOMBaudRate.e1200, again.COMBaudRate[1]);
        Assert.Equal(again.Cameras + 1, again.CameraNames.Length);
        Assert.Equal("Door", again.CameraNames[1]);
    }

    [Fact]
    public void MasterAndRecorderStartAndStop()
    {
        using var master = new Master();
        string version = master.GetVersion(0).ToString();
        int cookie = BitConverter.ToInt32(MD5.HashData(Encoding.UTF8.GetBytes(version)), 0);
        Assert.NotEqual(0, master.GetVersion(cookie));
        master.Initialize();
        Assert.Equal(0, master.GetVersion(cookie));

        using var recorder = new Recorder();
        recorder.StartRecorder();
        recorder.ChannelActive(0, true);
        Assert.Equal(master.CameraCount + 1, recorder.ActiveCameras.Length);
        Assert.True(recorder.IsChannelRecording(0));
        using (recorder.AlarmManager) { }
        using (recorder.AlarmManager) { }
        recorder.StopRecorder();
        Assert.False(recorder.IsChannelRecording(0));
    }

    [Fact]
    public void LicensingRefuses()
    {
        string mac = new MAC().GetMacAddress();
        string param = "19A77CD7-63EE-456c-8F1E-DBAE2A86EE8D";

        Assert.Equal(0, vigil.IsModuleRegistered(9, ref mac, ref param));
        Assert.Equal(0, vigil.TrialDayLeft(9, ref mac, ref param));
        Assert.Equal(0, vigil.AllowedToRegister());
    }

    [Fact]
    public void LanguageModuleLoadsAndHasNoStrings() => Assert.Equal("[10091]NoStr", Languages.GetLanString(10091));
}
