/*
 * Locates a device by alias through a set of connect servers, and asks those servers for device
 * status and customer login checks. Every query is an eEasyLinkCommand request carrying a
 * SubCommand number. Each is sent through SendVigilConnectRequest, which tries the last server
 * that answered, then servers listed in a local config file, then a built-in list. It keeps
 * whichever server answers in shared static state. GetVigilConnectInfo adds a reachability probe:
 * when the returned address is not a tunnel address and does not answer directly, it asks again
 * for a relay address. Failures surface as a VigilConnectException carrying a VigilConnectError.
 */
namespace ZentaDex.Net;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

public static class VigilConnect {
    /// <summary>
    /// Identifies a connect server by host and port. Equals compares both so the retry loops can
    /// skip the server already tried first, and it returns false for null, so nothing is skipped
    /// before any server has answered.
    /// </summary>
    private class VigilConnectServer {
        public string IP { get; set; } = "";

        public int Port { get; set; }

        public bool Equals(VigilConnectServer? s){
            return s != null && s.IP == this.IP && s.Port == this.Port;
        }
    }

    /// <summary>
    /// Thrown with ConnectFailed when no server answers, and with InfoNotFound when a server
    /// answers without a usable result.
    /// </summary>
    public class VigilConnectException : Exception {
        public VigilConnectError Error { get; set; }
    }

    public class GetVigilConnectInfoResult {
        public string IP { get; set; } = "";

        public int DataPort { get; set; }
    }

    /// <summary>
    /// Filled by GetDeviceStatus; numeric fields hold 0 when the server omits them or sends text
    /// that does not parse.
    /// </summary>
    public class VigilConnectDeviceStatus {
        public string InternalIP { get; set; }
        public string ExternalIP { get; set; }
        public long UdpEnabled { get; set; }
        public long UdpOnline { get; set; }
        public long DataOnline { get; set; }
        public long TcpOnline { get; set; }
        public long HttpOnline { get; set; }
        public string RelayAddress { get; set; }
        public long RelayPort { get; set; }
        public long RelayGroup { get; set; }
        public long RelayDataUsage { get; set; }
        public long TryDirect { get; set; }
        public long AllowUdt { get; set; }
        public long MaxLiveMinutes { get; set; }

        public VigilConnectDeviceStatus() {
            this.InternalIP = string.Empty;
            this.ExternalIP = string.Empty;
            this.RelayAddress = string.Empty;
        }
    }

    /// <summary>
    /// When nonzero, limits the file and built-in server lists to entries on this port, and 22703
    /// also admits entries on 22700. Zero, the default, applies no filter. The last connected
    /// server is retried whatever this value is.
    /// </summary>
    public static int ForcePort { get; set; }

    public enum VigilConnectError {
        ConnectFailed,
        InfoNotFound
    }

    /// <summary>
    /// Members are sent as their zero-based position cast to int, so reordering or inserting
    /// members changes the numbers the server receives; eEZGetDeviceStatus is 19 and
    /// eEZValidateCustomerLogin is 20.
    /// </summary>
    public enum EnumVigilConnectCommand {
        eEZUpdateInformation,
        eEZUpdateExternalIP,
        eEZGetConnectInformation,
        eEZCheckAlias,                  // Check Alias Is Registered
        eEZCheckConnection,
        eEZGetRelayServer,
        eEZUpdateTeamViewerID,
        eEZUpdateUDPCameraInfo,
        eEZUpdateUDPExternalIP,         // UDP External IP address request.
        eEZGetSpecialRelayServerList,   // Get Special RelayServer list from server.
        eEZUpdateSpecialRelayIndex,     // Set Special RelayIndex to device
        eEZGetVIGILCameraAlias,
        eEZGetServerRegionList,         // Get ConnectServer Region List from Server.
        eEZUpdateServerRegion,          // Update device's region.
        eEZGetServerRegion,             // Get device's region from server
        eEZGetHostedConnectServerList,
        eEZGetJanusRelayServerList,     // Get Janus RelayServer List
        eEZUpdateTryDirect,
        eEZGetTryDirect,
        eEZGetDeviceStatus,
        eEZValidateCustomerLogin
    }

    public static bool IsTunnelAddress(string address) {
        return address.Length > 3 && address.StartsWith("[T]") && address.Contains('@') && address.Contains(':');
    }

    /// <summary>
    /// Returns the direct address when it answers an eCheckServer probe within a timeout of 5
    /// (against 60 for server queries), and the relay info otherwise. A tunnel address is returned
    /// without probing. Both lookups can throw VigilConnectException.
    /// </summary>
    public static async Task<GetVigilConnectInfoResult> GetVigilConnectInfo(string alias, string username, string appName) {
        var info = await GetVigilConnectInfo(alias, forceRelay: false, username, appName);

        // Check whether LAN connection possible
        if (!IsTunnelAddress(info.IP)) {
            var testReq = new VigilRequest {
                ServerCommand = VigilRequest.Command.eCheckServer
            };

            var testParser = await VigilSocket.GetParserAsync(info.IP, info.DataPort, testReq, 5);

            // If the device is not reachable directly, request connection info that forces a relay
            if (testParser == null) {
                // This second lookup is returned without another probe.
                return await GetVigilConnectInfo(alias, forceRelay: true, username, appName);
            }
        }

        return info;
    }

