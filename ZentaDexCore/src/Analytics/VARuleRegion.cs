/*
 * Keeps one rule region as a list of 2D points plus three integer values, and stores them as named
 * values under a caller-given key in HKEY_LOCAL_MACHINE. LoadSettings reads the integers with
 * fallbacks and rebuilds the points from one text value. SaveSettings writes them back and returns
 * whether any points were written.
 */
using System.Collections.Generic;
using System.Globalization;
using Vigil.PInvoke;
using ZentaDex.Core.Utils;

namespace ZentaDex.Core.Analytics;

internal class VARuleRegion
{
    private readonly List<Point2D> m_cPoints = new List<Point2D>();

    public int POSRegister { get; set; }

    public int POSDwell { get; set; }

    public int POSDwellMax { get; set; }

    public List<Point2D> Points => m_cPoints;

    public VARuleRegion()
    {
        // These match the LoadSettings fallbacks, so a new region and one read from an empty key
        // start out the same.
        POSDwell = 2;
        POSDwellMax = 300;
    }

    public void LoadSettings(string sKey)
    {
        POSRegister = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, sKey, "POSRegister", 0);
        POSDwell = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, sKey, "POSDwell", 2);
        POSDwellMax = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, sKey, "POSDwellMax", 300);
        // An absent value reads as an empty string, which leaves the point list empty.
        StringToPoints(RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, sKey, "Points", ""));
    }

    public bool SaveSettings(string sKey)
    {
        RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, sKey, "POSRegister", POSRegister, RegistryView.Default, bFlush: false);
        RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, sKey, "POSDwell", POSDwell, RegistryView.Default, bFlush: false);
        RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, sKey, "POSDwellMax", POSDwellMax, RegistryView.Default, bFlush: false);
        string sNewValue = PointsToString();
        // A region with no points writes no Points value and returns false; VARuleRegions.Save
        // stops saving further regions at that point.
        if (!string.IsNullOrEmpty(sNewValue))
        {
            RegistryUtil.WriteStringValue(RegistryHive.LocalMachine, sKey, "Points", sNewValue, RegistryView.Default, bFlush: false);
            return true;
        }

        return false;
    }

    private string PointsToString()
    {
        string text = "";
        foreach (Point2D cPoint in m_cPoints)
        {
            // Invariant culture keeps '.' as the decimal mark, so it cannot clash with the ','
            // between X and Y. For example, (1.5, 2) gives "1.5,2; ".
            text = text + cPoint.X.ToString(CultureInfo.InvariantCulture) + "," + cPoint.Y.ToString(CultureInfo.InvariantCulture) + "; ";
        }

        return text;
    }

    private void StringToPoints(string sPoints)
    {
        m_cPoints.Clear();
        string[] array = sPoints.Split(';');
        foreach (string text in array)
        {
            string[] array2 = text.Split(',');
            // The trailing "; " leaves a last segment with no comma, which this test skips. No
            // more than 24 points are kept.
            if (array2.Length > 1 && m_cPoints.Count < 24)
            {
                Point2D item = new Point2D
                {
                    X = Vigil.Utils.NoneExceptionConvert.ToDoubleWithDefault(array2[0], 0.0),
                    Y = Vigil.Utils.NoneExceptionConvert.ToDoubleWithDefault(array2[1], 0.0)
                };
                m_cPoints.Add(item);
            }
        }
    }
}
