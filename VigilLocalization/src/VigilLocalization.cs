using System;

namespace Vigil.Localization
{
    /// <summary>
    /// The settings client's strings. An id is either a number of the language module read by
    /// Languages, or a name (IDS_*) for which no table exists, so the default given stands for it.
    /// </summary>
    public static class VigilLocalization
    {
        /// <summary>
        /// The loaded language's text for id, else def, else id itself; then, as asked, with a
        /// trailing colon or ellipsis, in parentheses, and with '&amp;' mnemonics removed.
        /// </summary>
        public static string GetString(string id, string? def = null, bool withColon = false, bool withEllipses = false, bool inParens = false, bool stripMnemonic = false)
        {
            string? text = null;
            if (uint.TryParse(id, out uint number))
            {
                try
                {
                    text = Languages.GetLanString(number);
                }
                catch (DllNotFoundException)
                {
                    // No native store or language module on this machine: as a module not loaded.
                    text = "LibERR";
                }
                // Languages marks a module it can't load and an id it lacks with these.
                if (text == "LibERR" || text.EndsWith("]NoStr"))
                    text = null;
            }
            text ??= def ?? id;

            if (stripMnemonic)
                text = text.Replace("&", "");
            if (inParens)
                text = "(" + text + ")";
            if (withColon)
                text += ":";
            if (withEllipses)
                text += "...";
            return text;
        }

        /// <summary>
        /// Makes language (a locale name such as "es_ES") the one Languages loads its module for.
        /// </summary>
        public static void LoadLanguage(string language)
        {
            Environment.SetEnvironmentVariable("LANG", language);
        }

        /// <summary>
        /// Keeps the language the system is set to (LANG), which Languages loads by default.
        /// </summary>
        public static void LoadSavedLanguage()
        {
        }
    }
}
