/*
 * Groups string ids into four static classes by area; each value must match an entry in the
 * language module's table.
 */
namespace Vigil.Common.Constants
{
    // Ids of the language module's strings (Vigil.Localization.Languages.GetLanString).
    public static class LangCommonStrings
    {
        public const uint Channel = 11972;
    }

    public static class LangMenuStrings
    {
        /// <summary>
        /// Start and Stop are consecutive ids, as are Recording, Audio and Video after them.
        /// </summary>
        public const uint Start = 10471;
        public const uint Stop = 10472;
    }

    public static class LangBaseStrings
    {
        public const uint Recording = 10473;
    }

    public static class LangSettingsStrings
    {
        public const uint Audio = 10474;
        public const uint Video = 10475;
    }
}
