/*
 * Handles VCM commands: changing kiosk mode, updating the relay connection, and checking whether
 * the pre-update scan tool autostarts. BuildResponse runs the chosen operation and notes whether
 * it succeeded, whether a reboot is needed and whether autorun was found. It then writes
 * Operation, a Result of OK or FAIL and an optional AutoRun=TRUE. Only a successful kiosk-mode
 * change asks the server context to reboot, and it does so after the response params are added.
 * Unknown operations fall through with Result FAIL.
 */
using ATLAUDITLib;
using ATLPARSERLib;
using ATLREQUESTLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Sockets;
using System.Runtime.Versioning;
using Vigil.PInvoke;
using Vigil.Utils;
using ZentaDex.Core.Licensing;
using ZentaDex.Core.Logging;
using ZentaDex.Core.Utils;
using ZentaDex.Core.VigilServices;
using static ZentaDex.Common.VCMConst;


namespace ZentaDex.Core.DataPort.RequestHandlers
{
    partial class VCMCommandRequestHandler : RequestHandler
    {
        /// <summary>
        /// The per-machine Run key, read under HKLM, where startup programs are listed.
        /// </summary>
        private const string AUTO_RUN_REG_PATH = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
        public VCMCommandRequestHandler(Parser request, Socket socket, ZentaDexContext serverContext) : base(request, socket, serverContext)
        { }

        public override void BuildResponse()
        {
            string operation = Request.Field("Operation", "");
            bool success = false;
            bool makeReboot = false;
            bool autoRun = false;

            // This reads the same field as operation, so either value can be used in the switch.
            switch (Request.Field("Operation", ""))
            {
                case "SetKioskMode":
                    if (SetKioskMode())
                    {
                        success = true;
                        makeReboot = true;
                    }
                    break;
                case "UpdateVigilConnect":
                    UpdateVigilConnect();
                    // UpdateVigilConnect returns nothing, so this operation reports OK unless it
                    // throws.
                    success = true;
                    break;
                case "CheckPrescanToolAutoRun":
                    CheckPrescanToolAutoRun(out autoRun);
                    success = true;
                    break;
            }

            {
                Response.AddParam("Operation", operation);
                Response.AddParam("Result", success ? "OK" : "FAIL");

                if (autoRun == true)
                {
                    Response.AddParam("AutoRun", "TRUE");
                }

                // The reboot passes on the requester's source, user, session id and relay flag.
                if (makeReboot)
                    this.ServerContext.RebootSystem(Request.Field("Source", ""),
                        Request.Field("User", ""),
                        Request.Field("LoginSessionID", ""),
                        IsFromRelayServer());
            }
        }
        /// <summary>
        /// The new kiosk value is written to the settings first, then an integrity command is sent.
        /// If the send fails, the previous value is restored, so the setting only stays changed
        /// when the command went through. The audit entry is written whether or not it succeeded.
        /// </summary>
        private bool SetKioskMode()
        {
            bool enabled = NoneExceptionConvert.ToBooleanVerboseWithDefault(Request.Field("Enabled", ""), false);
            string source = Request.Field("Source", "");
            string user = Request.Field("User", "");
            string loginSessionID = Request.Field("LoginSessionID", "");

            bool orignalState = ServerContext.Settings.KioskModeEnabled;
            ServerContext.Settings.KioskModeEnabled = enabled;

            // BuildResponse later adds its own Operation param, so a kiosk response carries both
            // this value and the original one.
            Response.AddParam("Operation", "SetKioskRegValues");

            Request integrityRequest = new Request()
            {
                ServerCommand = eCommand.CommandUnknown
            };
            integrityRequest.AddParam("Operation", "SetKioskRegValues");

            bool success = false;

            // Only whether the send succeeded is used; the returned response is ignored.
            if (IntegrityCommunicator.SendIntegrityCommand(integrityRequest, out Parser response))
            {
                success = true;
            }
            else
                ServerContext.Settings.KioskModeEnabled = orignalState;

            List<string> details = new List<string>();

            if (this.IsFromRelayServer())
            {
                details.Add("VIGIL Connect");
            }
            // Details are joined with ", " and empty fields are left out, for example "VIGIL
            // Connect, Enabled: True, Source: X".
            details.Add($"Enabled: {enabled}");

            if (!string.IsNullOrEmpty(source))
            {
                details.Add("Source: " + source);
            }

            if (!string.IsNullOrEmpty(user))
            {
                details.Add("User: " + user);
            }

            if (!string.IsNullOrEmpty(loginSessionID))
            {
                details.Add("Session ID: " + loginSessionID);
            }

            AuditLog.AddEntry("Kiosk mode changed.", eErrorLevel.INFO, "HandleVCMCommand", String.Join(", ", details),
                    0, "", GetRemoteHostIP(), false);

            return success;
        }
        private void CheckPrescanToolAutoRun(out bool bAutoRun)
        {
            //Use Registry for this
            bAutoRun = false;
            string prescanAutoRunPath;
            // The registry view follows the OS bitness, so on a 64-bit system the 64-bit Run key
            // is read instead of the redirected 32-bit one.
            if (Environment.Is64BitOperatingSystem)
            {
                prescanAutoRunPath = RegistryUtil.ReadStringValue(RegistryHive.LocalMachine,
                                    AUTO_RUN_REG_PATH, "PreUpdateScanTool", "", RegistryView.Registry64);
            }
            else
            {
                prescanAutoRunPath = RegistryUtil.ReadStringValue(RegistryHive.LocalMachine,
                                    AUTO_RUN_REG_PATH, "PreUpdateScanTool", "", RegistryView.Registry32);
            }

            // Autorun counts as set when the Run entry names the tool's exe or contains
            // "donothing". A missing value reads as "" and matches neither.
            if (prescanAutoRunPath.Contains("PreUpdateScanTool.exe") || prescanAutoRunPath.Contains("donothing"))
            {
                bAutoRun = true;
            }

            if (!bAutoRun)
            { //Check if process is already running
                // some 32 bit systems have a PreUpdateScanTool process running but registry key is missing
                // 64 bit systems have a process named PREUPD~1
                if (System.Diagnostics.Process.GetProcessesByName("PreUpdateScanTool").Length != 0 || System.Diagnostics.Process.GetProcessesByName("PREUPD~1").Length != 0)
                    bAutoRun = true;
            }
        }
    }

}
