/*
 * Declares Windows native entry points from kernel32 and user32 for loading, locating and freeing
 * native modules and for reading string resources out of them; `CharSet.Auto` lets the runtime
 * pick the Unicode variant of each function.
 */
using System;
using System.Text;
using System.Security;
using System.Runtime.InteropServices;

namespace Vigil.Localization
{


    /// <summary>
    /// The attribute tells the runtime to skip its code-access security stack walk when these
    /// imports are called.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal sealed class Win32
    {
        // http://www.pinvoke.net/default.aspx/kernel32/LoadLibrary.html
        [DllImport("kernel32", EntryPoint = "LoadLibrary", CharSet = CharSet.Auto)]
        public static extern IntPtr LoadLibrary(string lpFileName);

        /// <summary>
        /// Returns the handle of a module already loaded in the process, without loading it or
        /// raising its reference count; IntPtr.Zero means it is not loaded.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "GetModuleHandle", CharSet = CharSet.Auto)]
        public static extern IntPtr GetModuleHandle(string lpModuleName);

        // http://www.pinvoke.net/default.aspx/kernel32.loadlibraryex
        [DllImport("kernel32.dll", EntryPoint = "LoadLibraryEx", CharSet = CharSet.Auto)]
        public static extern IntPtr LoadLibraryEx(string dllFilePath, IntPtr hFile, UInt32 dwFlags);

        // http://www.pinvoke.net/default.aspx/kernel32/FreeLibrary.html
        [DllImport("kernel32", EntryPoint = "FreeLibrary", CharSet = CharSet.Auto)]
        public static extern IntPtr FreeLibrary(IntPtr hLibModule);

        // http://www.pinvoke.net/default.aspx/user32/LoadString.html
        [DllImport("user32.dll", EntryPoint = "LoadString", CharSet = CharSet.Auto)]
        public static extern int LoadString(IntPtr hInstance, uint uId, StringBuilder lpBuffer, int nBufferMax);
    }
}
