/*
 * Answers a settings-change-time request by reading a local timestamp string from the registry and
 * returning it converted to UTC. On first use it creates the value from the current local time.
 * The request is always logged, but nothing is added to the response when the server context is
 * not initialized.
 */
using ATLREQUESTLib;
using Vigil.PInvoke;
using ZentaDex.Core.Utils;
using ATLPARSERLib;
using System.Net.Sockets;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    class GetSettingsChangeTimeRequestHandler : RequestHandler
    {
        public GetSettingsChangeTimeRequestHandler(Parser request, Socket socket, ZentaDexContext serverContext) : base(request, socket, serverContext) { }

        public override void BuildResponse()
        {
            ServerContext.LogServerItem(Global.GetServerLogItem(GetRemoteHostIP(), Response.CommandString(eCommand.CMD_REQ_GET_SETTING_CHANGE_TIME), Request.Data.Length, ""), GetRemoteHostIP());
            if (!ServerContext.Initialized)
                return;

            //if SettingsChangeTime key does not exist, create it
            string settingsChangeTime = RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, @"Software\ZENLELIX Tech\Vigil DVR", "SettingsChangeTime", "", RegistryView.Default);
            if (string.IsNullOrEmpty(settingsChangeTime))
            {
                // The value is stored as local time in a fixed yyyy-MM-dd HH:mm:ss layout, which
                // the Parse below reads back as local time.
                settingsChangeTime = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                RegistryUtil.WriteStringValue(RegistryHive.LocalMachine, @"Software\ZENLELIX Tech\Vigil DVR", "SettingsChangeTime", settingsChangeTime, RegistryView.Default, false);
            }
            // DateTime.Parse uses the current culture and treats the string as local, and
            // ToUniversalTime shifts it by the machine's offset. For example, a stored 12:00:00 on
            // a UTC+2 machine is returned as 10:00:00.
            Response.AddParam("SettingsChangeTimeUTC", System.DateTime.Parse(settingsChangeTime).ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss"));
        }
    }
}
