/*
 * Describes what a rule does when it fires: which outputs are enabled, what triggers it, when it
 * triggers and how often, and a nested peripheral configuration. VCARuleEventAction and
 * VCAPeripheralConf get JSON round-tripping and cloning from VCAClonable. VCATriggerConf is a
 * plain class with only string fields. The peripheral values are strings, and two computed
 * properties turn the led and siren strings into on/off booleans.
 */
using System.Net.Http;
using System.Runtime.Serialization;
using System.Text.Json;

namespace ZentaDex.Settings.Support
{
	public class VCARuleEventAction : VCAClonable<VCARuleEventAction>
    {
        public bool TCPEvent { get; set; }
        public bool HTTPEvent { get; set; }
        public bool FTPEvent { get; set; }
        public bool DOEvent { get; set; }
        public bool TriggerByObject { get; set; } = true;
        public bool TriggerByRule { get; set; }
        public bool TriggeredAtBegin { get; set; } = true;
        public bool TriggeredAtEnd { get; set; } = true;
        public bool TriggeredAtUpdated { get; set; }
        /// <summary>
        /// Starts at 1, while ActionRuleID below starts at -1 rather than 0.
        /// </summary>
        public int TriggeredAtInterval { get; set; } = 1;
        public long ActionRuleID { get; set; } = -1;

        // Engine from server/rule.pmu/TriggerConf/TriggerEngine
        public string TriggerEngine { get; set; } = "2";

        // Face Group from server/rule.pmu/TriggerConf/FaceGroup
        public string TriggerFaceGroup { get; set; } = "0";

        // Lock a camera resolution to be used for motion object tracking.
        // LINE, AREA, LOITERING events including add, remove observable
        public bool VCAToMD { get; set; }
        public bool TriggerFace { get; set; }
        public bool IsFaceLicense { get; set; }
        /// <summary>
        /// Because Clone goes through JSON, cloning the parent also copies this nested object
        /// instead of sharing it.
        /// </summary>
        public VCAPeripheralConf PeripheralConf { get; set; } = new VCAPeripheralConf();
    }

    /// <summary>
    /// Defines when the actions triggers
    /// </summary>
    public class VCATriggerConf
    {
        public string type { get; set; } = "";
        public string begin { get; set; } = "";
        public string end { get; set; } = "";
        public string updated { get; set; } = "";
        public string interval { get; set; } = "";
        public string engine { get; set; } = "";
        public string facegroup { get; set; } = "";
    }

    public class VCAPeripheralConf : VCAClonable<VCAPeripheralConf>
    {
        public string led { get; set; } = "0";
        public string led_action { get; set; } = "0";
        public string siren { get; set; } = "0";
        public string siren_delay { get; set; } = "5";
        public string siren_repeat_count { get; set; } = "5";
        public string siren_repeat_delay { get; set; } = "5";
        public string siren_type { get; set; } = "0";
        public string volume { get; set; } = "10";
        public string wav { get; set; } = "";

        [IgnoreDataMember]
        public bool LEDEnabled { get => led.Length > 0 && led != "0"; }

        [IgnoreDataMember]
        public bool SoundEnabled { get => siren.Length > 0 && siren != "0"; }
    }
}
