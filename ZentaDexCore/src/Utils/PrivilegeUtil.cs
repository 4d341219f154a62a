/*
 * Turns on one named privilege, e.g. SeShutdownPrivilege, in the current process's access token
 * through the Windows advapi32 API. EnablePrivilege opens the token for adjusting and querying,
 * looks up the privilege's LUID, marks it enabled in a one-entry TOKEN_PRIVILEGES and applies it
 * before closing the token handle.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace ZentaDex.Core.Utils
{
    internal static class PrivilegeUtil
    {
        public const string SE_RESTORE_NAME = "SeRestorePrivilege";
        public const string SE_BACKUP_NAME = "SeBackupPrivilege";
        public const string SE_SHUTDOWN_NAME = "SeShutdownPrivilege";

        private const int ANYSIZE_ARRAY = 1;

        private const UInt32 TOKEN_QUERY = 0x00000008;
        private const UInt32 TOKEN_ADJUST_PRIVILEGES = 0x00000020;
        private const UInt32 SE_PRIVILEGE_ENABLED = 0x00000002;

        /// <summary>
        /// Mirrors the native LUID_AND_ATTRIBUTES: the 64-bit LUID split into two 32-bit halves,
        /// packed on 4 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        private struct LUID_AND_ATTRIBUTES
        {
            public LUID Luid;
            public UInt32 Attributes;
        }

        private struct LUID
        {
            public UInt32 LowPart;
            public Int32 HighPart;
        }

        private struct TOKEN_PRIVILEGES
        {
            public Int32 PrivilegeCount;
            /// <summary>
            /// The single entry matches the PrivilegeCount of 1 set in EnablePrivilege.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = ANYSIZE_ARRAY)]
            public LUID_AND_ATTRIBUTES[] Privileges;
        }

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool OpenProcessToken(IntPtr ProcessHandle, UInt32 DesiredAccess, out IntPtr TokenHandle);

        [DllImport("advapi32.dll")]
        private static extern bool LookupPrivilegeValue(string lpSystemName, string lpName, ref LUID lpLuid);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool AdjustTokenPrivileges(IntPtr TokenHandle, [MarshalAs(UnmanagedType.Bool)] bool DisableAllPrivileges, ref TOKEN_PRIVILEGES NewState, UInt32 Zero, IntPtr Null1, IntPtr Null2);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern Boolean CloseHandle(IntPtr hObject);

        public static bool EnablePrivilege(string name)
        {
            bool tokenAdjusted = false;
            IntPtr tokenHandle;
            if (OpenProcessToken(Process.GetCurrentProcess().Handle, TOKEN_ADJUST_PRIVILEGES | TOKEN_QUERY, out tokenHandle)) {
                TOKEN_PRIVILEGES tokenPrivileges = new TOKEN_PRIVILEGES
                {
                    PrivilegeCount = 1,
                    Privileges = new LUID_AND_ATTRIBUTES[1]
                };
                tokenPrivileges.Privileges[0].Attributes = SE_PRIVILEGE_ENABLED;
                // A null system name looks the privilege up on the local machine. An unknown name
                // leaves the token untouched and the result false.
                if (LookupPrivilegeValue(null, name, ref tokenPrivileges.Privileges[0].Luid)) {
                    // AdjustTokenPrivileges can return true without granting a privilege the token
                    // lacks, so the last Win32 error must also be zero to count as success.
                    tokenAdjusted = AdjustTokenPrivileges(tokenHandle, false, ref tokenPrivileges, 0, IntPtr.Zero, IntPtr.Zero)
                        && Marshal.GetLastWin32Error() == 0;
                }
                // An opened handle is closed whatever the lookup or adjust returned. A failed open
                // simply yields false.
                CloseHandle(tokenHandle);
            }
            return tokenAdjusted;
        }
    }
}
