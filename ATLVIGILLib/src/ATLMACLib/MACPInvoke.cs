/*
 * Binds one vigilmac export that fills a caller-sized StringBuilder, passing its capacity as
 * retcap and returning an int.
 */
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace ATLMACLib {


    [SuppressUnmanagedCodeSecurity]
    public static class MACPInvoke {
        [DllImport("vigilmac", CharSet = CharSet.Ansi, ExactSpelling = true, SetLastError = true)]
        public static extern int GetMacAddress(StringBuilder retval, int retcap);
    }
}
