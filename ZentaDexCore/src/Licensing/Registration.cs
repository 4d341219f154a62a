/*
 * Answers licensing questions for numbered modules by pairing each module ID with this machine's
 * MAC address, which is fetched once and cached. Many queries build a fresh VigilRegister,
 * initialize it with the module ID and the MAC address, and read one property, so apart from the
 * address nothing is kept between calls. Server-wide checks combine modules 9, 14, 15 and 18, and
 * the local license count uses module 10.
 */
using System.Runtime.InteropServices;
using Vigil.PInvoke;
using Vigil.Registration;

namespace ZentaDex.Core.Licensing
{
    internal static class Registration
    {
        private static string macAddress;
        private static readonly object lockObject = new();

        private const string REGISTER_ISREGISTERED_PARM = "19A77CD7-63EE-456c-8F1E-DBAE2A86EE8D";
        private const string REGISTER_UNREGISTER_PARM = "28D45C5E-ADE6-47ff-975F-C2324AE9F4B0";

        [DllImport("Vigil.dll", EntryPoint = "IsModuleRegistered")]
        static extern int IsModuleRegistered(int nModuleID, string MacAddress,
            string Param);

        [DllImport("Vigil.dll", EntryPoint = "AllowedToRegister")]
        static extern int AllowedToRegister();

        [DllImport("Vigil.dll", EntryPoint = "UnregisterModule")]
        static extern int UnregisterModule(int nModuleID,
          [MarshalAs(UnmanagedType.VBByRefStr)] ref string sMacAddress,
          [MarshalAs(UnmanagedType.VBByRefStr)] ref string Param);


        /// <summary>
        /// Converts the description to a module ID and reports whether that module is registered or
        /// still inside a trial.
        /// </summary>
        public static bool CheckModuleRegistration(string moduleDescription)
        {
            int moduleID = VigilRegisterContants.GetRegisterModuleID(moduleDescription);
            string serialNumber = Registration.GetMacAddress();

            return Registration.IsModuleUsable(moduleID, serialNumber);
        }

        public static bool IsModuleRegistered(int moduleId)
        {
            string serialNumber = GetMacAddress();
            string param = REGISTER_ISREGISTERED_PARM;

            // Passes the cached MAC address and a fixed parameter string by ref; any nonzero
            // return counts as registered.
            return vigil.IsModuleRegistered(moduleId, ref serialNumber, ref param) != 0;
        }

        /// <summary>
        /// Returns 0 when module 10 is neither registered nor in an active trial; otherwise any
        /// count of zero or less becomes 1000, so a registered count of 0 returns 1000 and a count
        /// of 5 returns 5.
        /// </summary>
        public static long LocalVALicenseCount()
        {
            if (!CheckModuleRegistration(VigilRegisterContants.GetRegisterModuleString(10)))
            {
                return 0;
            }

            int licenseCount = RegisterLicenseCount(10, Registration.GetMacAddress());
            return licenseCount <= 0 ? 1000L : (long)licenseCount;
        }

        public static int GetLicenseCount(int moduleId)
        {
            VigilRegister vigilRegister = new();

            vigilRegister.InitializeRegister(moduleId, GetMacAddress());

            return vigilRegister.LicenseCount;
        }

        public static int GetTrialDaysRemaining(int moduleId)
        {
            VigilRegister vigilRegister = new();
            vigilRegister.InitializeRegister(moduleId, Registration.GetMacAddress());

            return vigilRegister.NumberOfTrialDaysRemaining;
        }

        public static bool IsTrialVersion(int moduleId)
        {
            VigilRegister vigilRegister = new();
            vigilRegister.InitializeRegister(moduleId, GetMacAddress());

            return vigilRegister.IsTrialVersion;
        }

        /// <summary>
        /// In trial mode only when none of modules 9, 14, 15 and 18 is registered.
        /// </summary>
        public static bool ServerInTrialMode()
        {
            return !IsModuleRegistered(9) && !IsModuleRegistered(14) &&
                !IsModuleRegistered(15) && !IsModuleRegistered(18);
        }

        /// <summary>
        /// Expired needs trial mode plus zero remaining trial days on modules 9, 14 and 18.
        /// </summary>
        public static bool ServerTrialModeExpired()
        {
            return ServerInTrialMode() && GetTrialDaysRemaining(9) == 0 &&
                GetTrialDaysRemaining(14) == 0 && GetTrialDaysRemaining(18) == 0;
        }

        public static int GetServerTrialModeDaysLeft()
        {
            // Outside trial mode this returns 0; inside it, module 9's remaining trial days.
            return !ServerInTrialMode() ? 0 : GetTrialDaysRemaining(9);
        }

        public static bool IsAllowedToRegister()
        {
            return vigil.AllowedToRegister() != 0;
        }

        public static bool Register(int moduleId, string key)
        {
            VigilRegister vigilRegister = new();
            vigilRegister.InitializeRegister(moduleId, GetMacAddress());

            return vigilRegister.Register(key);
        }

        public static void Unregister(int moduleId)
        {
            string macAddress = GetMacAddress();
            string param = REGISTER_UNREGISTER_PARM;

            vigil.UnregisterModule(moduleId, macAddress, param);
        }

        /// <summary>
        /// Usable means registered, or a trial with at least one day left; a trial at 0 days is not
        /// usable.
        /// </summary>
        private static bool IsModuleUsable(int nModuleID, string serialNumber)
        {
            VigilRegister vigilRegister = new();
            vigilRegister.InitializeRegister(nModuleID, serialNumber);

            return vigilRegister.IsRegistered() || vigilRegister.IsTrialVersion && vigilRegister.NumberOfTrialDaysRemaining > 0;
        }

        /// <summary>
        /// A registered module gives its license count, with a negative count replaced by 1000; an
        /// active trial gives 1000; anything else gives 0.
        /// </summary>
        private static int RegisterLicenseCount(int nModuleID, string serialNumber)
        {
            int nLicenseCount = 0;

            VigilRegister vigilRegister = new();
            vigilRegister.InitializeRegister(nModuleID, serialNumber);

            if (vigilRegister.IsRegistered())
            {
                nLicenseCount = vigilRegister.LicenseCount;

                if (nLicenseCount < 0)
                {
                    nLicenseCount = 1000;
                }
            }
            else
            if (vigilRegister.IsTrialVersion && vigilRegister.NumberOfTrialDaysRemaining > 0)
            {
                nLicenseCount = 1000;
            }

            return nLicenseCount;
        }

        /// <summary>
        /// The lock keeps concurrent callers from fetching the address at the same time; a null or
        /// empty result is fetched again on the next call instead of being cached.
        /// </summary>
        public static string GetMacAddress()
        {
            lock (lockObject)
            {
                if (string.IsNullOrEmpty(macAddress))
                {
                    ATLMACLib.MAC mac = new();
                    macAddress = mac.GetMacAddress();
                }
            }

            return macAddress;
        }
    }
}
