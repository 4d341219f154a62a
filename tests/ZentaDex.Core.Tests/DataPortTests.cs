/*
 * Drives one in-process server, shared by every test in the "Server" collection, by sending
 * commands through server.Ask and checking the answer with Field, Last and FieldNames. Because the
 * server and its settings are shared, several tests change state and then put it back, or check
 * only values they wrote themselves. CompositeLogin packs encoded inner requests into a login, and
 * Embedded decodes the matching answer entries back into parsers. Rss routes each settings
 * operator through a single remote-settings command whose first field is Operator.
 */
using ATLREQUESTLib;
using Vigil.PInvoke.Helpers;
using ZentaDex.Net;
using ZentaDex.Settings.Configuration;
using ZentaDex.Settings.Capabilities;
using ZentaDex.Tests;

namespace ZentaDex.Core.Tests;

/// <summary>The data port's jobs, each asked of the in-process server as a client asks it.</summary>
[Collection("Server")]
public class DataPortTests(ServerFixture fixture)
{
    /// <summary>
    /// The server accepts these credentials as a valid user, and the tests pass "wrong" as the
    /// password whenever they need a refusal.
    /// </summary>
    const string Admin = "admin", AdminPassword = "zentadex-admin";
    /// <summary>
    /// The server comes from the collection fixture, so state changed here, such as relays,
    /// brightness or sequences, is seen by later tests in the collection.
    /// </summary>
    readonly TestServer server = fixture.Server;

    [Theory]
    [InlineData("ePingServer", "Result")]
    [InlineData("eCheckServer", "Result")]
    [InlineData("eGetTimeStamp", "TimestampUTC")]
    [InlineData("eHardwareInfo", "CPUInfo")]
    [InlineData("eGetInfoforHMonitor", "UpSince")]
    [InlineData("eGetSettingsChangeTime", "SettingsChangeTimeUTC")]
    public void ServerFactsAnswer(string command, string field)
    {
        // Only presence is checked: a missing field reads as "", as the relay test shows, so any
        // non-empty value passes.
        Assert.NotEqual("", server.Ask(command).Field(field));
    }

    [Fact]
    public void PortSettingsAreTheListeningPorts()
    {
        // The plain Ask overload is compared with the data port, and the diagnostic port is proved
        // separately below.
        VigilParser answer = server.Ask("eGetPortSettings");
        Assert.Equal(server.DataPort.ToString(), answer.Field("DataPort"));
        Assert.Equal(server.DiagnosticPort.ToString(), answer.Field("DiagnosticPort"));
        // The ping goes to the reported diagnostic port, so the test shows that port is really
        // listening and not just reported.
        Assert.Equal("OK", server.Ask(new VigilRequest { ServerCommand = VigilRequest.Command.ePingServer }, server.DiagnosticPort).Field("Result"));
    }

    /// <summary>An unknown command string, and a known one the server refuses, get an answer with only the command.</summary>
    [Theory]
    [InlineData("eNoSuchCommand")]
    [InlineData("eMuxDetailsRequest")]
    public void UnansweredCommandGetsEmptyAnswer(string command)
    {
        VigilParser answer = server.Ask(command);
        // Exactly one field means the server echoed the command and added nothing, which is how a
        // refusal shows on this port.
        Assert.Equal(["Command"], answer.FieldNames);
        Assert.Equal(command, answer.Field("Command"));
    }

