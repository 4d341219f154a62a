/*
 * Keeps the skeleton regions of a video analytics rule and stores them under HKEY_LOCAL_MACHINE in
 * the registry. Each VASkeletonRegion holds up to 24 integer 3D points and up to 24
 * color-coordinate 2D points. They are stored as "x,y,z; " and "x,y; " text in the values Points
 * and ColorPoints. VASkeletonRegions maps keys "region0", "region1" and so on to regions. Load
 * reads numbered subkeys from index 0 until one is missing, and Save trims empty trailing regions,
 * deletes subkeys 0 to 16, then writes the regions in index order.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Vigil.PInvoke;
using Vigil.Utils;
using ZentaDex.Core.Utils;

namespace ZentaDex.Core.Analytics
{
    internal class VASkeletonRegion
    {
        private readonly List<Point3D> m_cPoints = new List<Point3D>();
        public List<Point3D> Points
        {
            get
            {
                return m_cPoints;
            }
        }
        private readonly List<Point2D> m_colorCoordinatePoints = new List<Point2D>();
        public List<Point2D> ColorCoordinatePoints
        {
            get { return m_colorCoordinatePoints; }
        }

        /// <summary>
        /// Replaces both point lists with what is stored under sKey, because each parse clears its
        /// list before adding.
        /// </summary>
        public void LoadSettings(string sKey)
        {
            StringToPoints(RegistryUtil.ReadStringValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "Points"));
            StringToColorPoints(RegistryUtil.ReadStringValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "ColorPoints"));
        }

        /// <summary>
        /// Writes both values only when there is at least one 3D point, and the color value is
        /// written even if it is empty. Returning false tells Save to stop at this region.
        /// </summary>
        public bool SaveSettings(string sKey)
        {
            string sPoints = PointsToString();
            string sColorPoints = ColorPointsToString();

            if (!string.IsNullOrEmpty(sPoints))
            {
                RegistryUtil.WriteStringValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "Points", sPoints);
                RegistryUtil.WriteStringValue(RegistryHive.HKEY_LOCAL_MACHINE, sKey, "ColorPoints", sColorPoints);
                return true;
            }

            return false;
        }

        private string PointsToString()
        {
            var sPoints = "";
            foreach (Point3D cPoint in m_cPoints)
            {
                sPoints += cPoint.X + "," + cPoint.Y + "," + cPoint.Z + "; ";
            }
            return sPoints;
        }

        private string ColorPointsToString()
        {
            var sPoints = "";
            foreach (Point2D cPoint in m_colorCoordinatePoints)
            {
                sPoints += string.Format(CultureInfo.InvariantCulture, "{0},{1}; ", cPoint.X, cPoint.Y);
            }
            return sPoints;
        }

        /// <summary>
        /// The trailing "; " leaves a last segment of " " that splits into one field and is
        /// skipped, so "1,2,3; 4,5,6; " gives two points.
        /// </summary>
        private void StringToPoints(string sPoints)
        {
            m_cPoints.Clear();
            string[] sVals = sPoints.Split(';');
            foreach (string t in sVals)
            {
                var cPoint = new Point3D();
                string[] sPoint = t.Split(',');

                // Segments with fewer than three fields are ignored, and nothing more is added
                // after 24 points. Fields parse as doubles, with 0 on bad input, and the int cast
                // truncates, so 12.7 becomes 12.
                if (sPoint.Length >= 3 && m_cPoints.Count < 24)
                {
                    cPoint.X = (int)NoneExceptionConvert.ToDoubleWithDefault(sPoint[0], 0);
                    cPoint.Y = (int)NoneExceptionConvert.ToDoubleWithDefault(sPoint[1], 0);
                    cPoint.Z = (int)NoneExceptionConvert.ToDoubleWithDefault(sPoint[2], 0);
                    m_cPoints.Add(cPoint);
                }
            }
        }

        private void StringToColorPoints(string sPoints)
        {
            m_colorCoordinatePoints.Clear();
            string[] sVals = sPoints.Split(';');
            foreach (string t in sVals)
            {
                var cPoint = new Point2D();
                string[] sPoint = t.Split(',');

                // Needs at least two fields, and the values stay doubles, unlike the 3D points.
                if (sPoint.Length > 1 && m_colorCoordinatePoints.Count < 24)
                {
                    cPoint.X = NoneExceptionConvert.ToDoubleWithDefault(sPoint[0], 0);
                    cPoint.Y = NoneExceptionConvert.ToDoubleWithDefault(sPoint[1], 0);
                    m_colorCoordinatePoints.Add(cPoint);
                }
            }
        }
    }

    internal class VASkeletonRegions
    {
        public VideoAnalytics.EnumVARuleType RuleType { get; set; }

        private readonly Dictionary<string, VASkeletonRegion> m_cRegions = new Dictionary<string, VASkeletonRegion>();
        public VASkeletonRegions()
        {
            RuleType = VideoAnalytics.EnumVARuleType.eVAOccupancy;
        }

        /// <summary>
        /// Returns the region stored as "region" plus nRegion, so Region(2) looks up "region2". If
        /// it is absent, empty trailing regions are trimmed first, then a new empty region is
        /// stored and returned.
        /// </summary>
        public VASkeletonRegion Region(int nRegion)
        {
            string sKey = "region" + nRegion;
            if (m_cRegions.ContainsKey(sKey))
            {
                return m_cRegions[sKey];
            }

            ValidateRuleRegions();

            var cRet = new VASkeletonRegion();
            m_cRegions["region" + nRegion] = cRet;
            return cRet;
        }

        private void ValidateRuleRegions() //If there are regions but the last one is empty, remove it.
        {
            // Loops so that several empty regions at the end are all dropped, stopping at the
            // first one with points or when none remain.
            while (m_cRegions.Count > 0)
            {
                if (m_cRegions[m_cRegions.Keys.ElementAt(m_cRegions.Count - 1)].Points.Count == 0)
                {
                    m_cRegions.Remove(m_cRegions.Keys.ElementAt(m_cRegions.Count - 1));
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Save calls this before writing, so subkeys in this index range left from an earlier save
        /// do not remain beside the new ones.
        /// </summary>
        private void ClearRuleRegions(string sKey)
        {
            for (var i = 0; i <= 16; i++)
            {
                RegistryUtil.DeleteKey(RegistryHive.HKEY_LOCAL_MACHINE, sKey + VideoAnalytics.VASkeletonRegionKey(i));                
            }
        }

        /// <summary>
        /// Reads consecutive subkeys starting at index 0 and stops at the first missing one.
        /// Entries already held under the same "region" key are overwritten.
        /// </summary>
        public void Load(VideoAnalytics.EnumVARuleType eRuleType, string sKey)
        {
            RuleType = eRuleType;

            int i = 0;
            string sSkeletonKey = sKey + VideoAnalytics.VASkeletonRegionKey(i);
            while (RegistryUtil.KeyExists(RegistryHive.HKEY_LOCAL_MACHINE, sSkeletonKey))
            {
                var cRegion = new VASkeletonRegion();
                cRegion.LoadSettings(sSkeletonKey);
                m_cRegions["region" + i] = cRegion;
                i++;
                sSkeletonKey = sKey + VideoAnalytics.VASkeletonRegionKey(i);
            }
        }

        public void Save(string sKey)
        {
            ValidateRuleRegions();
            ClearRuleRegions(sKey);
            int i = 0;
            string sSkeletonKey = sKey + VideoAnalytics.VASkeletonRegionKey(i);
            while (i < m_cRegions.Count)
            {
                // A region whose SaveSettings returns false, because it has no 3D points, ends the
                // loop by setting i to the count, so no later region is written.
                if (Region(i).SaveSettings(sSkeletonKey))
                {
                    i++;
                    sSkeletonKey = sKey + VideoAnalytics.VASkeletonRegionKey(i);
                }
                else
                {                    
                    i = m_cRegions.Count; //No more points to save
                }
            }
        }
    }
}
