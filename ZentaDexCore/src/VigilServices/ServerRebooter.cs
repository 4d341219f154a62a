/*
 * Restarts the host with no way to cancel it. On Linux it launches systemctl reboot under sudo and
 * returns at once. On Windows it first enables the shutdown privilege for the process, then calls
 * ExitWindowsEx. The two private enums mirror the Win32 flag and reason values that the native
 * call expects, so their numbers must stay as they are.
 */
using System;
using System.Runtime.InteropServices;
using ZentaDex.Core.Utils;
using Serilog;

namespace ZentaDex.Core.VigilServices
{
    /// <summary>
    /// Restarts the machine through the Win32 ExitWindowsEx call, or systemctl on Linux.
    /// </summary>
    internal static class ServerRebooter
    {
        /// <summary>
        /// Reason code passed as the second ExitWindowsEx argument. A reason is built by OR-ing one
        /// Major value, one Minor value and any Flag bits, which is why the enum is marked Flags
        /// even though many of its members share values.
        /// </summary>
        [Flags]
        private enum ShutdownReason : uint
        {
            MajorApplication = 0x00040000,
            MajorHardware = 0x00010000,
            MajorLegacyApi = 0x00070000,
            MajorOperatingSystem = 0x00020000,
            MajorOther = 0x00000000,
            MajorPower = 0x00060000,
            MajorSoftware = 0x00030000,
            MajorSystem = 0x00050000,

            MinorBlueScreen = 0x0000000F,
            MinorCordUnplugged = 0x0000000b,
            MinorDisk = 0x00000007,
            MinorEnvironment = 0x0000000c,
            MinorHardwareDriver = 0x0000000d,
            MinorHotfix = 0x00000011,
            MinorHung = 0x00000005,
            MinorInstallation = 0x00000002,
            MinorMaintenance = 0x00000001,
            MinorMMC = 0x00000019,
            MinorNetworkConnectivity = 0x00000014,
            MinorNetworkCard = 0x00000009,
            MinorOther = 0x00000000,
            MinorOtherDriver = 0x0000000e,
            MinorPowerSupply = 0x0000000a,
            MinorProcessor = 0x00000008,
            MinorReconfig = 0x00000004,
            MinorSecurity = 0x00000013,
            MinorSecurityFix = 0x00000012,
            MinorSecurityFixUninstall = 0x00000018,
            MinorServicePack = 0x00000010,
            MinorServicePackUninstall = 0x00000016,
            MinorTermSrv = 0x00000020,
            MinorUnstable = 0x00000006,
            MinorUpgrade = 0x00000003,
            MinorWMI = 0x00000015,

            FlagUserDefined = 0x40000000,
            FlagPlanned = 0x80000000
        }

        [Flags]
        enum ExitWindows : uint
        {
            LogOff = 0x00000000,
            ShutDown = 0x00000001,
            Reboot = 0x00000002,
            PowerOff = 0x00000008,
            RestartApps = 0x00000040,
            Force = 0x00000004,
            ForceIfHung = 0x00000010,
        }
        [DllImport("user32.dll", SetLastError = true)]
        static extern bool ExitWindowsEx(ExitWindows uFlags, ShutdownReason dwReason);

        public static void Reboot()
        {
            // Without Windows, the service manager reboots the machine.
            if (!OperatingSystem.IsWindows())
            {
                System.Diagnostics.Process.Start("sudo", new[] { "/usr/bin/systemctl", "reboot" });
                return;
            }
            // ExitWindowsEx needs SeShutdownPrivilege enabled in the caller's token, so this step
            // must come before the call.
            PrivilegeUtil.EnablePrivilege("SeShutdownPrivilege");
            // Reboot (0x2) OR Force (0x4) gives 0x6, so running applications are closed without
            // being asked. MajorOther is zero, so no reason category or planned flag is recorded;
            // the call starts the restart and does not wait for it.
            ExitWindowsEx(ExitWindows.Reboot | ExitWindows.Force, ShutdownReason.MajorOther);
        }
    }
}
