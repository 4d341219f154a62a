using System;
using System.Runtime.InteropServices;

namespace ATLPOSLib
{
    #region POSPInvoke - Common Interface
    /// <summary>
    /// Cdecl is required for native code to call back through this delegate; the caller must keep
    /// the delegate instance referenced for as long as native code may use it, or it can be
    /// collected.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void MessageReceivedDelegate(int nRelay, bool bPulsed);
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
        /// Connection details go in one call; the serial fields and wIPPort relate to different
        /// ConnectionType values, so each field counts only for the matching connection type.
        /// </summary>
        void StartTerminal(long Terminal, long Type, long Register, string DBIP, long DBPort, long ConnectionType, long SerialPort, long BaudRate, long Parity, long Databits, long Stopbits, long wIPPort);
    }
    #endregion

}
