/*
 * Checks whether this server's EasyLink alias is unique by sending an alias check to a relay
 * service. The result and the tick time of the check are cached in the EasyLink registry key.
 * SendRequestToVigilConnect first tries the last working endpoint, then fixed relay groups on
 * ports 22700, 80 and 443, each allowed only when ForcePort is 0 or matches. SendRequestEx records
 * every endpoint that answers, so the next call tries it first.
 */
using System;
using ATLPARSERLib;
using ATLREQUESTLib;
using Serilog;
using ZentaDex.Core.Licensing;
using Vigil.PInvoke;
using Vigil.Utils;

namespace ZentaDex.Core.Utils
{
    static class VigilConnectUtil
    {
        /// <summary>
        /// The members are sent as their integer position, so eEZCheckAlias goes out as "3";
        /// reordering them changes the values on the wire.
        /// </summary>
        private enum EasyLinkSubCommand : int
        {
            eEZUpdateInformation,
            eEZUpdateExternalIP,
            eEZGetConnectInformation,
            eEZCheckAlias,
            eEZCheckConnection,
            eEZGetRelayServer,
            eEZUpdateTeamViewerID,
            eEZUpdateUDPCameraInfo,
            eEZUpdateUDPExternalIP,
            eEZGetSpecialRelayServerList,
            eEZUpdateSpecialRelayIndex,
            eEZGetVIGILCameraAlias,
        }

        private const string VIGIL_CONNECT_RESTART_EVENT = "Global\\EAC32EAC-36A4-44ea-AEB1-E93FA661B077";

        /// <returns>
        /// 0 == OK
        /// 1 == Duplicate
        /// </returns>
        public static int CheckDuplicateAliasName(bool forceCheck)
        {
            // With EasyLink disabled, the method reports OK without any network call or registry
            // write.
            if (!RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, "Software\\ZenleBex\\Vigil DVR\\EasyLink", "EasyLinkEnabled"))
            {
                return 0;
            }

