/*
 * Reads and writes destinations as registry subkeys under the Destinations key of a root path.
 * LoadDestinations enumerates subkeys named Dest followed by digits and reads each one through
 * LoadDestination. It keeps each one whose path is non-empty and not already seen.
 * SaveDestinations rewrites the whole key. It finds which type-0 path the CurrentRootDataPath
 * index pointed to and clears the key. It then points the index at that same path's position in
 * the new list, or sets it to 1. Finally it writes each destination as Dest01, Dest02 and so on,
 * and creates its directory.
 */
using Serilog;
using System.Text.RegularExpressions;
using Vigil.PInvoke;
using ZentaDex.Core.Utils;

namespace ZentaDex.Core.Destinations;

/// <summary>
/// Helper class for loading and saving destinations.
/// </summary>
internal static class DestinationsHelper
{
    private const string DESTINATIONS_KEY = "Destinations";

    /// <summary>
    /// Gets the destinations from the given root hive and key path.
    /// </summary>
    /// <param name="hive">The registry hive to query.</param>
    /// <param name="rootKeyPath">The root key path from which to load destinations.</param>
    /// <param name="includeDeactivated">Whether deactivated destinations are included.</param>
    /// <returns>The valid destinations found under the given root key, keyed by path.</returns>
    public static Dictionary<String, Destination> LoadDestinations(RegistryHive hive = RegistryHive.LocalMachine, string rootKeyPath = "Software\\ZENLELIX Tech\\Vigil DVR", bool includeDeactivated = false)
    {
        var colDest = new Dictionary<String, Destination>();
        string sDestinationsKey = StringUtil.AddTrailingBackslash(rootKeyPath) + DESTINATIONS_KEY;

        // The pattern is anchored and ignores case. It matches "Dest01", "dest7" and "DEST123",
        // but not "Dest" or "Dest01a".
        Regex re = new("^dest\\d+$", RegexOptions.IgnoreCase);

        foreach (string sName in RegistryUtil.GetSubKeyNames(hive, sDestinationsKey))
        {
            if (re.IsMatch(sName))
            {
                var oDest = LoadDestination(hive, sDestinationsKey, sName);
                if (oDest != null)
                {
                    if (oDest.Path.Length > 0)
                    {
                        // The first subkey in enumeration order wins for a given path. The
                        // dictionary uses the default case-sensitive comparer, so "C:\Data" and
                        // "c:\data" are kept as two entries.
                        if (!colDest.ContainsKey(oDest.Path))
                        {
                            // This relies on enum order: every type from eDeactivatedDrive upward
                            // is treated as deactivated and is left out unless includeDeactivated
                            // is true.
                            if (includeDeactivated || oDest.DestinationType < Destination.EnumDestinationType.eDeactivatedDrive)
                            {
                                colDest[oDest.Path] = oDest;
                            }
                        }
                    }
                }
            }
        }

        return colDest;
    }

    public static void SaveDestinations(IEnumerable<Destination> newDestinations, RegistryHive hive = RegistryHive.LocalMachine, string rootKeyPath = "Software\\ZENLELIX Tech\\Vigil DVR")
    {
        string sDestinationsRoot = StringUtil.AddTrailingBackslash(rootKeyPath) + "Destinations\\";
        // CurrentRootDataPath is a 1-based position among type-0 destinations and defaults to 1.
        // For example, a stored 2 with type-0 paths D:\A then E:\B selects E:\B.
        int iCurrentRootDataPath = RegistryUtil.ReadIntValue(hive, rootKeyPath, "CurrentRootDataPath", 1);
        int iCurrentRootDataPathIndex = 1;
        string sCurrentRootDataPath = "";
        foreach (var oDest in LoadDestinations(hive, rootKeyPath, true).Values)
        {
            if (oDest.DestinationType == 0)
            {
                if (iCurrentRootDataPath == iCurrentRootDataPathIndex)
                {
                    sCurrentRootDataPath = oDest.Path;
                }
                iCurrentRootDataPathIndex += 1;
            }
        }

        // The current path must be captured above, before the clear below removes the subkeys it
        // came from.
        bool bCurrentRootPathSet = false;
        // Clear key, to force-remove any stale destinations
        RegistryUtil.ClearRegKey(hive, sDestinationsRoot, true);

        iCurrentRootDataPathIndex = 1;
        // Looks for the same path, ignoring case, among the new type-0 destinations and stores its
        // new 1-based position. If E:\B is now the first type-0 entry, 1 is written. If the path
        // is gone, the value is reset to 1 below.
        foreach (var oDest in newDestinations)
        {
            if (oDest.DestinationType == 0)
            {
                if (oDest.Path.ToLower() == sCurrentRootDataPath.ToLower())
                {
                    RegistryUtil.WriteIntValue(hive, rootKeyPath, "CurrentRootDataPath", iCurrentRootDataPathIndex);
                    bCurrentRootPathSet = true;
                    break;
                }

                iCurrentRootDataPathIndex += 1;
            }
        }

        if (!bCurrentRootPathSet)
        {
            RegistryUtil.WriteIntValue(hive, rootKeyPath, "CurrentRootDataPath", 1);
        }

        // Subkeys are renumbered from Dest01 in the order newDestinations yields them. The "00"
        // format pads to two digits, so the tenth is Dest10 and the hundredth Dest100, and both
        // still match the load pattern. newDestinations is enumerated twice, so it must yield the
        // same sequence both times.
        int iIndex = 0;
        foreach (var oDest in newDestinations)
        {
            iIndex += 1;
            string sDestKey = sDestinationsRoot + "Dest" + iIndex.ToString("00");
            RegistryUtil.WriteStringValue(hive, sDestKey, "DisplayName", oDest.Name);
            RegistryUtil.WriteIntValue(hive, sDestKey, "DriveType", (int)oDest.DriveType);
            RegistryUtil.WriteStringValue(hive, sDestKey, "IncludeFilePaths", oDest.IncludeFilePaths);
            RegistryUtil.WriteStringValue(hive, sDestKey, "Path", oDest.Path);
            RegistryUtil.WriteStringValue(hive, sDestKey, "RootPath", oDest.RootPath);
            RegistryUtil.WriteIntValue(hive, sDestKey, "Type", (int)oDest.DestinationType);
            RegistryUtil.WriteIntValue(hive, sDestKey, "AlarmReserved", oDest.AlarmReserved);
            RegistryUtil.WriteIntValue(hive, sDestKey, "PosReserved", oDest.PosReserved);
            RegistryUtil.WriteBoolValue(hive, sDestKey, "IncludeAuditLog", oDest.IncludeAuditLog);
            RegistryUtil.WriteBoolValue(hive, sDestKey, "IncludeExportAudit", oDest.IncludeExportAudit);
            RegistryUtil.WriteBoolValue(hive, sDestKey, "RememberSelectionState", oDest.RememberSelectionState);
            // KeyName becomes the full key path here, while LoadDestination sets it to the bare
            // subkey name.
            oDest.KeyName = sDestKey;
            try
            {
                // A failure to create the directory is swallowed, and the registry entry stays
                // written.
                Directory.CreateDirectory(oDest.Path);
            }
            catch { }
        }
    }


