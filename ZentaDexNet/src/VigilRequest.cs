namespace ZentaDex.Net;

using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A request in the record-set form that <see cref="VigilParser"/> reads: a header row of field names,
/// then value rows, columns split by (char)4 and rows by (char)5.
/// </summary>
public class VigilRequest {
    const char ROW_DELIM = (char)5;
    const char COL_DELIM = (char)4;

    /// <summary>
    /// Members are named as in ATLREQUESTLib.eCommand, with its values. An alias repeats the value of the
    /// member it stands for and travels as that member's name (see <see cref="CommandString"/>).
    /// </summary>
    public enum Command {
        eLogin = 0,
        eCheckServer = 1,
        eSystemReboot = 11,
        eGetInfoforHMonitor = 22,
        eRunSequence = 54,
        eGetSequenceNames = 55,
        eCompressedRequest = 103,
        eAnalogMux = 113,
        eGetSettingsChangeTime = 132,
        eEasyLinkCommand = 138,
        eExternalAnalytics = 155,
        eEmailCommand = 162,
        ePingServer = 167,
        eRemoteServerSettingsCommand = 168,

        VIGIL_CONNECT = eEasyLinkCommand,
        SERVERS_CHANGE_CONNECT = eEasyLinkCommand,
    }

    /// <summary>SubCommand values of SERVERS_CHANGE_CONNECT (VigilConnect.EnumVigilConnectCommand).</summary>
    public enum ServersChangeConnectSubCommands {
        EDIT_GET_ALIAS_IN_USE = 3,
        CHECK_SERVER_STATUS = 4,
        ADDRESS_GET_LOCATION_LIST = 12,
        ADDRESS_SET_LOCATION = 13,
        ADDRESS_GET_LOCATION = 14,
    }

    /// <summary>
    /// The wire string of a command: the name of the first eCommand member with its value.
    /// A value that also has aliases is named here explicitly.
    /// </summary>
    public static string CommandString(Command command) => command switch {
        Command.eEasyLinkCommand => nameof(Command.eEasyLinkCommand),
        _ => command.ToString()
    };

    readonly List<string> fieldNames = new List<string>();
    readonly List<Dictionary<string, string>> rows = new List<Dictionary<string, string>>();

    Command serverCommand;

    public Command ServerCommand {
        get => serverCommand;
        set {
            serverCommand = value;

            if (rows.Count == 0) {
                rows.Add(new Dictionary<string, string>());
            }

            SetField(rows[0], "Command", CommandString(value));
        }
    }

    /// <summary>Adds a value to the current row; a key the current row already holds starts a new row.</summary>
    public void AddParam(string key, string value) {
        if (rows.Count == 0 || rows[^1].ContainsKey(key)) {
            rows.Add(new Dictionary<string, string>());
        }

        SetField(rows[^1], key, value);
    }

    void SetField(Dictionary<string, string> row, string key, string value) {
        if (!fieldNames.Contains(key)) {
            fieldNames.Add(key);
        }

        row[key] = value ?? "";
    }

    public string Data =>
        string.Join(ROW_DELIM, rows.Select(r => string.Join(COL_DELIM, fieldNames.Select(f => r.GetValueOrDefault(f, ""))))
            .Prepend(string.Join(COL_DELIM, fieldNames)));
}
