using Vigil.PInvoke;

namespace Vigil.Registration
{
    /// <summary>
    /// One module's registration state for one MAC address, read from the licensing library
    /// (vigil). A module that is not registered runs as a trial while the library gives it days.
    /// </summary>
    public class VigilRegister
    {
        private const string REGISTER_PARAM = "19A77CD7-63EE-456c-8F1E-DBAE2A86EE8D";

        private int moduleId;
        private string macAddress = "";

        public void InitializeRegister(int moduleId, string macAddress)
        {
            this.moduleId = moduleId;
            this.macAddress = macAddress ?? "";
        }

        public bool IsRegistered()
        {
            string mac = macAddress, param = REGISTER_PARAM;
            return vigil.IsModuleRegistered(moduleId, ref mac, ref param) != 0;
        }

        public bool IsTrialVersion => !IsRegistered();

        public int NumberOfTrialDaysRemaining
        {
            get
            {
                string mac = macAddress, param = REGISTER_PARAM;
                return Math.Max(0, vigil.TrialDayLeft(moduleId, ref mac, ref param));
            }
        }

        public int LicenseCount
        {
            get
            {
                string mac = macAddress, param = REGISTER_PARAM;
                return vigil.GetLicenseCount(moduleId, ref mac, ref param);
            }
        }

        /// <summary>
        /// True when the library accepts the key for this module and MAC address.
        /// </summary>
        public bool Register(string key)
        {
            string mac = macAddress, param = REGISTER_PARAM;
            return vigil.RegisterModule(moduleId, ref mac, ref key, ref param) != 0;
        }
    }

    /// <summary>
    /// The module ids and the names the server asks for them by.
    /// </summary>
    public static class VigilRegisterContants
    {
        private static readonly Dictionary<int, string> modules = new()
        {
            [1] = "VIGIL SDK",
            [2] = "Camera Control Module",
            [3] = "Joystick Module",
            [4] = "VPOS",
            [9] = "IP Cameras",
            [10] = "Video Analytics",
            [11] = "Analog Cameras",
            [13] = "Media Drives",
            [14] = "Server",
            [15] = "Hybrid Cameras",
            [18] = "Alarm Station",
            [20] = "Substream Motion Detection",
        };

        /// <summary>
        /// The id of a module name (any case), or -1 for an unknown name.
        /// </summary>
        public static int GetRegisterModuleID(string moduleName)
        {
            foreach (var module in modules)
            {
                if (string.Equals(module.Value, moduleName, StringComparison.OrdinalIgnoreCase))
                    return module.Key;
            }
            return -1;
        }

        public static string GetRegisterModuleString(int moduleId)
        {
            return modules.TryGetValue(moduleId, out string name) ? name : "";
        }
    }
}
