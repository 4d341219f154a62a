using System.Collections.Generic;

namespace ZentaDex.Settings.Configuration.RelaysAlarms
{
    /// <summary>
    /// A digital I/O device: connection, input and output numbering, and per-input and per-output
    /// lists that hold NumInputs and NumOutputs entries.
    /// </summary>
    public class VigilDIODevice : VigilSettingsBase<VigilDIODevice>
    {
        public int DeviceType { get; set; }
        public int DeviceNumber { get; set; }
        public int MasterDevice { get; set; }
        public int CameraType { get; set; }
        /// <summary>
        /// NumInputs and NumOutputs default to 0, matching the empty lists. Setting a count does
        /// not grow the lists, so the caller must keep counts and list lengths in step.
        /// </summary>
        public int NumInputs { get; set; }
        public int NumOutputs { get; set; }
        public int StartInputNum { get; set; }
        public int StartOutputNum { get; set; }
        public string IP { get; set; } = "";
        public int IPPort { get; set; }
        public string Username { get; set; } = "";
        public string Password { get; set; } = "";
        public int Timeout { get; set; }
        public int COMPort { get; set; }
        public int COMAddress { get; set; }
        public bool COMDuplex { get; set; }
        /// <summary>
        /// COMBaud is a plain int. ZentaDexCaps.COMBaudRateOptions lists rates, but nothing here
        /// checks this value against it.
        /// </summary>
        public int COMBaud { get; set; }
        public int COMDataBits { get; set; }
        public int COMStopBits { get; set; }
        public int COMParity { get; set; }
        public bool BeepOnEvent { get; set; }
        public List<string> InputNames { get; set; } = new List<string>();
        public List<string> AlarmMessages { get; set; } = new List<string>();
        public List<string> AlarmIDs { get; set; } = new List<string>();
        public List<string> OutputNames { get; set; } = new List<string>();
        public List<bool> OutputPulsed { get; set; } = new List<bool>();
        public List<int> OutputDwell { get; set; } = new List<int>();
        public List<bool> OutputNormalOpen { get; set; } = new List<bool>();
        /// <summary>
        /// One inner list of cameras per output. No inner lists exist at first, so each must be
        /// added before it can be indexed.
        /// </summary>
        public List<List<int>> OutputCameras { get; set; } = new List<List<int>>();
        public List<bool> OutputNotifyEnabled { get; set; } = new List<bool>();
        public List<string> OutputNotifyURL { get; set; } = new List<string>();
        public List<bool> OutputNotifyRequiresAuth { get; set; } = new List<bool>();
        public List<string> OutputNotifyUsername { get; set; } = new List<string>();
        public List<string> OutputNotifyPassword { get; set; } = new List<string>();
        public List<int> OutputNotifyTimeout { get; set; } = new List<int>();
        public List<int> OutputNotifyInterval { get; set; } = new List<int>();
    }
}
