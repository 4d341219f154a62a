/*
 * Wraps each server operation of the settings client as one request and reply. Each public method
 * builds an ordered list of key/value fields and passes it to Send, directly or through Rss for
 * RemoteServerSettings commands. Send turns each value into text with Text, adds the fields to a
 * VigilRequest and sends it to the shared Host and Port through VigilSocket.GetParserAsync. The
 * parsed reply is wrapped in an Answer, whose lookups scan every row. Methods then map the answer
 * into bools or the small result classes, and treat a null answer (no reply) as failure or as
 * empty data.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using ZentaDex.Net;
using ZentaDex.Settings.Capabilities;
using ZentaDex.Settings.Configuration;
using ZentaDex.Settings.Configuration.CameraSetup;
using ZentaDex.Settings.Configuration.ExternalAnalytics;
using ZentaDex.Settings.Support;
using Command = ZentaDex.Net.VigilRequest.Command;

namespace ZentaDex.Settings.UI;

/// <summary>
/// The settings client's server API: each call is one request over the data port (VigilSocket,
/// which also handles VigilConnect relay addresses) to the handler that serves it.
/// </summary>
public partial class ZentaDexService
{
    public string Host { get; set; } = "";
    /// <summary>
    /// Default data port; Send reads Host and Port on every call, so changing either redirects the
    /// next request.
    /// </summary>
    public int Port { get; set; } = 22801;
    public string Username { get; set; } = "";
    public string Password { get; set; } = "";
    public string VigilConnectAlias { get; set; } = "";
    public bool IsLinux { get; set; }
    public bool IsLocal { get; set; }

    #region Transport

    /// <summary>The parsed answer; the server may spread one answer over several rows.</summary>
    private sealed class Answer(VigilParser parser)
    {
        /// <summary>Every non-empty value of a field, row by row.</summary>
        public List<string> All(string name)
        {
            // MoveFirst rewinds the parser on every call, so lookups never depend on where an
            // earlier scan left the cursor. The cost is that each indexer read rescans all rows.
            // Rows where the field is missing or empty are skipped, so two fields read with All
            // can give lists of different lengths.
            var values = new List<string>();
            for (parser.MoveFirst(); !parser.IsEOF(); parser.MoveNext())
                if (parser.Field(name) is { Length: > 0 } v)
                    values.Add(v);
            return values;
        }

        /// <summary>The first non-empty value of a field, "" when there is none.</summary>
        public string this[string name] => All(name).FirstOrDefault() ?? "";

        /// <summary>
        /// Because the indexer takes the first non-empty value, a later row's Result=OK is ignored
        /// when an earlier row carries another code. For example, rows "Failed" then "OK" give
        /// false.
        /// </summary>
        public bool Ok => this["Result"] == "OK";

        /// <summary>
        /// Only text that bool.TryParse reads as true counts. "True" and "true" pass; "1", "yes" or
        /// a missing field give false.
        /// </summary>
        public bool Is(string name) => bool.TryParse(this[name], out bool b) && b;

        public T? Json<T>(string name = "JSON") where T : class
        {
            // A missing field and malformed JSON both give null. Only JsonException is caught, so
            // any other exception from the serializer still reaches the caller.
            try { return this[name] is { Length: > 0 } json ? JsonSerializer.Deserialize<T>(json) : null; }
            catch (JsonException) { return null; }
        }

        public byte[]? Bytes(string name)
        {
            // Invalid Base64 is treated like a missing field, so callers cannot tell the two
            // apart.
            try { return this[name] is { Length: > 0 } b64 ? Convert.FromBase64String(b64) : null; }
            catch (FormatException) { return null; }
        }
    }

    /// <summary>
    /// Arm order matters. Enum must come before IFormattable because enums implement IFormattable
    /// and would otherwise go out as their names; this way an enum member with value 3 is sent as
    /// "3". Numbers use the invariant culture, so 1.5 goes out as "1.5" on every locale. bool goes
    /// out as "True"/"False", byte arrays as Base64, and anything else as JSON of its runtime type.
    /// </summary>
    private static string Text(object? value) => value switch
    {
        null => "",
        string s => s,
        bool b => b.ToString(),
        Enum e => Convert.ToInt64(e).ToString(),
        byte[] bytes => Convert.ToBase64String(bytes),
        IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
        _ => JsonSerializer.Serialize(value, value.GetType()),
    };

    /// <summary>Builds, sends and parses one request; null when the server could not be reached.</summary>
    private async Task<Answer?> Send(Command command, (string Key, object? Value)[] fields, int timeoutSeconds = 60,
        Action<int, int>? progress = null, CancellationToken cancelToken = default)
    {
        var request = new VigilRequest { ServerCommand = command };
        // Fields are added in array order, which keeps Operator and Operation ahead of the extra
        // fields that Rss appends.
        foreach (var (key, value) in fields)
            request.AddParam(key, Text(value));

        // A null parser becomes a null Answer. Callers use this to tell "no reply" apart from a
        // reply that reports failure.
        VigilParser? parser = await VigilSocket.GetParserAsync(Host, Port, request, timeoutSeconds, progress, cancelToken: cancelToken);
        return parser == null ? null : new Answer(parser);
    }

    /// <summary>A RemoteServerSettings request: the handler dispatches on Operator, then Operation.</summary>
    private Task<Answer?> Rss(string op, string operation, params (string Key, object? Value)[] fields)
        => Send(Command.eRemoteServerSettingsCommand, [("Operator", op), ("Operation", operation), .. fields]);

    #endregion

    #region Session, settings, service control

    public async Task<CheckLoginResult> CheckLogin(string username, string password)
    {
        // ComputerName and ClientID both carry the local machine name.
        Answer? a = await Send(Command.eLogin, [("UserName", username), ("Password", password),
            ("ComputerName", Environment.MachineName), ("ClientID", Environment.MachineName)]);
        // On no reply, the default result leaves LoggedOn null and every flag false, so the caller
        // can tell "unreachable" from "rejected".
        if (a == null)
            return new CheckLoginResult();

        // IsAdmin is true either for the failsafe flag or for a group named Administrators in any
        // letter case.
        string group = a["GroupName"];
        // PermID values that are not numbers become -1 rather than being dropped, so Perms keeps
        // one entry per non-empty PermID row. ServerVersion joins the three parts, e.g. 5, 2 and 7
        // give "5.2.7"; with no major part it stays "".
        return new CheckLoginResult
        {
            // An expired licence is answered logged_on=True with Result=Failed: a failed login.
            LoggedOn = a.Is("logged_on") && a.Ok,
            UserLocked = a["Result"] == "Invalid",
            GroupName = group,
            IsAdmin = a.Is("IsFailsafeAdmin") || group.Equals("Administrators", StringComparison.OrdinalIgnoreCase),
            Perms = a.All("PermID").Select(p => int.TryParse(p, out int id) ? id : -1).ToList(),
            ServerVersion = a["server_version_major"] is { Length: > 0 } major
                ? $"{major}.{a["server_version_minor"]}.{a["server_version_revision"]}" : "",
            IsLinux = a.Is("IsLinux"),
        };
    }

    public async Task<GetSettingsResult> GetSettings()
    {
        // Goes through Send rather than Rss to get a 120 s timeout. IncludeCaps is sent as "True".
        Answer? a = await Send(Command.eRemoteServerSettingsCommand,
            [("Operator", "GETSERVERSETTINGS"), ("Operation", ""), ("IncludeCaps", true)], 120);
        // No reply and an empty field both give "", so Settings and Caps can each end up null on
        // their own.
        string settings = a?["SettingsJSON"] ?? "", caps = a?["CapabilitiesJSON"] ?? "";
        return new GetSettingsResult
        {
            Settings = settings.Length > 0 ? VigilConfigurationRoot.FromJson(settings) : null,
            Caps = caps.Length > 0 ? ZentaDexCaps.FromJson(caps) : null,
        };
    }

    /// <summary>
    /// True only when the server answered and its first Result is OK; an unreachable server gives
    /// false.
    /// </summary>
    public async Task<bool> SetSettings(VigilConfigurationRoot settings)
        => (await Send(Command.eRemoteServerSettingsCommand,
            [("Operator", "SETSERVERSETTINGS"), ("Operation", ""), ("SettingsJSON", settings.ToJson())], 120))?.Ok == true;

    /// <summary>
    /// The UTC time is passed on as raw text without parsing.
    /// </summary>
    public async Task<SettingsChangeTimeResult> GetSettingsChangeTime()
        => new() { ChangeTime = (await Send(Command.eGetSettingsChangeTime, []))?["SettingsChangeTimeUTC"] ?? "" };

    /// <summary>When the server service started; null while it is down or not initialized.</summary>
    public async Task<DateTime?> GetUpSince()
        => DateTime.TryParseExact((await Send(Command.eGetInfoforHMonitor, [], 10))?["UpSince"], "yyyy-MM-dd HH:mm:ss",
            CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime upSince) ? upSince : null;

    /// <summary>
    /// The answer is discarded, so the caller cannot tell whether the restart was accepted.
    /// </summary>
    public async Task RestartVigilService() => await Rss("SETTINGS", "RESTARTVIGILSERVICE");

    /// <summary>
    /// Sends the client's current Username as the user requesting the reboot.
    /// </summary>
    public async Task Reboot() => await Send(Command.eSystemReboot, [("Source", "VSMU"), ("User", Username)]);

    /// <summary>
    /// The caller picks the timeout, unlike most calls here, which use Send's 60 s default.
    /// </summary>
    public async Task<bool> PingServer(int timeoutSeconds) => (await Send(Command.ePingServer, [], timeoutSeconds))?.Ok == true;

    public async Task<bool> TestWatchdog() => (await Rss("MASTER", "TESTWATCHDOG"))?.Ok == true;

    public async Task<bool> ResetInvalidLogins() => (await Rss("RESETINVALIDLOGINS", ""))?.Ok == true;

    public async Task<bool> ResetInitialFootageDate() => (await Rss("RESETINITIALFOOTAGEDATE", ""))?.Ok == true;

    /// <summary>The server may wait up to 180 s for the time sync to finish.</summary>
    public async Task<bool> TestNTP(string server)
        => (await Send(Command.eRemoteServerSettingsCommand, [("Operator", "TESTNTP"), ("Operation", ""), ("Server", server)], 200))?.Ok == true;

    public async Task<bool> RunNetTimeSync(string server) => (await Rss("RUNNETTIMESYNC", "", ("Server", server)))?.Ok == true;

    public async Task<TestVigilConnectResult> TestVigilConnect(string alias)
    {
        // RequestSent is true whenever any reply came back, even when Result holds a failure code.
        Answer? a = await Send(Command.eRemoteServerSettingsCommand,
            [("Operator", "VIGILCONNECT"), ("Operation", "TESTVIGILCONNECT"), ("Alias", alias)], 120);
        // The test's own code comes first; the handler's closing Result=OK follows in a later row.
        return new TestVigilConnectResult { RequestSent = a != null, Result = a?["Result"] ?? "" };
    }

    public async Task<TestServerPushSettingsResult> TestServerPushSettings(string path, string username, string password, int ftpTimeout)
    {
        // ftpTimeout is sent as invariant text. Error stays "" both on success and on no reply.
        Answer? a = await Send(Command.eRemoteServerSettingsCommand, [("Operator", "TESTSERVERPUSHSETTINGS"), ("Operation", ""),
            ("Path", path), ("Username", username), ("Password", password), ("FTPTimeout", ftpTimeout)], 120);
        return new TestServerPushSettingsResult { Success = a?.Ok == true, Error = a?["Error"] ?? "" };
    }

    public async Task<TestEmailResult> TestEmail(VigilEmailSMTPAuthType authType, string server, int port, bool ssl, bool tls, bool authRequired,
        string user, string password, string outlookTenantId, string googleRefreshToken, string fromName, string fromAddress,
        string to, string cc, string bcc, string subject, string body)
    {
        // authType is sent as its numeric value through Text. Every SMTP field is sent even when
        // authRequired is false.
        Answer? a = await Send(Command.eEmailCommand, [("Operation", "TestEmail"), ("SMTPAuthType", authType), ("SMTPServerLocation", server),
            ("SMTPPort", port), ("SMTPSSLRequired", ssl), ("SMTPTLSRequired", tls), ("SMTPAuthenticationRequired", authRequired),
            ("SMTPUser", user), ("SMTPPassword", password), ("OutlookTenantID", outlookTenantId), ("GoogleRefreshToken", googleRefreshToken),
            ("FromName", fromName), ("FromAddress", fromAddress), ("To", to), ("Cc", cc), ("Bcc", bcc), ("Subject", subject), ("Body", body)], 120);
        return new TestEmailResult { Success = a?.Ok == true, Error = a?["Error"] ?? "" };
    }

    #endregion

    #region Live video, cameras, sequences, analog out

    public async Task<GetStillShotResponse?> GetStillShot(int camera, int width, int height, int quality, bool withMotion)
    {
        // The short 15 s timeout keeps a stalled capture from holding a live view for long; on no
        // reply the method returns null.
        Answer? a = await Send(Command.eRemoteServerSettingsCommand, [("Operator", "RECORDER"), ("Operation", "GETSTILLSHOT"),
            ("Camera", camera), ("Width", width), ("Height", height), ("Quality", quality), ("WithMotion", withMotion)], 15);
        if (a == null)
            return null;

        // Motion is split on commas, semicolons and spaces, and tokens that are not numbers become
        // 0. For example, "3, 0;7 x" gives [3, 0, 7, 0]. An empty field gives null.
        string motion = a["Motion"];
        return new GetStillShotResponse
        {
            ImageBytes = a.Bytes("ImageBytes"),
            Motion = motion.Length == 0 ? null
                : motion.Split([',', ';', ' '], StringSplitOptions.RemoveEmptyEntries).Select(m => int.TryParse(m, out int v) ? v : 0).ToArray(),
            NotCapturing = a["Error"] == "Not capturing",
        };
    }

    public async Task OverrideFrameRate(int camera, bool enable)
        => await Rss("RECORDER", "OVERRIDEFRAMERATE", ("Channel", camera), ("NewValue", enable));

    public async Task SetLiveChannelImageLevels(List<VigilCameraSettings> channels)
    {
        // Sends six requests per channel, one after another, so n channels cost 6n round trips.
        // Answers are ignored, and a request that gets no reply does not stop the remaining ones.
        foreach (VigilCameraSettings c in channels)
            foreach (var (operation, value) in new[] { ("SETBRIGHTNESS", c.Brightness), ("SETCONTRAST", c.Contrast), ("SETSHARPNESS", c.Sharpness),
                ("SETHUE", c.Hue), ("SETSATURATIONU", c.SaturationU), ("SETSATURATIONV", c.SaturationV) })
                await Rss("SETTINGS", operation, ("Channel", c.Channel), ("NewValue", value));
    }

    public async Task<VigilCameraControlCapsEx?> GetCameraControlCapsEx(int controlType, int camera)
        => (await Rss("GETCAMERACONTROLCAPSEX", "", ("ProtocolType", controlType), ("CameraNumber", camera)))?.Json<VigilCameraControlCapsEx>();

    public async Task<IPCameraURLResult> GetIPCameraURL(int type, int streamType, int fps, int channel)
    {
        Answer? a = await Rss("GETIPCAMERAURL", "", ("CameraType", type), ("StreamType", streamType), ("FPS", fps), ("Channel", channel));
        // Either URL is "" when the server is unreachable or leaves that field out.
        return new IPCameraURLResult { Url = a?["URL"] ?? "", SubUrl = a?["SubURL"] ?? "" };
    }

    public async Task<bool> SetIPCameraSettings(int camera, NetworkCameraSettings settings, bool useUserSettings)
        => (await Rss("SETIPCAMERASETTINGS", "", ("Channel", camera), ("SettingsJSON", settings.ToJson()), ("UseUserSettings", useUserSettings)))?.Ok == true;

    public async Task ToggleSequence(int monitor, bool enabled)
        => await Send(Command.eRunSequence, [("Monitor", monitor), ("Action", enabled ? "START" : "STOP")]);

    /// <summary>Whether each analog output monitor (0-based) runs its sequence; null when not answered.</summary>
    public async Task<List<bool>?> GetSequenceStatus()
    {
        Answer? a = await Send(Command.eGetSequenceNames, []);
        // Null only for no reply or a non-OK Result. A missing or non-numeric MonitorCount yields
        // an empty list.
        if (a == null || !a.Ok)
            return null;
        // Reads Mon0Running, Mon1Running and so on up to the count; for example, a count of 3
        // reads flags 0 through 2, and a missing flag counts as false.
        return Enumerable.Range(0, int.TryParse(a["MonitorCount"], out int count) ? count : 0).Select(i => a.Is($"Mon{i}Running")).ToList();
    }

    public async Task<VigilAnalogMultiplexerSettings?> GetAnalogMultiplexerSettings()
    {
        Answer? a = await Send(Command.eAnalogMux, [("Operation", "GetSettings")]);
        // Null on no reply or when SettingsJSON is absent.
        return a?["SettingsJSON"] is { Length: > 0 } json ? VigilAnalogMultiplexerSettings.FromJson(json) : null;
    }

    public async Task SetAnalogMultiplexerSettings(VigilAnalogMultiplexerSettings settings)
        => await Send(Command.eAnalogMux, [("Operation", "SetSettings"), ("SettingsJSON", settings.ToJson())]);

    public async Task SetAnalogOutMultiplexerCamera(int monitor, Dictionary<int, int> screenCameras)
        => await Rss("RECORDER", "SETANALOGOUTMULTIPLEXERCAMERA", screenCameras
            .SelectMany(s => new (string, object?)[] { ("MonitorNumber", monitor), ("Channel", s.Value), ("MultiplexerChannel", s.Key) }).ToArray());

    public async Task ChangeAnalogOutMultiplexerShape(int monitor, EnumAnalogMultiplexerLayout layout, EnumAnalogMultiplexerOutputType outputType)
        => await Rss("RECORDER", "CHANGEANALOGOUTMULTIPLEXERSHAPE", ("MonitorNumber", monitor), ("Shape", layout), ("OutputType", outputType));

    #endregion

    #region Audio

    public async Task<AudioChannelStatusResult?> GetAudioChannelStatus(int channel)
    {
        Answer? a = await Rss("AUDIORECORDER", "CHANNELSTATUS", ("Channel", channel));
        // Null on no reply or when the first Result is not OK.
        if (a == null || !a.Ok)
            return null;

        // Each list is built row by row from its own field. Since All skips empty values, Active,
        // Recording and RecordMode can differ in length if some rows leave a field blank.
        var active = a.All("Active").Select(v => bool.TryParse(v, out bool b) && b).ToList();
        return new AudioChannelStatusResult
        {
            Active = active,
            Recording = a.All("Recording").Select(v => bool.TryParse(v, out bool b) && b).ToList(),
            RecordMode = a.All("RecordMode").Select(v => (EnumAudioRecordMode)(int.TryParse(v, out int m) ? m : 0)).ToList(),
            // The handler reports no level meter, so every channel reads 0.
            AverageVolume = active.Select(_ => 0).ToList(),
        };
    }

    public async Task SetAudioChannelRecording(int channel, bool enable, bool normallyRecording)
        => await Rss("AUDIORECORDER", "CHANNELRECORDING", ("Action", "SET"), ("Channel", channel), ("NewValue", enable), ("NormallyRecording", normallyRecording));

    public async Task SetAudioVolume(int channel, EnumAudioVolumeType volumeType, int volume)
        => await Rss("AUDIORECORDER", "VOLUME", ("Action", "SET"), ("Channel", channel), ("VolumeSelection", volumeType), ("NewValue", volume));

    #endregion

    #region Server file system, drives, network

    public async Task<bool?> IsFolderWritable(string path)
        => (await Rss("MASTER", "ISDRIVEWRITEABLE", ("Drive", path)))?["IsDriveWriteable"] is { Length: > 0 } w ? bool.TryParse(w, out bool b) && b : null;

    /// <summary>
    /// The address is sent under the lowercase key "ip".
    /// </summary>
    public async Task<bool> PingIP(string ip) => (await Rss("PINGIP", "", ("ip", ip)))?.Ok == true;

    #endregion

    #region Analytics

    public async Task<List<string>?> GetAnalyticDeviceRules(VigilAnalyticsDevice device, bool useUserSettings)
    {
        // Sends the device's full configuration with a 120 s timeout, so the rules can be fetched
        // for settings that are not yet saved.
        Answer? a = await Send(Command.eExternalAnalytics, [("Operation", "GetDeviceRules"),
            ("VigilCameraNumber", device.VigilCameraNumber), ("DeviceType", device.DeviceTypeID), ("HTTPPort", device.HTTPPort),
            ("HTTPSPort", device.HTTPSPort), ("UseHTTPS", device.UseHTTPS), ("Username", device.Username), ("Password", device.Password),
            ("VigilFrameDelay", device.VigilFrameDelay), ("CollectCounters", device.CollectCounters), ("CollectStatistics", device.CollectStatistics),
            ("CollectedDataIsPrivate", device.CollectedDataIsPrivate), ("DataURL", device.DataURL), ("DisplayCountersInVigil", device.DisplayCountersInVigil),
            ("AlarmEventSendDelay", device.AlarmEventSendDelay), ("Enabled", device.Enabled), ("Key", device.Key), ("UseUserSettings", useUserSettings)], 120);
        // Null on no reply, on any Error text, or when the reply does not carry VigilCameraNumber.
        if (a == null || a["Error"].Length > 0 || a["VigilCameraNumber"].Length == 0)
            return null;

        // The device's rules travel as one Base64 record set with a Name per row.
        var rules = new VigilParser { Data = System.Text.Encoding.Default.GetString(a.Bytes("Rules") ?? []) };
        // DataEnd is called on the filled parser before Answer walks its rows. A missing or
        // non-Base64 Rules field leaves the data string empty.
        rules.DataEnd();
        // Returns the non-empty Name of each row. This can be an empty list, which the caller must
        // tell apart from the null of a failed request.
        return new Answer(rules).All("Name");
    }

    #endregion

    #region Result types

    /// <summary>
    /// Filled by CheckLogin; a result left at its defaults means the server was not reached.
    /// </summary>
    public class CheckLoginResult
    {
        /// <summary>Null when the server could not be reached.</summary>
        public bool? LoggedOn { get; set; }
        public bool UserLocked { get; set; }
        public string ServerVersion { get; set; } = "";
        public string GroupName { get; set; } = "";
        public bool IsAdmin { get; set; }
        /// <summary>
        /// One entry per non-empty PermID row, with -1 where the value was not a number.
        /// </summary>
        public List<int> Perms { get; set; } = new();
        public bool IsLinux { get; set; }
    }

    /// <summary>
    /// Both parts are null when the server is unreachable; each is also null on its own when its
    /// JSON field is empty.
    /// </summary>
    public class GetSettingsResult
    {
        public VigilConfigurationRoot? Settings { get; set; }
        public ZentaDexCaps? Caps { get; set; }
    }

    public class SettingsChangeTimeResult
    {
        /// <summary>"" when the server did not answer.</summary>
        public string ChangeTime { get; set; } = "";
    }

    public class TestVigilConnectResult
    {
        public bool RequestSent { get; set; }
        public string Result { get; set; } = "";
    }

    public class TestEmailResult
    {
        public bool Success { get; set; }
        public string Error { get; set; } = "";
    }

    public class TestServerPushSettingsResult
    {
        public bool Success { get; set; }
        public string Error { get; set; } = "";
    }

    public class IPCameraURLResult
    {
        public string Url { get; set; } = "";
        public string SubUrl { get; set; } = "";
    }

    /// <summary>
    /// Each list follows the reply's rows. AverageVolume always has the same length as Active, and
    /// the other lists may be shorter.
    /// </summary>
    public class AudioChannelStatusResult
    {
        public List<bool> Active { get; set; } = new();
        public List<bool> Recording { get; set; } = new();
        public List<EnumAudioRecordMode> RecordMode { get; set; } = new();
        public List<int> AverageVolume { get; set; } = new();
    }

    public class FolderInfoResult
    {
        public FolderInfo? FolderInfo { get; set; }
    }

    public class CreateFolderResult
    {
        public bool Created { get; set; }
        public string Error { get; set; } = "";
    }

    public class DeleteFolderResult
    {
        public bool Deleted { get; set; }
        public string Error { get; set; } = "";
    }

    public class VCACreateResult
    {
        /// <summary>
        /// Starts at -1 so an unset ID differs from any ID that is zero or above.
        /// </summary>
        public long TriggerObservableID { get; set; } = -1;
    }

    #endregion
}
