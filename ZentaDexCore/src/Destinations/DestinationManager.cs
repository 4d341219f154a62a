/*
 * Keeps in memory a set of destinations read from the registry and answers queries against it.
 * Load replaces the set with what DestinationsHelper.LoadDestinations returns and can keep only
 * the requested types. The getters then filter or copy that set without reading the registry
 * again. Entries are keyed by Path.
 */
using Vigil.PInvoke;

namespace ZentaDex.Core.Destinations;

internal class DestinationManager
{
    private RegistryHive m_eKeyRoot = RegistryHive.LocalMachine;
    private string m_sKeyPathRoot = "Software\\ZENLELIX Tech\\Vigil DVR";
    /// <summary>
    /// This dictionary stays empty until Load runs, so before that the getters return empty
    /// dictionaries or null.
    /// </summary>
    private Dictionary<String, Destination> m_colDests = new();


    public void Load(RegistryHive eKeyRoot = RegistryHive.LocalMachine, string sKeyPathRoot = "Software\\ZENLELIX Tech\\Vigil DVR", List<Destination.EnumDestinationType> oDestinationTypes = null)
    {
        m_eKeyRoot = eKeyRoot;
        m_sKeyPathRoot = sKeyPathRoot;
        // includeDeactivated is not passed, so deactivated destinations never reach this set, even
        // if oDestinationTypes asks for them.
        m_colDests = DestinationsHelper.LoadDestinations(m_eKeyRoot, m_sKeyPathRoot);

        // A null list keeps every loaded type, while an empty list leaves no destinations.
        if (oDestinationTypes != null)
        {
            var destList = new Dictionary<string, Destination>();
            foreach (var dest in m_colDests.Values)
            {
                if (oDestinationTypes.Contains(dest.DestinationType))
                {
                    destList[dest.Path] = dest;
                }
            }
            m_colDests = destList;
        }
    }

    public Dictionary<String, Destination> GetDestinations(Destination.EnumDestinationType eDestinationType = Destination.EnumDestinationType.eVideoDataDrive)
    {
        var destList = new Dictionary<string, Destination>();
        foreach (Destination dest in m_colDests.Values)
        {
            if (dest.Path.Length > 0)
            {
                // A type matches when it equals the request. When eExportDrive is requested, any
                // type whose value lies strictly between eExportDrive and eDeactivatedDrive also
                // matches.
                if (((dest.DestinationType == eDestinationType) || (eDestinationType == Destination.EnumDestinationType.eExportDrive && dest.DestinationType > Destination.EnumDestinationType.eExportDrive && dest.DestinationType < Destination.EnumDestinationType.eDeactivatedDrive)))
                {
                    // The stored instances are returned here, while the other getters pass entries
                    // through Clone.
                    destList[dest.Path] = dest;
                }
            }
        }

        return destList;
    }

    public Dictionary<String, Destination> GetAllDestinations()
    {
        var destList = new Dictionary<string, Destination>();
        foreach (var dest in m_colDests.Values)
        {
            destList[dest.Path] = dest.Clone();
        }

        return destList;
    }

    public Destination GetDestinationByName(string sName)
    {
        foreach (var dest in m_colDests.Values)
        {
            // The names are compared after ToLower, so the match ignores case. The first match in
            // dictionary order is returned, and null is returned when nothing matches.
            if (dest.Name.ToLower() == sName.ToLower())
            {
                return dest.Clone();
            }
        }

        return null;
    }
}