            int m = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, "Software\\ZenleBex\\Vigil DVR\\EasyLink", "DuplicateAlias");
            int last = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, "Software\\ZenleBex\\Vigil DVR\\EasyLink", "LastAliasCheck");
            // The interval is 60,000 ms while a duplicate is recorded and 43,200,000 ms (12 hours)
            // otherwise.
            int delay = (m > 0) ? 60 * 1000 : 12 * 60 * 60 * 1000; // milliseconds

            // Every 12 hours, or every minute while a duplicate was found
            if (forceCheck || (Environment.TickCount - last >= delay))
            {
                // CheckAliasName returns false on an unreachable relay or an unparseable reply as
                // well as on a real duplicate, so all of these store 1 and move to one-minute
                // rechecks. TickCount restarts at boot, so a stored value from before a reboot can
                // exceed the current count. The difference is then negative, and only forceCheck
                // triggers a check until the count passes the stored value by the interval.
                if (CheckAliasName())
                {
                    m = 0;
                }
                else
                {
                    m = 1;
                }

                // The tick time is stored even when the check failed, which sets the start of the
                // next interval.
                RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, "Software\\ZenleBex\\Vigil DVR\\EasyLink", "LastAliasCheck", Environment.TickCount, RegistryView.Default, false);
                RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, "Software\\ZenleBex\\Vigil DVR\\EasyLink", "DuplicateAlias", m, RegistryView.Default, false);
            }

            return m;

        }

        public static string GetAliasName()
        {
            return RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, "Software\\ZenleBex\\Vigil DVR\\EasyLink", "EasyLinkAlias");
        }

        private static bool CheckAliasName()
        {
            if (RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, "Software\\ZenleBex\\Vigil DVR\\EasyLink", "EasyLinkEnabled"))
            {

                Request req = new Request
                {
                    ServerCommand = eCommand.eEasyLinkCommand
                };

                req.AddParam("SubCommand", ((int)EasyLinkSubCommand.eEZCheckAlias).ToString());
                // The MAC address and alias let the relay decide whether the same alias is
                // registered to a different machine.
                req.AddParam("MAC", Registration.GetMacAddress());
                req.AddParam("Alias", GetAliasName());

                Parser resp;
                int m;

                if (SendRequestToVigilConnect(req, out resp))
                {
                    // Only a numeric Result above 0 counts as unique; a missing or non-numeric
                    // field falls through to false.
                    if (int.TryParse(resp.Field("Result"), out m))
                    {
                        return m > 0;
                    }
                }
            }

            return false;
        }

        private static bool SendRequestToVigilConnect(Request request, out Parser response)
        {
            string m_ip = RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, "Software\\ZenleBex\\Vigil DVR\\EasyLink", "LastWorkingIP");
            int m_port = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, "Software\\ZenleBex\\Vigil DVR\\EasyLink", "LastWorkingPort");
            int m_forcePort = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, "Software\\ZenleBex\\Vigil DVR\\EasyLink", "ForcePort");

            bool bSent = false;

            response = null;

            // The cached endpoint is used only if ForcePort is 0 or equals its port. For example,
            // ForcePort 80 skips a cached port-22700 endpoint, skips the 22700 group and tries
            // only the port-80 group.
            if (!string.IsNullOrEmpty(m_ip))
            {
                if (m_forcePort == 0 || m_forcePort == m_port)
                {
                    bSent = SendRequestEx(request, m_ip, m_port, out response);
                }
            }

            if (!bSent)
            {
                // ForcePort 22703 also unlocks this group even though every host here is contacted
                // on 22700.
                if (m_forcePort == 0 || m_forcePort == 22703 || m_forcePort == 22700)
                {
                    // || stops at the first host that answers. Each attempt first resets response
                    // to null, so on total failure the caller sees null.
                    bSent = SendRequestEx(request, "relay1.example", 22700, out response)
                          || SendRequestEx(request, "relay2.example", 22700, out response)
                          || SendRequestEx(request, "203.0.113.13", 22700, out response)
                          || SendRequestEx(request, "203.0.113.230", 22700, out response)
                          || SendRequestEx(request, "203.0.113.167", 22700, out response);
                }
            }

            if (!bSent)
            {
                if (m_forcePort == 0 || m_forcePort == 80)
                {
                    bSent = SendRequestEx(request, "relay2.example", 80, out response)
                         || SendRequestEx(request, "203.0.113.13", 80, out response)
                         || SendRequestEx(request, "203.0.113.230", 80, out response)
                         || SendRequestEx(request, "203.0.113.167", 80, out response);
                }
            }

            if (!bSent)
            {
                if (m_forcePort == 0 || m_forcePort == 443)
                {
                    bSent = SendRequestEx(request, "relay2.example", 443, out response)
                         || SendRequestEx(request, "203.0.113.13", 443, out response)
                         || SendRequestEx(request, "203.0.113.230", 443, out response)
                         || SendRequestEx(request, "203.0.113.167", 443, out response);
                }
            }
            return bSent;
        }

        private static bool SendRequestEx(Request request, string ip, int port, out Parser response)
        {
            response = null;
            try
            {
                // Success means only that no exception was thrown within the 15-second timeout.
                // The endpoint is saved as last working before the response content is examined.
                response = NetworkUtil.SendRequest(request, ip, port, 15 * 1000);
                RegistryUtil.WriteStringValue(RegistryHive.LocalMachine, "Software\\ZenleBex\\Vigil DVR\\EasyLink", "LastWorkingIP", ip, RegistryView.Default, false);
                RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, "Software\\ZenleBex\\Vigil DVR\\EasyLink", "LastWorkingPort", port, RegistryView.Default, false);
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including a timeout, is logged and counted as a failed attempt so
                // the caller moves on to the next host.
                Log.Warning(ex.ToString());
            }
            return false;
        }
    }
}