    /// <summary>
    /// Reads one subkey. Missing values fall back to defaults, and DisplayName falls back to the
    /// subkey name.
    /// </summary>
    private static Destination? LoadDestination(RegistryHive eKeyRoot, string destinationsKeyPath, string sName)
    {
        string sKey = destinationsKeyPath + "\\" + sName;
        var oDest = new Destination()
        {
            KeyName = sName,
            Name = RegistryUtil.ReadStringValue(eKeyRoot, sKey, "DisplayName", sName),
            DriveType = (Destination.DestinationDriveType)RegistryUtil.ReadIntValue(eKeyRoot, sKey, "DriveType", 0),
            IncludeFilePaths = RegistryUtil.ReadStringValue(eKeyRoot, sKey, "IncludeFilePaths", ""),
            IncludeAuditLog = RegistryUtil.ReadBoolValue(eKeyRoot, sKey, "IncludeAuditLog", false),
            IncludeExportAudit = RegistryUtil.ReadBoolValue(eKeyRoot, sKey, "IncludeExportAudit", false),
            Path = RegistryUtil.ReadStringValue(eKeyRoot, sKey, "Path", ""),
            RootPath = RegistryUtil.ReadStringValue(eKeyRoot, sKey, "RootPath", "")
        };
        // RootPath is derived only when the stored value is empty and Path is not. For a local,
        // removable or CD/DVD drive, "D:\Video" gives "D:\". For a network drive, the whole path
        // is used.
        if (oDest.Path.Length > 0 && oDest.RootPath.Length == 0)
        {
            switch (oDest.DriveType)
            {
                case Destination.DestinationDriveType.eLocal:
                case Destination.DestinationDriveType.eRemoveable:
                case Destination.DestinationDriveType.eCDR_DVDR:
                    oDest.RootPath = oDest.Path.Substring(0, 1) + ":\\";
                    break;
                case Destination.DestinationDriveType.eVFSDest:
                    // Keeps everything before the last case-sensitive "Data". A path without
                    // "Data" leaves RootPath empty.
                    int iDataIndex = oDest.Path.LastIndexOf("Data");
                    if (iDataIndex >= 0)
                    {
                        // For example, "E:\VFS\Data\Cam" gives "E:\VFS\".
                        oDest.RootPath = oDest.Path.Substring(0, iDataIndex);
                    }
                    break;
                case Destination.DestinationDriveType.eNetwork:
                    oDest.RootPath = oDest.Path;
                    break;
                default:
                    break;
            }
        }

        oDest.DestinationType = (Destination.EnumDestinationType)RegistryUtil.ReadIntValue(eKeyRoot, sKey, "Type", 0);
        // Reserve values are read only for these two types. Other types keep Destination's
        // defaults, even though SaveDestinations writes both values for every type.
        if (oDest.DestinationType == Destination.EnumDestinationType.eVideoDataDrive || oDest.DestinationType == Destination.EnumDestinationType.eDeactivatedDrive)
        {
            oDest.AlarmReserved = RegistryUtil.ReadIntValue(eKeyRoot, sKey, "AlarmReserved", 0);
            oDest.PosReserved = RegistryUtil.ReadIntValue(eKeyRoot, sKey, "PosReserved", 0);
        }
        // A missing RememberSelectionState value defaults to true, while the other flags default
        // to false.
        oDest.RememberSelectionState = RegistryUtil.ReadBoolValue(eKeyRoot, sKey, "RememberSelectionState", true);

        return oDest;
    }

}
