using ATLSECURELib;
using Vigil.PInvoke;
using Vigil.PInvoke.Interfaces;

namespace ATLSECURELib
{
    /// <summary>
    /// Wraps the native crypto object; all the work of each method is done natively.
    /// </summary>
    public class VigilCrypto : AbstractNativeObjectWrapper, IVigilCrypto
    {
        public VigilCrypto()
            : base(VigilCryptoPInvoke.CVigilCrypto_new, VigilCryptoPInvoke.CVigilCrypto_delete)
        {
        }

        // Cascaded method for encrypting/decrypting when reading/writing to a non-FIPS compliant source.
        // Example: this is used with writing/reading to registry, it employs several methods to perform cascaded encode/decode.
        public string EncryptUsingPassword(string strPassword, string strPlaintextData)
        {
            return VigilCryptoPInvoke.CVigilCrypto_EncryptUsingPassword(m_oNativeHandle, strPassword, strPlaintextData);
        }

        /// <summary>
        /// Must be given the same password that EncryptUsingPassword used.
        /// </summary>
        public string DecryptUsingPassword(string strPassword, string strEncryptedData)
        {
            return VigilCryptoPInvoke.CVigilCrypto_DecryptUsingPassword(m_oNativeHandle, strPassword, strEncryptedData);
        }

        /// <summary>
        /// Returns the native hash of the password.
        /// </summary>
        public string HashPasswd(string strPassword)
        {
            return VigilCryptoPInvoke.CVigilCrypto_HashPasswd(m_oNativeHandle, strPassword);
        }

        /// <summary>
        /// Rewrites a stored encrypted value through the native side, using the given key and value
        /// names.
        /// </summary>
        public void MigrateEncryptedRegValue(string strKey, string strValue)
        {
            VigilCryptoPInvoke.CVigilCrypto_MigrateEncryptedRegValue(m_oNativeHandle, strKey, strValue);
        }
    }
}
