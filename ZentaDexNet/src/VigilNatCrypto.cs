namespace ZentaDex.Net;

using System.Security.Cryptography;

/// <summary>
/// Session key and RC4 cipher for data sent through the relay tunnel.
/// </summary>
public static class VigilNatCrypto {
    const int KEY_LENGTH = 16; // fits VigilNatMessage.Serial

    /// <summary>
    /// Makes a random session key. The relay's own key wrapping is not part of this code, so the key
    /// handed to the relay (in VigilNatMessage.Serial) is the key itself.
    /// </summary>
    public static void GeneratePrivateKey(out byte[] key, out byte[] encryptedKey) {
        key = RandomNumberGenerator.GetBytes(KEY_LENGTH);
        encryptedKey = (byte[])key.Clone();
    }

    public static byte[] Encrypt(byte[] data, byte[] key) => RC4.Decrypt(key, data);

    public static byte[] Decrypt(byte[] data, byte[] key) => RC4.Decrypt(key, data);
}
