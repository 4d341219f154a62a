/*
 * Keeps a rule's regions in a dictionary keyed "region" plus an index, and persists them as
 * numbered registry subkeys of a caller-given key. Load reads subkeys from index 0 until one is
 * missing. Save drops trailing empty regions, deletes subkeys 0 to 16, then rewrites the regions
 * in order until one has no points. Region(n) returns the stored region, or creates and stores a
 * new one.
 */
using System.Collections.Generic;
using System.Linq;
using Vigil.PInvoke;
using ZentaDex.Core.Utils;

namespace ZentaDex.Core.Analytics;

internal class VARuleRegions
{
    private readonly Dictionary<string, VARuleRegion> m_cRegions = new Dictionary<string, VARuleRegion>();

    public VideoAnalytics.EnumVARuleType RuleType { get; set; }

    public VARuleRegions()
    {
        RuleType = VideoAnalytics.EnumVARuleType.eVAOccupancy;
    }

    public VARuleRegion Region(int nRegion)
    {
        if (m_cRegions.ContainsKey("region" + nRegion))
        {
            return m_cRegions["region" + nRegion];
        }

        // Trailing regions with no points are dropped before a new one is added, so unused entries
        // do not pile up.
        ValidateRuleRegions();
        VARuleRegion vARuleRegion = new VARuleRegion();
        m_cRegions["region" + nRegion] = vARuleRegion;
        return vARuleRegion;
    }

    private void ValidateRuleRegions()
    {
        // Checks the last key in enumeration order. For example, with region 0 holding points and
        // regions 1 and 2 empty, it removes 2, then 1, and stops at 0.
        while (m_cRegions.Count > 0 && m_cRegions[m_cRegions.Keys.ElementAt(m_cRegions.Count - 1)].Points.Count == 0)
        {
            m_cRegions.Remove(m_cRegions.Keys.ElementAt(m_cRegions.Count - 1));
        }
    }

    private void ClearRuleRegions(string sKey)
    {
        for (int i = 0; i <= 16; i++)
        {
            RegistryUtil.DeleteKey(RegistryHive.LocalMachine, sKey + VideoAnalytics.VARuleRegionKey(i));
        }
    }

    public void Load(VideoAnalytics.EnumVARuleType eRuleType, string sKey)
    {
        RuleType = eRuleType;
        int num = 0;
        string text = sKey + VideoAnalytics.VARuleRegionKey(num);
        // Loading stops at the first missing index, so a gap ends it. Entries already in the
        // dictionary are kept.
        while (RegistryUtil.KeyExists(RegistryHive.LocalMachine, text))
        {
            VARuleRegion vARuleRegion = new VARuleRegion();
            vARuleRegion.LoadSettings(text);
            m_cRegions["region" + num] = vARuleRegion;
            num++;
            text = sKey + VideoAnalytics.VARuleRegionKey(num);
        }
    }

    public void Save(string sKey)
    {
        ValidateRuleRegions();
        ClearRuleRegions(sKey);
        int num = 0;
        int num2 = 0;
        for (num2 = 0; num2 < m_cRegions.Count; num2++)
        {
            string sKey2 = sKey + VideoAnalytics.VARuleRegionKey(num);
            if (!Region(num2).SaveSettings(sKey2))
            {
                // Setting the counter to Count ends the loop at the first region with no points.
                // num counts only written regions, so the subkeys stay consecutive.
                num2 = m_cRegions.Count;
            }
            else
            {
                num++;
            }
        }
    }
}
