/*
 * Stores license counts and remaining trial days per EnumLicenseModule. Its lookups treat a module
 * that is not listed as having zero licenses and no trial.
 */
using System.Collections.Generic;

using ZentaDex.Settings.Support;


namespace ZentaDex.Settings.Capabilities
{
    public class VigilLicensing
    {
        public Dictionary<EnumLicenseModule, int> ModuleLicenses { get; set; } = new Dictionary<EnumLicenseModule, int>();
        public Dictionary<EnumLicenseModule, int> ModuleTrialDaysLeft { get; set; } = new Dictionary<EnumLicenseModule, int>();
        public int GetLicenseCount(EnumLicenseModule module)
        {
            if (ModuleLicenses.ContainsKey(module))
                return ModuleLicenses[module];
            return 0;
        }
        /// <summary>
        /// A module with 0 or fewer days left, or one not listed, has no trial; 3 days left gives
        /// true.
        /// </summary>
        public bool HasTrial(EnumLicenseModule module)
        {
            return ((ModuleTrialDaysLeft.ContainsKey(module)) && (ModuleTrialDaysLeft[module] > 0));
        }
    }
}
