/*
 * Settings section holding a list of VCA server entries, which starts empty and is serialized with
 * the section.
 */
using System.Collections.Generic;

namespace ZentaDex.Settings.Configuration.VCACore;

public class VigilVCACoreRoot : VigilSettingsBase<VigilVCACoreRoot>
{
    public List<VigilVCAServer> VCAServers { get; set; } = new();
}
