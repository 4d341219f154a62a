/*
 * Sends VigilConnect service requests for alias checks, region lookup and update, and connection
 * tests, and opens help and alias-update pages through PlatformUtil.LaunchURL. Each request method
 * builds a VigilRequest with the VIGIL_CONNECT command and a numeric SubCommand, then passes it to
 * SendVigilConnectRequest. That method fails over across a fixed server list and remembers, in
 * shared static state, the last server that answered, so the next call tries it first. A null
 * parser means no server answered; each public method turns that into null or false, and otherwise
 * reads fields from the reply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZentaDex.Net;

namespace ZentaDex.Settings
{
    public static class VigilConnect
    {
        /// <summary>
        /// Static, so it persists across all calls in the process. It is set only after a
        /// successful reply and left unchanged when every server fails.
        /// </summary>
        private static VigilConnectServer? LastConnectedVigilConnectServer;

        public static void ShowDirectConnectionHelp()
        {
            PlatformUtil.LaunchURL($"https://help.example/DirectConnection.pdf");
        }
        public static void ShowReplaceAlias(string serial, string alias)
        {
            // The alias is UTF-8 encoded and then base64 encoded before going into the query
            // string; the serial goes in as given.
            PlatformUtil.LaunchURL($"https://www.portal.example/api/zentadex/alias/update.php?serialnumber={serial}&alias={Convert.ToBase64String(Encoding.UTF8.GetBytes(alias))}");
        }
        /// <summary>
        /// After trimming, only ASCII letters, digits, '-' and '_' pass. The list rejects every
        /// other printable ASCII punctuation mark and the space. The final Any rejects anything
        /// outside '!'..'~', including non-ASCII letters and control characters. An all-hyphen
        /// alias is also rejected. Examples: "cam-1" passes, "  " trims to empty and fails, and
        /// "---" fails.
        /// </summary>
        public static bool ValidateAliasName(string alias)
        {
            alias = alias.Trim();
            if (alias.Length == 0)
                return false;
            if ((alias.Contains('~'))
                || (alias.Contains('`'))
                || (alias.Contains('!'))
                || (alias.Contains('@'))
                || (alias.Contains('#'))
                || (alias.Contains('$'))
                || (alias.Contains('%'))
                || (alias.Contains('^'))
                || (alias.Contains('&'))
                || (alias.Contains('*'))
                || (alias.Contains('+'))
                || (alias.Contains('='))
                || (alias.Contains('{'))
                || (alias.Contains('}'))
                || (alias.Contains('['))
                || (alias.Contains(']'))
                || (alias.Contains('('))
                || (alias.Contains(')'))
                || (alias.Contains('|'))
                || (alias.Contains('\\'))
                || (alias.Contains('/'))
                || (alias.Contains('?'))
                || (alias.Contains('\''))
                || (alias.Contains('"'))
                || (alias.Contains('<'))
                || (alias.Contains('>'))
                || (alias.Contains(','))
                || (alias.Contains('.'))
                || (alias.Contains(':'))
                || (alias.Contains(';'))
                || (alias.Contains(' '))
                || (alias.Any(c => c < '!' || c > '~')))
            {
                return false;
            }
            if (new string('-', alias.Length) == alias)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns null when no server answered. Otherwise it returns true only if Result parses to
        /// a non-zero integer; a non-numeric Result counts as false because TryParse leaves 0. Both
        /// arguments are trimmed before sending.
        /// </summary>
        public static bool? CheckAliasNameToConnectServers(string alias, string mac)
        {
            var cmd = new VigilRequest
            {
                ServerCommand = VigilRequest.Command.VIGIL_CONNECT
            };
            cmd.AddParam("SubCommand", ((int)EnumVigilConnectCommand.eEZCheckAlias).ToString());
            cmd.AddParam("MAC", mac.Trim());
            cmd.AddParam("Alias", alias.Trim());

            var p = SendVigilConnectRequest(cmd);
            if (p != null)
            {
                int.TryParse(p.Field("Result", ""), out var result);
                return result != 0;
            }
            return null;
        }
        /// <summary>
        /// null means no server answered, while an empty list means a reply with no non-empty
        /// location. Records are read until IsEOF, and blank locations are skipped.
        /// </summary>
        public static List<string>? GetVigilConnectRegionList()
        {
            var cmd = new VigilRequest
            {
                ServerCommand = VigilRequest.Command.VIGIL_CONNECT
            };
            cmd.AddParam("SubCommand", ((int)EnumVigilConnectCommand.eEZGetServerRegionList).ToString());
            var p = SendVigilConnectRequest(cmd);
            if (p != null)
            {
                var rt = new List<string>();
                while (!p.IsEOF())
                {
                    var location = p.Field("location", "");
                    if (!string.IsNullOrEmpty(location))
                    {
                        rt.Add(location);
                    }
                    p.MoveNext();
                }
                return rt;
            }
            return null;
        }
        /// <summary>
        /// The serial is sent under the MAC parameter name, as in SetServerRegion; null means no
        /// server answered.
        /// </summary>
        public static string? GetServerRegion(string serial)
        {
            var cmd = new VigilRequest
            {
                ServerCommand = VigilRequest.Command.VIGIL_CONNECT
            };
            cmd.AddParam("SubCommand", ((int)EnumVigilConnectCommand.eEZGetServerRegion).ToString());
            cmd.AddParam("MAC", serial);
            var p = SendVigilConnectRequest(cmd);
            if (p != null)
            {
                return p.Field("location", "");
            }
            return null;
        }
        /// <summary>
        /// Returns true only when Result is exactly the string "1". An unreachable service also
        /// yields false, so callers cannot tell a refusal from a network failure. CheckConnection
        /// reads its reply the same way.
        /// </summary>
        public static bool SetServerRegion(string serial, string region)
        {
            var cmd = new VigilRequest
            {
                ServerCommand = VigilRequest.Command.VIGIL_CONNECT
            };
            cmd.AddParam("SubCommand", ((int)EnumVigilConnectCommand.eEZUpdateServerRegion).ToString());
            cmd.AddParam("MAC", serial);
            cmd.AddParam("Location", region);

            var p = SendVigilConnectRequest(cmd);
            if (p != null)
            {
                return p.Field("Result", "") == "1";
            }
            return false;
        }
        public static bool CheckConnection(string serial, int port, bool checkServer)
        {
            var cmd = new VigilRequest
            {
                ServerCommand = VigilRequest.Command.VIGIL_CONNECT
            };
            cmd.AddParam("SubCommand", ((int)EnumVigilConnectCommand.eEZCheckConnection).ToString());
            cmd.AddParam("SerialNumber", serial);
            cmd.AddParam("Port", port.ToString());
            cmd.AddParam("CheckServer", checkServer ? "1" : "0");

            var p = SendVigilConnectRequest(cmd);
            if (p != null)
            {
                return p.Field("Result", "") == "1";
            }
            return false;
        }

        /// <summary>
        /// Tries the remembered server first, removing its list copy by address and port so it is
        /// not tried twice, then tries the rest in list order. The first non-null parser wins, and
        /// its server is remembered. Example: if the third entry answered last time, the order
        /// becomes third, first, second, fourth onward.
        /// </summary>
        private static VigilParser? SendVigilConnectRequest(VigilRequest request)
        {
            var svrs = GetAllVigilConnectServers();
            if (LastConnectedVigilConnectServer != null)
            {
                svrs.RemoveAll(s => s.Address == LastConnectedVigilConnectServer.Address && s.Port == LastConnectedVigilConnectServer.Port);
                svrs.Insert(0, LastConnectedVigilConnectServer);
            }
            foreach (var svr in svrs)
            {
                var p = VigilSocket.GetParser(svr.Address, svr.Port, request);
                if (p != null)
                {
                    LastConnectedVigilConnectServer = svr;
                    return p;
                }
            }
            return null;
        }

        /// <summary>
        /// A new list is built on every call, so the RemoveAll and Insert in
        /// SendVigilConnectRequest never alter a shared instance. Its order is the fallback order
        /// when nothing is remembered.
        /// </summary>
        private static List<VigilConnectServer> GetAllVigilConnectServers()
        {
            return new List<VigilConnectServer>()
            {
                new VigilConnectServer { Address = "connect.example", Port = 22700 },
                new VigilConnectServer { Address = "relay.example", Port = 22700 },
                new VigilConnectServer { Address = "203.0.113.10", Port = 22700 },
                new VigilConnectServer { Address = "203.0.113.11", Port = 22700 },
                new VigilConnectServer { Address = "relay.example", Port = 80 },
                new VigilConnectServer { Address = "203.0.113.10", Port = 80 },
                new VigilConnectServer { Address = "203.0.113.11", Port = 80 },
                new VigilConnectServer { Address = "relay.example", Port = 443 },
                new VigilConnectServer { Address = "203.0.113.10", Port = 443 },
                new VigilConnectServer { Address = "203.0.113.11", Port = 443 },
                new VigilConnectServer { Address = "203.0.113.12", Port = 22700 },
                new VigilConnectServer { Address = "203.0.113.12", Port = 80 },
                new VigilConnectServer { Address = "203.0.113.12", Port = 443 }
            };
        }

        private class VigilConnectServer
        {
            public string Address { get; set; } = "";
            public int Port { get; set; }
        }

        /// <summary>
        /// Values are cast to int and sent as the SubCommand text, so each number must stay as it
        /// is; only some members are used here.
        /// </summary>
        private enum EnumVigilConnectCommand
        {
            eEZUpdateInformation = 0,
            eEZUpdateExternalIP = 1,
            eEZGetConnectInformation = 2,
            eEZCheckAlias = 3,
            eEZCheckConnection = 4,
            eEZGetRelayServer = 5,
            eEZUpdateTeamViewerID = 6,
            eEZUpdateUDPCameraInfo = 7,
            eEZUpdateUDPExternalIP = 8,
            eEZGetSpecialRelayServerList = 9,
            eEZUpdateSpecialRelayIndex = 10,
            eEZGetVIGILCameraAlias = 11,
            eEZGetServerRegionList = 12,
            eEZUpdateServerRegion = 13,
            eEZGetServerRegion = 14
        }
    }
}
