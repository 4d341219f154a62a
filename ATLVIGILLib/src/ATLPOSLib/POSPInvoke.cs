/*
 * Declares a managed contract for the vigilpos module, its native entry points, and the callback
 * type the native side invokes with a relay number and a pulse flag. Instance entry points take
 * the pointer from CPOS__new as self. The callback register and reset calls take no self, so they
 * are not tied to any one CPOS object.
 */
using System;
using System.Runtime.InteropServices;
using Vigil.PInvoke.Common;

namespace ATLPOSLib
{
    #region POSPInvoke - Common Interface
    /// <summary>
    /// The native side calls through a function pointer made from this delegate. The delegate
    /// instance must stay referenced for as long as it is registered, or the GC may collect it and
    /// leave that pointer dangling.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void MessageReceivedDelegate(int nRelay, bool bPulsed);
    /// <summary>
    /// IPOS uses long for counts, types and ports, while the matching CPOS__ entry points take int,
    /// so an implementation narrows each value. An unchecked cast keeps only the low 32 bits; for
    /// example, 4294967297 becomes 1.
    /// </summary>
    public interface IPOS
    {
        void Start();
        void Stop();
        bool IsValid();
        IntPtr hWndPOSLiveViewer {
            get; set; }
        bool IsRunning();
        IntPtr hWndBarney { get; set; }
        void GetPOSCache(long NumRecords);
        Array GetPOSTerminalTypes();
        Array GetPOSConnectionTypes();
        Array GetPOSTerminalTypesByConnection(long ConnectionType);

        /// <summary>
        /// The arguments map one to one, in order, onto CPOS__StartTerminal, and DBIP is the only
        /// text value.
        /// </summary>
        void StartTerminal(long Terminal, long Type, long Register, string DBIP, long DBPort, long ConnectionType, long SerialPort, long BaudRate, long Parity, long Databits, long Stopbits, long wIPPort);
    }
    #endregion

    /// <summary>
    /// Entry points of the native CPOS object in "vigilpos". Instance calls pass the handle from
    /// CPOS__new first; returned strings are malloc'd copies that the marshaller frees.
    /// </summary>
    public static class POSPInvoke
    {
        /// <summary>
        /// nint is pointer-sized, so window handles round-trip unchanged in both 32- and 64-bit
        /// processes.
        /// </summary>
        [DllImport("vigilpos", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern nint CPOS__get_hWndPOSLiveViewer([In, Out] HandleRef self);
        [DllImport("vigilpos", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern void CPOS__put_hWndPOSLiveViewer([In, Out] HandleRef self, nint newVal);
        [DllImport("vigilpos", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern nint CPOS__get_hWndBarney([In, Out] HandleRef self);
        [DllImport("vigilpos", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern void CPOS__put_hWndBarney([In, Out] HandleRef self, nint newVal);
        [DllImport("vigilpos", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern nint CPOS__new();
        [DllImport("vigilpos", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern void CPOS__delete([In, Out] HandleRef self);
        /// <summary>
        /// Variant is returned by value, so its managed layout must match the native Variant.
        /// </summary>
        [DllImport("vigilpos", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Variant CPOS__GetPOSConnectionTypes([In, Out] HandleRef self);
        [DllImport("vigilpos", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Variant CPOS__GetPOSTerminalTypes([In, Out] HandleRef self);
        [DllImport("vigilpos", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern Variant CPOS__GetPOSTerminalTypesByConnection([In, Out] HandleRef self, int ConnectionType);
        [DllImport("vigilpos", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern void CPOS__GetPOSCache([In, Out] HandleRef self, int NumRecords);
        [DllImport("vigilpos", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern bool CPOS__IsRunning([In, Out] HandleRef self);
        [DllImport("vigilpos", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern bool CPOS__IsValid([In, Out] HandleRef self);
        [DllImport("vigilpos", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern void CPOS__Start([In, Out] HandleRef self);
        /// <summary>
        /// Eleven arguments are 32-bit ints and DBIP is passed as a narrow null-terminated string.
        /// Only their position ties each argument to its native parameter.
        /// </summary>
        [DllImport("vigilpos", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern void CPOS__StartTerminal([In, Out] HandleRef self, int Terminal, int Type, int Register, string DBIP, int DBPort, int ConnectionType, int SerialPort, int BaudRate, int Parity, int Databits, int Stopbits, int wIPPort);
        [DllImport("vigilpos", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern void CPOS__Stop([In, Out] HandleRef self);
        /// <summary>
        /// This call is static with no self. The delegate passed here must be kept alive for as
        /// long as the native side may still call it.
        /// </summary>
        [DllImport("vigilpos", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern void CPOS__RegisterMessageReceivedCallback(MessageReceivedDelegate MessageReceived);
        [DllImport("vigilpos", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern void CPOS__ResetMessageReceivedCallback();
    }
}