    /// <summary>Each value travels as the name of its first member and comes back to that value; other text does not.</summary>
    [Fact]
    public void CommandStringsRoundTrip()
    {
        var request = new Request();
        // Enum members can share a value, so fields are grouped by value and the first field
        // reflection returns is taken as the expected name.
        foreach (var first in typeof(eCommand).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static)
                     .GroupBy(f => (eCommand)f.GetValue(null)!).Select(g => g.First()))
        {
            eCommand value = (eCommand)first.GetValue(null)!;
            Assert.Equal(first.Name, request.CommandString(value));
            Assert.Equal(value, request.CommandEnum(first.Name));
        }
        // An unknown name maps to some value whose string is not that name, so unknown text cannot
        // round-trip.
        Assert.NotEqual("eNoSuchCommand", request.CommandString(request.CommandEnum("eNoSuchCommand")));
    }

    /// <summary>The licence stand-in refuses, so a valid login is logged on but failed; the server facts come with it.</summary>
    [Fact]
    public void LoginAnswersServerFactsBehindTheLicence()
    {
        VigilParser answer = server.Ask("eLogin", ("UserName", Admin), ("Password", AdminPassword));
        // A correct password gives logged_on True even though Result is Failed, so a successful
        // log-on and the login result are checked separately.
        Assert.Equal("True", answer.Last("logged_on"));
        Assert.Equal("Failed", answer.Last("Result"));
        Assert.Equal("True", answer.Last("IsLinux"));
        Assert.Equal(server.LivePort.ToString(), answer.Last("LivePort"));

        VigilParser refused = server.Ask("eLogin", ("UserName", Admin), ("Password", "wrong"));
        Assert.Equal("False", refused.Field("logged_on"));
    }

    /// <summary>
    /// Each embedded request of a composite login is answered inside the login's answer; the user's own requests
    /// (audio info) skip their password check only when the login itself succeeded.
    /// </summary>
    [Fact]
    public void CompositeLoginEmbedsEachAnswer()
    {
        // These inner requests carry no password (see CompositeLogin), so each one answering OK
        // depends on the login having succeeded.
        string[] embedded = ["eGetCameraNames", "eAudioChannelInfo", "eGetRelayStatus", "eGetCameraNamesForSearch",
            "eGetPOSPriorityCameras", "eGetPOSMappings", "eGetMotionAlarmedCams"];
        VigilParser answer = CompositeLogin(AdminPassword, embedded);
        // The "1" shows the server took the composite form, not a plain login.
        Assert.Equal("1", answer.Last("CompositeLoginSupported"));
        foreach (string command in embedded)
        {
            VigilParser inner = Embedded(answer, command);
            Assert.Equal(command, inner.Field("Command"));
            Assert.Equal("OK", inner.Last("Result"));
        }
        // The inner answer is a full parser of its own, so its channel fields can be read like a
        // direct reply.
        Assert.Equal("Camera 1", Embedded(answer, "eGetCameraNames").Field("Channel0Name"));

        VigilParser refused = CompositeLogin("wrong", "eAudioChannelInfo");
        // With a failed login the same inner request comes back holding only Command, the same
        // empty answer a wrong direct password gets.
        Assert.Equal(["Command"], Embedded(refused, "eAudioChannelInfo").FieldNames);
    }

    /// <summary>
    /// Builds the login's own parameters first, then one encoded request per command under
    /// CompositeEmbeddedCmdName[command]; for "eAudioChannelInfo" that key is
    /// CompositeEmbeddedCmdName[eAudioChannelInfo].
    /// </summary>
    VigilParser CompositeLogin(string password, params string[] embedded)
    {
        var login = new VigilRequest();
        foreach (var (key, value) in new[] { ("Command", "eLogin"), ("UserName", Admin), ("Password", password), ("IsCompositeCmd", "1") })
            login.AddParam(key, value);
        foreach (string command in embedded)
        {
            var inner = new VigilRequest();
            inner.AddParam("Command", command);
            // Only the user name is sent, so the inner request's password check has to be skipped
            // by the login's success.
            inner.AddParam("UserName", Admin);
            // The key format has to match the one Embedded reads back from the answer.
            login.AddParam($"CompositeEmbeddedCmdName[{command}]", RequestCompositeEncoder.EncodeRawData(inner.Data));
        }
        return server.Ask(login);
    }

    static VigilParser Embedded(VigilParser answer, string command)
    {
        // Decodes the answer entry under the same key CompositeLogin wrote, so a renamed key on
        // either side breaks both.
        var inner = new VigilParser { Data = RequestCompositeEncoder.DecodeRawData(answer.Last($"CompositeEmbeddedCmdName[{command}]")) };
        // Data is set first and DataEnd second, and the caller reads fields only after both.
        inner.DataEnd();
        return inner;
    }

    /// <summary>GETSERVERSETTINGS gives the settings and the capabilities as JSON; SETSERVERSETTINGS saves a change that reads back, and a camera control type is kept apart from the compression.</summary>
    [Fact]
    public void ServerSettingsSaveAndReadBack()
    {
        // IncludeCaps asks for the capabilities JSON along with the settings; the later read-back
        // omits it.
        VigilParser answer = Rss("GETSERVERSETTINGS", ("IncludeCaps", "True"));
        Assert.Equal("OK", answer.Field("Result"));
        ZentaDexCaps caps = ZentaDexCaps.FromJson(answer.Field("CapabilitiesJSON"));
        Assert.True(caps.IsLinux);
        Assert.Equal("12.40.0000", caps.ServerVersion);

        VigilConfigurationRoot settings = VigilConfigurationRoot.FromJson(answer.Field("SettingsJSON"));
        // The original values are saved before each edit so the finally block can restore the
        // shared server's settings.
        string siteName = settings.ServerSettings.SiteName;
        settings.ServerSettings.SiteName = "Changed Site";
        var network = settings.CameraSetup.CameraSettings[0].NetworkCameraSettings;
        // Both stream types are saved as one tuple and restored together in the finally block.
        var streams = (network.StreamType, network.SubStreamType);
        (network.StreamType, network.SubStreamType) = (1, 3);
        var control = settings.CameraSetup.CameraSettings[0].CameraControlSettings;
        (int controlType, string compression) = (control.Type, server.Ask("eGetCameraInfo").Field("Channel0Compression"));
        control.Type = 19;
        try
        {
            Assert.Equal("OK", Rss("SETSERVERSETTINGS", ("SettingsJSON", settings.ToJson())).Field("Result"));
            // The settings are fetched again from the server, not reused from the edited object,
            // so the check proves they were saved.
            VigilConfigurationRoot back = VigilConfigurationRoot.FromJson(Rss("GETSERVERSETTINGS").Field("SettingsJSON"));
            Assert.Equal("Changed Site", back.ServerSettings.SiteName);
            var backNetwork = back.CameraSetup.CameraSettings[0].NetworkCameraSettings;
            Assert.Equal((1, 3), (backNetwork.StreamType, backNetwork.SubStreamType));
            // Control type 19 must come back while channel 0's compression stays equal to the
            // value read before the save.
            Assert.Equal((19, compression), (back.CameraSetup.CameraSettings[0].CameraControlSettings.Type, server.Ask("eGetCameraInfo").Field("Channel0Compression")));
        }
        finally
        {
            // The same objects are set back and saved even when an assertion fails; the restore's
            // Result is not checked.
            settings.ServerSettings.SiteName = siteName;
            (network.StreamType, network.SubStreamType) = streams;
            control.Type = controlType;
            Rss("SETSERVERSETTINGS", ("SettingsJSON", settings.ToJson()));
        }
    }

    [Fact]
    public void OtherSettingsOperatorsAnswer()
    {
        // Brightness is written without checking the reply, then read back; channel 2 stays at 77
        // afterwards.
        Rss("SETTINGS", ("Operation", "SETBRIGHTNESS"), ("Channel", "2"), ("NewValue", "77"));
        Assert.Equal("77", Rss("SETTINGS", ("Operation", "GETBRIGHTNESS"), ("Channel", "2")).Field("Brightness"));
        // The camera count here matches the four cameras the other tests see.
        Assert.Equal("4", Rss("DVRCONFIG", ("Operation", "LOADCONFIG")).Field("c_nCameras"));
        Assert.Equal("1", Rss("MASTER", ("Operation", "MAXMONITORS"), ("Action", "GET")).Field("MaxMonitors"));
        Assert.Equal("0", Rss("REMOTEFILEVIEWER", ("Operation", "SESSIONINFO")).Field("SessionCount"));
        Assert.Equal("True", Rss("AUDIORECORDER", ("Operation", "CHANNELSTATUS"), ("Channel", "1")).Field("Active"));
        VigilParser push = Rss("TESTSERVERPUSHSETTINGS", ("Path", "ftp://host/dir"), ("FTPTimeout", "5"));
        // The tuple checks the FAIL result and that the error names the given path, both in one
        // assertion.
        Assert.Equal(("FAIL", true), (push.Field("Result"), push.Field("Error").Contains("ftp://host/dir")));
    }

    /// <summary>The engine is initialized (four cameras of the stand-in) and a capture start sets every channel capturing.</summary>
    [Fact]
    public void EngineStartsCapture()
    {
        Assert.Equal("OK", server.Ask("eCheckServer").Field("Result"));
        Assert.Equal("OK", server.Ask("eSetCameraInfo").Field("Result"));   // ends with StartCapture
        Assert.Equal("4", server.Ask("eGetCameraNames", ("UserName", Admin), ("Password", AdminPassword)).Field("camera_count"));
        // Channels 0 to 3 match the camera_count of 4 asserted just above.
        for (int channel = 0; channel < 4; channel++)
            Assert.Equal("True", Rss("RECORDER", ("Operation", "ISCHANNELCAPTURING"), ("Channel", channel.ToString())).Field("IsChannelCapturing"));
    }

    [Fact]
    public void CameraInfoSetIsReadBack()
    {
        Assert.Equal("OK", server.Ask("eSetCameraInfo", ("Channel1Mode", "2"), ("Channel1PushButtonPTZEnabled", "True")).Field("Result"));
        VigilParser info = server.Ask("eGetCameraInfo");
        Assert.Equal("2", info.Field("Channel1Mode"));
        Assert.Equal("True", info.Field("Channel1PushButtonPTZEnabled"));
        // Channel 0 staying at mode 0 shows the set changed only the channel named in the request.
        Assert.Equal("0", info.Field("Channel0Mode"));
    }

    [Fact]
    public void RecordingStopsStartsAndForces()
    {
        // Stopping and then starting again leaves channel 2 recording for later tests.
        server.Ask("eStartStopChannelRecording", ("Channel2Recording", "False"));
        Assert.Equal("False", server.Ask("eGetCameraNamesForService").Field("Channel2Active"));
        server.Ask("eStartStopChannelRecording", ("Channel2Recording", "True"));
        Assert.Equal("True", server.Ask("eGetCameraNamesForService").Field("Channel2Active"));
        Assert.Equal("OK", server.Ask("eForceRecord", ("Channel0Recording", "True")).Field("Result"));
    }

    [Fact]
    public void SequenceIsModifiedRunAndListed()
    {
        var modify = new VigilRequest();
        // The repeated keys are added in order, one camera and dwell pair per step, giving camera
        // 1 for 5 and camera 3 for 7, which matches Mon0Count 2.
        foreach (var (key, value) in new[] { ("Command", "eModifySequence"), ("Mon0Count", "2"), ("Mon0AutoStart", "True"),
                     ("Mon0CameraNumber", "1"), ("Mon0Dwell", "5"), ("Mon0CameraNumber", "3"), ("Mon0Dwell", "7") })
            modify.AddParam(key, value);
        server.Ask(modify);
        Assert.Equal("2", server.Ask("eGetSequenceNames").Field("Mon0Count"));

        Assert.Equal("RUNNING", server.Ask("eRunSequence", ("Monitor", "0"), ("Action", "START")).Field("Status"));
        Assert.Equal("True", server.Ask("eGetSequenceNames").Field("Mon0Running"));
        // Stopping again leaves monitor 0's sequence not running for later tests.
        server.Ask("eRunSequence", ("Monitor", "0"), ("Action", "STOP"));
        Assert.Equal("False", server.Ask("eGetSequenceNames").Field("Mon0Running"));
    }

    /// <summary>A relay set reads back in the relay status; a relay beyond the outputs is refused (no Result).</summary>
    [Fact]
    public void RelaySetReadsBack()
    {
        Assert.Equal("OK", server.Ask("eSetRelay", ("RelayNo", "2"), ("Enabled", "True")).Field("Result"));
        Assert.Equal("True", server.Ask("eGetRelayStatus").Field("Relay2Enabled"));
        // The relay is switched back off so the shared server ends as it began.
        server.Ask("eSetRelay", ("RelayNo", "2"), ("Enabled", "False"));
        Assert.Equal("False", server.Ask("eGetRelayStatus").Field("Relay2Enabled"));
        // Relay 9 is above the RelayCount of 4 reported elsewhere; the refusal has no Result,
        // which reads as "".
        Assert.Equal("", server.Ask("eSetRelay", ("RelayNo", "9"), ("Enabled", "True")).Field("Result"));
    }

    /// <summary>The handlers written for the routes the first commit lacked, each with the field it answers.</summary>
    [Theory]
    [InlineData("eAdjustRecordingToMaxIPS", "Result", "OK")]
    [InlineData("eAutoLoginAuth", "AutoLogon", "False")]
    [InlineData("eExportAuditingRequired", "ExportAuditingRequired", "False")]
    [InlineData("eGetRegisterInfo", "POSCount", "0")]
    [InlineData("eGetPOSPriorityCameras", "Result", "OK")]
    [InlineData("eGetPOSMappings", "Result", "OK")]
    [InlineData("eGetMotionAlarmedCams", "camera_count", "4")]
    [InlineData("eGetRelayStatus", "RelayCount", "4")]
    [InlineData("eCloseChannelFile", "Result", "OK")]
    [InlineData("eGetIPCameraSettings", "Channel", "0")]
    [InlineData("eAnalogOutput", "Result", "OK")]
    [InlineData("eGetMultiView", "Result", "NoMultiCamChannelSetUp")]
    [InlineData("eCloseMultiView", "Result", "NoPermission")]
    [InlineData("eEmailCommand", "Result", "FAIL")]
    public void AddedHandlersAnswer(string command, string field, string expected)
    {
        // Each command is sent with no parameters beyond the command itself.
        Assert.Equal(expected, server.Ask(command).Field(field));
    }

    [Theory]
    [InlineData("eAudioChannelInfo", "AudioChannelCount", "2")]
    [InlineData("eGetCameraNames", "camera_count", "4")]
    public void ChannelListsNeedAValidUser(string command, string field, string expected)
    {
        Assert.Equal(expected, server.Ask(command, ("UserName", Admin), ("Password", AdminPassword)).Field(field));
        // A wrong password gives the bare one-field answer, not a zero count.
        Assert.Equal(["Command"], server.Ask(command, ("UserName", Admin), ("Password", "wrong")).FieldNames);
    }

    /// <summary>A server-local export takes each camera's times, which hold colons themselves.</summary>
    [Fact]
    public void ServerLocalExportTakesEachCamerasTimes()
    {
        // Each value begins with the camera number and a colon, and the rest of the value, such as
        // the time, may hold further colons.
        Assert.Equal("OK", server.Ask("eExportCommand", ("Operation", "ServerLocalExport"), ("CameraNumber", "0"), ("StartTime", "0:2031-03-03 10:00:00"),
            ("EndTime", "0:2031-03-03 10:05:00"), ("FileName", "0:cam0.avi")).Field("Result"));
    }

    /// <summary>An acknowledgeable entry (level 30) leaves an unacknowledged error until the errors are cleared.</summary>
    [Fact]
    public void AcknowledgeableErrorsAreCleared()
    {
        server.Ask("eAuditLogCommand", ("Operation", "AddEntry"), ("Message", "test"), ("ErrorLevel", "30"));
        // The error added just above must show as unacknowledged before clearing can be checked.
        Assert.Equal("True", server.Ask("eAuditLogCommand", ("Operation", "HasUnacknowledgedErrors")).Field("HasUnacknowledgedErrors"));
        Assert.Equal("OK", server.Ask("eClearAcknowledgeableErrors").Field("Result"));
        Assert.Equal("False", server.Ask("eAuditLogCommand", ("Operation", "HasUnacknowledgedErrors")).Field("HasUnacknowledgedErrors"));
        // An operation name the audit command does not know gives FAIL.
        Assert.Equal("FAIL", server.Ask("eAuditLogCommand", ("Operation", "Other")).Field("Result"));
    }

    [Fact]
    public void LocalDatabaseQueryAnswersRows()
    {
        // The value of the first row's column comes back as a field named after the column.
        Assert.Equal("admin", server.Ask("eExecuteLocalDatabaseQuery", ("SQL", "SELECT account_username FROM users")).Field("account_username"));
        // An empty query is refused with FAIL rather than answered with no rows.
        Assert.Equal("FAIL", server.Ask("eExecuteLocalDatabaseQuery", ("SQL", "")).Field("Result"));
    }

    /// <summary>
    /// The collection expression puts Operator first and then the caller's fields, so
    /// Rss("SETTINGS", ("Operation", "GETBRIGHTNESS")) sends Operator=SETTINGS followed by
    /// Operation=GETBRIGHTNESS.
    /// </summary>
    VigilParser Rss(string op, params (string Key, string Value)[] fields)
        => server.Ask("eRemoteServerSettingsCommand", [("Operator", op), .. fields]);
}
