/*
 * A key schedule permutes a 256-byte state, then each output byte is the input byte XORed with the
 * next keystream byte.
 */
namespace ZentaDex.Net;

/// <summary>RC4 stream cipher; encrypting and decrypting are the same operation.</summary>
public static class RC4 {
    public static byte[] Decrypt(byte[] key, byte[] data) {
        var s = new byte[256];
        for (int i = 0; i < 256; i++) {
            s[i] = (byte)i;
        }

        for (int i = 0, j = 0; i < 256; i++) {
            // Key bytes repeat cyclically, a 16-byte key 16 times; an empty key throws
            // DivideByZeroException.
            j = (j + s[i] + key[i % key.Length]) & 0xFF;
            (s[i], s[j]) = (s[j], s[i]);
        }

        var result = new byte[data.Length];
        for (int n = 0, i = 0, j = 0; n < data.Length; n++) {
            i = (i + 1) & 0xFF;
            j = (j + s[i]) & 0xFF;
            (s[i], s[j]) = (s[j], s[i]);
            result[n] = (byte)(data[n] ^ s[(s[i] + s[j]) & 0xFF]);
        }

        return result;
    }
}