    static List<VigilConnectServer> LoadBalancerServers {
        get {
            var list = new List<VigilConnectServer>();

            try {
                // A fixed absolute path is checked first, with the Program Files (x86) config
                // folder as the fallback.
                var vigilConnectorServersFile = "/opt/belbeTec/VIGIL/.3x/vigilconnectservers.txt";

                if (!File.Exists(vigilConnectorServersFile)) {
                    vigilConnectorServersFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), @"Vigil\Config", "vigilconnectservers.txt");
                }

                if (File.Exists(vigilConnectorServersFile)) {
                    var lines = File.ReadAllText(vigilConnectorServersFile).Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

                    foreach (var line in lines) {
                        string ipstr = "";
                        int port = 22700;
                        var split = line.IndexOf(':');

                        if (split > 0) {
                            ipstr = line.Substring(0, split).Trim();

                            var portstr = line.Substring(split + 1, line.Length - split - 1);

                            int.TryParse(portstr, out port);
                        }

                        if (!string.IsNullOrEmpty(ipstr) && port > 0) {
                            list.Add(new VigilConnectServer {
                                IP = ipstr,
                                Port = port
                            });
                        }
                    }
                }
            } catch {
            }

            return list;
        }
    }

    /// <summary>
    /// Searched in order after the file list and rebuilt on each access. Several hosts appear on
    /// ports 22700, 80 and 443, and each pair is tried as a separate entry.
    /// </summary>
    static List<VigilConnectServer> LegacyServers => new() {
        new VigilConnectServer { IP = "connect.example", Port = 22700 },
        new VigilConnectServer { IP = "203.0.113.10", Port = 22700 },
        new VigilConnectServer { IP = "203.0.113.10", Port = 80 },
        new VigilConnectServer { IP = "203.0.113.10", Port = 443 },
        new VigilConnectServer { IP = "relay.example", Port = 22700 },
        new VigilConnectServer { IP = "relay.example", Port = 80 },
        new VigilConnectServer { IP = "relay.example", Port = 443 },
        new VigilConnectServer { IP = "203.0.113.20", Port = 22700 },
        new VigilConnectServer { IP = "203.0.113.20", Port = 80 },
        new VigilConnectServer { IP = "203.0.113.20", Port = 443 },
        new VigilConnectServer { IP = "203.0.113.30", Port = 22700 },
        new VigilConnectServer { IP = "203.0.113.30", Port = 80 },
        new VigilConnectServer { IP = "203.0.113.30", Port = 443 }
    };

    /// <summary>
    /// Shared across all calls: the server that last answered, which is tried first on the next
    /// request.
    /// </summary>
    static VigilConnectServer? LastConnectedServer;
    /// <summary>
    /// True when LastConnectedServer came from the file list; set to false once the built-in list
    /// is searched.
    /// </summary>
    static bool LoadBalancerInUse;

    /// <summary>
    /// Tries servers in three stages and returns the first parser obtained. Each attempt uses
    /// timeout 60, so a full miss waits once per candidate. Throws ConnectFailed when every stage
    /// fails.
    /// </summary>
    public static async Task<VigilParser> SendVigilConnectRequest(VigilRequest req) {
        const int timeout = 60;
        VigilParser? parser = null;

        // First, try the last successful connection
        if (LastConnectedServer != null) {
            parser = await VigilSocket.GetParserAsync(LastConnectedServer.IP, LastConnectedServer.Port, req, timeout);
        }

        if (parser == null) {
            // The last server is excluded here because it was already tried above.
            foreach (var server in LoadBalancerServers.Where(s => (!s.Equals(LastConnectedServer) && (ForcePort == 0 || ForcePort == s.Port || ForcePort == 22703 && s.Port == 22700)))) {
                parser = await VigilSocket.GetParserAsync(server.IP, server.Port, req, timeout);

                if (parser != null) {
                    LoadBalancerInUse = true;
                    LastConnectedServer = server;

                    break;
                }
            }
        }

        if (parser == null) {
            // Cleared before the built-in list is searched, and it stays false even if nothing
            // there answers.
            LoadBalancerInUse = false;

            foreach (var server in LegacyServers.Where(s => (!s.Equals(LastConnectedServer) && (ForcePort == 0 || ForcePort == s.Port || ForcePort == 22703 && s.Port == 22700)))) {
                parser = await VigilSocket.GetParserAsync(server.IP, server.Port, req, timeout);

                if (parser != null) {
                    LastConnectedServer = server;

                    break;
                }
            }
        }

        if (parser == null) {
            throw new VigilConnectException { Error = VigilConnectError.ConnectFailed };
        }

        return parser;
    }

    /// <summary>
    /// Sends eEZGetConnectInformation with the alias, username and app name. Result must be "1", IP
    /// must be non-empty and DataPort must be an integer, or InfoNotFound is thrown.
    /// </summary>
    static async Task<GetVigilConnectInfoResult> GetVigilConnectInfo(string alias, bool forceRelay, string username, string appName) {
        var result = new GetVigilConnectInfoResult();

        var req = new VigilRequest {
            ServerCommand = VigilRequest.Command.eEasyLinkCommand
        };

        req.AddParam("SubCommand", ((int)EnumVigilConnectCommand.eEZGetConnectInformation).ToString());
        req.AddParam("Alias", alias);
        req.AddParam("Username", username);
        req.AddParam("APP", appName);

        if (forceRelay) {
            // Added only on the public overload's second lookup.
            req.AddParam("Type", "1");
        }

        var parser = await SendVigilConnectRequest(req);

        if (parser.Field("Result") != "1") {
            throw new VigilConnectException { Error = VigilConnectError.InfoNotFound };
        }

        result.IP = parser.Field("IP");

        if (string.IsNullOrEmpty(result.IP) || !int.TryParse(parser.Field("DataPort"), out int port)) {
            throw new VigilConnectException { Error = VigilConnectError.InfoNotFound };
        }

        result.DataPort = port;

        return result;
    }

    /// <summary>
    /// The identifier is sent as parameter "MAC" whether it is a MAC or an alias. Fields the reply
    /// lacks read as "" from the parser, so they become 0 or an empty string.
    /// </summary>
    public static async Task<VigilConnectDeviceStatus> GetDeviceStatus(string sMACorAlias) {
        var status = new VigilConnectDeviceStatus();

        var req = new VigilRequest {
            ServerCommand = VigilRequest.Command.eEasyLinkCommand
        };

        req.AddParam("SubCommand", ((int)EnumVigilConnectCommand.eEZGetDeviceStatus).ToString());
        req.AddParam("MAC", sMACorAlias);

        var parser = await SendVigilConnectRequest(req);

        if (parser.Field("Result") != "1") {
            throw new VigilConnectException { Error = VigilConnectError.InfoNotFound };
        }

        status.InternalIP = parser.Field("internal_ip");
        status.ExternalIP = parser.Field("external_ip");
        status.UdpEnabled = ToInt32WithDefault(parser.Field("udp_enabled"));
        status.UdpOnline = ToInt32WithDefault(parser.Field("udp_online"));
        status.DataOnline = ToInt32WithDefault(parser.Field("data_online"));
        status.TcpOnline = ToInt32WithDefault(parser.Field("tcp_online"));
        status.HttpOnline = ToInt32WithDefault(parser.Field("http_online"));
        // Only the relay address is trimmed.
        status.RelayAddress = parser.Field("relay_address").Trim();
        status.RelayPort = ToInt32WithDefault(parser.Field("relay_port"));
        status.RelayGroup = ToInt32WithDefault(parser.Field("relay_group"));
        status.RelayDataUsage = ToInt32WithDefault(parser.Field("relay_data_usage"));
        status.TryDirect = ToInt32WithDefault(parser.Field("try_direct"));
        status.AllowUdt = ToInt32WithDefault(parser.Field("allow_udt"));
        status.MaxLiveMinutes = ToInt32WithDefault(parser.Field("max_live_minutes"));

        return status;
    }

    /// <summary>
    /// Returns the customer name when Result is "1" and an empty string otherwise. An unreachable
    /// server still throws ConnectFailed.
    /// </summary>
    public static async Task<string> ValidateCustomerLogin(string sCustomerToken) {
        string sCustomerName = string.Empty;
        // Equals the position of eEZValidateCustomerLogin in EnumVigilConnectCommand.
        const int cmdValidateLogin = 20;

        var req = new VigilRequest {
            ServerCommand = VigilRequest.Command.eEasyLinkCommand
        };

        req.AddParam("SubCommand", cmdValidateLogin.ToString());
        req.AddParam("Token", sCustomerToken);

        var parser = await SendVigilConnectRequest(req);

        if (parser.Field("Result") != "1") {
            return sCustomerName;
        }

        sCustomerName = parser.Field("CustomerName");

        return sCustomerName;
    }

    /// <summary>
    /// Cuts the text at the first dot before parsing: "12.7" becomes "12" and returns 12, "-3.9"
    /// returns -3, and ".5" becomes "" and returns failDefault. Empty input returns failDefault, as
    /// does text int.TryParse rejects, such as "abc" or an out-of-range "99999999999".
    /// </summary>
    public static int ToInt32WithDefault(string origin, int failDefault = 0) {
        if (string.IsNullOrEmpty(origin)) {
            return failDefault;
        }

        int intValue;
        bool bHasDot = origin.Contains(".");

        try {
            if (bHasDot) {
                origin = origin.Substring(0, origin.IndexOf('.'));
            }
        } catch { }

        intValue = int.TryParse(origin, out var value) ? value : failDefault;

        return intValue;
    }
}
