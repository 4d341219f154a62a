/*
 * Reads a MAC address from native code into a 13-character buffer. The text is returned only when
 * the call's return code is 12; any other code gives an empty string.
 */
using ATLMACLib;
using System.Text;

namespace ATLMACLib
{
    public class MAC : Vigil.PInvoke.Interfaces.IMAC
    {
        public MAC()
        {
        }

        ~MAC()
        {
        }

        public string GetMacAddress()
        {
            var macAddress = new StringBuilder(13);
            int returnCode = MACPInvoke.GetMacAddress(macAddress, 13);
            if (returnCode == 12)
                return macAddress.ToString();
            return ""; 
        }
    }
}
