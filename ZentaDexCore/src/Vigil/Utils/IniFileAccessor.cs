/*
 * Reads the whole file again on each lookup and walks it line by line, tracking the current
 * section header and returning the trimmed value of the first key that matches in that section.
 */
using System.IO;

namespace Vigil.Utils
{
    /// <summary>
    /// Reads "[Section]" / "Key=Value" text files. Names match case-insensitively; a missing file,
    /// section or key gives the default.
    /// </summary>
    public class IniFileAccessor
    {
        private readonly string fileName;

        public IniFileAccessor(string fileName)
        {
            this.fileName = fileName;
        }

        public string GetIniString(string section, string key, string defaultValue = "")
        {
            if (!File.Exists(fileName))
                return defaultValue;

            // Stays null until the first header, so keys above every header match only when
            // section is null.
            string current = null;
            foreach (string raw in File.ReadAllLines(fileName))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    current = line.Substring(1, line.Length - 2).Trim();
                }
                else if (string.Equals(current, section, StringComparison.OrdinalIgnoreCase))
                {
                    int eq = line.IndexOf('=');
                    // eq > 0 skips lines with no '=' or an empty key; the value keeps any later
                    // '=', so a=b=c gives b=c.
                    if (eq > 0 && string.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                        return line.Substring(eq + 1).Trim();
                }
            }
            return defaultValue;
        }
    }
}
