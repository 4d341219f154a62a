using ZentaDex.Net;

namespace ZentaDex.Settings.UI.Crypto;

/// <summary>
/// Decodes a value in the data port's CSIB640 envelope (the form of --encryptedpassword).
/// </summary>
public static class VigilCrypto
{
    /// <summary>
    /// The decoded text of a CSIB640 value, done by VigilParser.DataEnd with its own key;
    /// any other value is returned unchanged.
    /// </summary>
    public static string CSIDecrypt(string value)
    {
        var parser = new VigilParser { Data = value };
        parser.DataEnd();
        return parser.Data;
    }
}
