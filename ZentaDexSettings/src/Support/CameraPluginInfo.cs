/*
 * Describes a camera plugin by name, version, revision and status strings, which default to empty
 * rather than null, plus two capability flags that default to unsupported.
 */
using ZentaDex.Settings.Capabilities;

namespace ZentaDex.Settings.Support
{
    public class CameraPluginInfo
    {
        public string Name { get; set; } = "";
        public string Version { get; set; } = "";
        public string Revision { get; set; } = "";
        public string Status { get; set; } = "";
        public bool ScheduleSupported { get; set; } = false;
        public bool SoundSupported { get; set; } = false;
    }
}
