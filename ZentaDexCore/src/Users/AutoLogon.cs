using ATLREQUESTLib;
using System.IO;
using System.Text;
using ZentaDex.Core.VigilServices;
using ZentaDex.Core.Utils;

namespace ZentaDex.Core.Users
{
    /// <summary>
    /// Stores one auto-logon user in a file in the application directory. Writing and deleting go
    /// through the integrity service rather than touching the file here.
    /// </summary>
    static class AutoLogon
    {
        public const string AUTO_LOGON_FILE = "AutoLogon.dat";
        public const string AUTO_LOGON_VERSION = "1";

        public static void DeleteAutoLogon()
        {
            //
            // Send request to integrity service.
            // Does not return the parser object, because the file no longer exists.
            //

            Request req = new Request()
            {
                ServerCommand = eCommand.DEG
            };

            req.AddParam("Operation", "DeleteAutoLogon");
            req.AddParam("File", Path.Combine(Global.GetAppPath(), AUTO_LOGON_FILE));

            IntegrityCommunicator.SendIntegrityCommand(req, out _);
        }

        public static void SaveAutoLogon(string sUser, string sPassword)
        {
            //
            // Send request to integrity service.
            //

            Request req = new Request()
            {
                ServerCommand = eCommand.DEG
            };

            req.AddParam("Operation", "SaveAutoLogon");

            ATLSECURELib.VigilCrypto crypto = new ATLSECURELib.VigilCrypto();
            // The encrypted string is turned into bytes with Encoding.Default and then Base64.
            // CheckAutoLogon reverses these steps, so both sides must change together.
            string sEncrPass = System.Convert.ToBase64String(Encoding.Default.GetBytes(crypto.EncryptUsingPassword("", sPassword)));
            req.AddParam("Version", AUTO_LOGON_VERSION);
            req.AddParam("User", sUser);
            req.AddParam("Password", sEncrPass);
            req.AddParam("File", Path.Combine(Global.GetAppPath(), AUTO_LOGON_FILE));

            IntegrityCommunicator.SendIntegrityCommand(req, out _);
        }

        public static bool CheckAutoLogon(out string sUser, out string sPassword)
        {
            sUser = "";
            sPassword = "";

            string file = Path.Combine(Global.GetAppPath(), AUTO_LOGON_FILE);
            // When the file is missing, this returns false and both out values stay empty.
            if (File.Exists(file))
            {
                // NOTE: This block is specifically designed to create a pass-through of this function to the integrity service.
                //       It allows the service to read the file and decrypt, so the key is not inside the user client.

                //
                // Send request to integrity service.
                //

                Request req = new Request()
                {
                    ServerCommand = eCommand.DEG
                };

                req.AddParam("Operation", "CreatePromiscuousFile");
                req.AddParam("File", file);

                // This request must complete before the file is opened below.
                IntegrityCommunicator.SendIntegrityCommand(req, out _);

                //
                // Decrypt and add to object
                //

                Vigil.Utils.IniFileAccessor ini = new Vigil.Utils.IniFileAccessor(file);
                sUser = ini.GetIniString("AutoLogon", "User");
                sPassword = ini.GetIniString("AutoLogon", "Password");

                ATLSECURELib.VigilCrypto crypto = new ATLSECURELib.VigilCrypto();
                // Reverses SaveAutoLogon: Base64-decode, rebuild the string with Encoding.Default,
                // then decrypt. Malformed Base64 throws FormatException here.
                sPassword = crypto.DecryptUsingPassword("", Encoding.Default.GetString(System.Convert.FromBase64String(sPassword)));

                // Returns true whenever the file exists, even if the stored values are empty.
                return true;
            }

            return false;
        }
    }
}
