/*
 * String helpers: splitting with optional empty-entry removal, trimming and de-duplication, plus
 * adding or stripping trailing backslashes on paths.
 */
using System;
using System.Collections.Generic;

namespace ZentaDex.Core.Utils
{
    static class StringUtil
    {
        public static List<string> Explode(string sList, string sDelim = ",", bool bIncludeEmptyStrings = true,
            bool bUniqueEntries = false, bool bTrimWhiteSpace = false)
        {
            Dictionary<string, bool> m=new Dictionary<string, bool>();
            List<string> retList = new List<string>();

            // Empty entries are removed before trimming, so Explode("a, ,b", ",", false, false,
            // true) still yields "a", "", "b". A null sList throws.
            foreach (string s in sList.Split(new string[] { sDelim },
                bIncludeEmptyStrings ? StringSplitOptions.None : StringSplitOptions.RemoveEmptyEntries))
            {
                string n = bTrimWhiteSpace ? s.Trim() : s;
                
                if (bUniqueEntries)
                {
                    // De-duplication runs after trimming, is case-sensitive, and keeps the first
                    // occurrence in its original order.
                    if (!m.ContainsKey(n))
                    {
                        m[n] = true;
                        retList.Add(n);
                    }
                }
                else
                {
                    retList.Add(n);
                }
            }

            return retList;
        }

        public static string AddTrailingBackslash(string s)
        {
            if (!s.EndsWith("\\")) return s + "\\";
            return s;
        }

        public static string DelTrailingBackslash(string s)
        {
            // TrimEnd strips every trailing backslash, so "C:\dir\\" becomes "C:\dir", while
            // AddTrailingBackslash adds at most one.
            return s.TrimEnd('\\');
        }
    }
}
