/*
 * Holds the configuration of one digital I/O device: network or serial connection settings plus
 * per-channel input names, alarm texts and output behaviour. Channel methods take a 1-based
 * channel number, check it against NumInputs or NumOutputs, and map it to slot n-1 of a fixed-size
 * array. Out-of-range reads return defaults and out-of-range writes are ignored. The device name,
 * channel counts, comm port kind and default credentials come from the capability record that
 * ipCam returns for the current device type and master board. The DeviceType and MasterDevice
 * setters therefore refresh that state each time they are assigned.
 */
using System;
using ATLIPCAMERALib;
using Vigil.PInvoke;

namespace ZentaDex.Core.DIO
{
    internal class DIOInfo
    {


        /// <summary>
        /// Every per-channel array is sized once to this cap, so only channels 1 through 1000 can
        /// be stored.
        /// </summary>
        private const int MAX_SUB_CHANNELS = 1000;
        private readonly string[] inputNames = new string[MAX_SUB_CHANNELS];
        private readonly string[] outputNames = new string[MAX_SUB_CHANNELS];
        private readonly string[] alarmMessage = new string[MAX_SUB_CHANNELS];
        private readonly string[] alarmID = new string[MAX_SUB_CHANNELS];
        /// <summary>
        /// The constructor fills every slot: latched mode, the global default dwell, normally open,
        /// and the same camera string that GetOutputCameras returns for unknown channels.
        /// </summary>
        private readonly EnumDOMode[] outputMode = new EnumDOMode[MAX_SUB_CHANNELS];
        private readonly int[] outputDwell = new int[MAX_SUB_CHANNELS];
        private readonly bool[] outputNormalOpen = new bool[MAX_SUB_CHANNELS];
        private readonly string[] outputCameras = new string[MAX_SUB_CHANNELS];
        /// <summary>
        /// Every device-name and capability lookup in this class goes through this one instance.
        /// </summary>
        private readonly IPCam ipCam = new IPCam();
        private EnumDIODeviceType dioDeviceType;
        private int numInputs;
        private int numOutputs;
        /// <summary>
        /// Only the DeviceType and MasterDevice setters assign this, from the capability record;
        /// SerialPortName reads it to decide what text to show.
        /// </summary>
        private EnumPeripheralCommPortType pseudoCommPort;
        private EnumCproDIOBoardType masterDevice;

        public int DeviceNumber { get; set; }
        public string IP { get; set; }
        public int IPPort { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public int Timeout { get; set; }
        public int COMPort { get; set; }
        public int COMAddress { get; set; }
        public int COMBaud { get; set; }
        public int COMDataBits { get; set; }
        public int COMStopBits { get; set; }
        public int COMParity { get; set; }
        public bool COMDuplex { get; set; }
        public bool BeepOnEvent { get; set; }
        public int StartInputNum { get; set; }
        public int StartOutputNum { get; set; }
        public int NumInputs { get; set; }
        public int NumOutputs { get; set; }
        public int CameraType { get; set; }

        public EnumPeripheralCommPortType PseudoCommPort => pseudoCommPort;

        public string SerialPortName
        {
            get
            {
                string name = "";
                if (pseudoCommPort != EnumPeripheralCommPortType.ePeripheralCommPortDummy)
                {
                    name = DeviceName(DeviceType);
                }
                if(pseudoCommPort == EnumPeripheralCommPortType.ePeripheralCommPortIpNetwork)
                {
                    name += " (" + IP + ":" + IPPort + ")";
                }
                return name;
            }
        }

        /// <summary>
        /// These connection defaults apply only until DeviceType is assigned, since that setter
        /// overwrites IPPort, Username and Password from the capability record.
        /// </summary>
        public DIOInfo()
        {
            IP = "127.0.0.1";
            IPPort = 80;
            Timeout = 2000;
            COMPort = 1;
            COMAddress = 1;
            COMBaud = 9600;
            COMDataBits = 8;
            COMStopBits = 0;
            for (int i = 0; i < MAX_SUB_CHANNELS; i++)
            {
                outputMode[i] = EnumDOMode.eDOLatched;
                outputDwell[i] = Global.DEFAULT_DO_DWELL;
                outputNormalOpen[i] = true;
                outputCameras[i] = "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF";
            }
        }


        /// <summary>
        /// When eType equals the value from GetDIOENDNum, this device's own dioDeviceType is looked
        /// up instead, so callers can pass that value to mean "this device".
        /// </summary>
        public string DeviceName(EnumDIODeviceType eType)
        {
            if (eType == (EnumDIODeviceType)ipCam.GetDIOENDNum())
            {
                eType = dioDeviceType;
            }
            return ipCam.GetDIOCapabilities(eType, masterDevice).bstrDeviceName;
        }

        /// <summary>
        /// Matches names built by DefaultName: the device name, " - ", then nothing but an integer.
        /// A user-chosen name such as "Door" fails the test and is kept as entered.
        /// </summary>
        private bool IsDefaultName(string name)
        {
            string sPrefix = DeviceName(dioDeviceType) + " - ";
            return name.StartsWith(sPrefix) && int.TryParse(name.Substring(sPrefix.Length), out _);
        }

        /// <summary>
        /// The number is the channel offset by the device's first global number: with StartInputNum
        /// 5, input 2 gives 2 + 5 - 1 = 6, so "&lt;device name&gt; - 6".
        /// </summary>
        private string DefaultName(int n, bool isInput)
        {
            return DeviceName(dioDeviceType) + " - " + (n + (isInput ? StartInputNum - 1 : StartOutputNum - 1));
        }

        /// <summary>
        /// A stored default name is rebuilt rather than returned. If StartInputNum changes from 1
        /// to 5, a stored "&lt;device name&gt; - 2" is reported as "&lt;device name&gt; - 6". An
        /// out-of-range or empty slot also yields a generated name.
        /// </summary>
        public string GetInputName(int n)
        {
            var name = "";
            if (n > 0 && n <= NumInputs)
            {
                name = inputNames[n - 1] ?? "";
            }
            if (name.Length == 0 || IsDefaultName(name))
            {
                name = DefaultName(n, true);
            }
            return name;
        }

        /// <summary>
        /// An empty name stores the generated default, which GetInputName later recognises and
        /// regenerates with the current numbering.
        /// </summary>
        public void SetInputName(int n, string name)
        {
            if (n > 0 && n <= NumInputs)
            {
                if (name.Length > 0)
                {
                    inputNames[n - 1] = name;
                }
                else
                {
                    inputNames[n - 1] = DefaultName(n, true);
                }
            }
        }

        public string GetAlarmMessage(int n)
        {
            return n > 0 && n <= NumInputs ? alarmMessage[n - 1] : "";
        }

        /// <summary>
        /// Blank or whitespace-only text is ignored, so any earlier message for that input stays in
        /// place.
        /// </summary>
        public void SetAlarmMessage(int n, string alarmMessage)
        {
            if (n > 0 && n <= NumInputs && !string.IsNullOrWhiteSpace(alarmMessage))
            {
                this.alarmMessage[n - 1] = alarmMessage;
            }
        }

        /// <summary>
        /// Unlike SetAlarmMessage, a whitespace-only ID is stored; only a null or empty ID is
        /// ignored.
        /// </summary>
        public void SetAlarmID(int n, string alarmID)
        {
            if (n > 0 && n <= NumInputs && !string.IsNullOrEmpty(alarmID))
            {
                this.alarmID[n - 1] = alarmID;
            }
        }

        public string GetAlarmID(int n)
        {
            return n > 0 && n <= NumInputs ? alarmID[n - 1] : "";
        }

        /// <summary>
        /// The setter re-queries capabilities using the current master board. Fixed-channel devices
        /// take the capability counts outright. Variable-channel devices keep counts already set
        /// and take capability counts only where still zero. It also overwrites IPPort, Username
        /// and Password with capability defaults, so those must be assigned after the type.
        /// </summary>
        public EnumDIODeviceType DeviceType
        {
            get => dioDeviceType;
            set
            {
                dioDeviceType = value;
                var caps = ipCam.GetDIOCapabilities(dioDeviceType, masterDevice);
                if (caps.bSupportVariableChannels == 0)
                {
                    numInputs = caps.nInputNums;
                    numOutputs = caps.nOutputNums;
                }
                else
                {
                    if (numInputs == 0)
                    {
                        numInputs = caps.nInputNums;
                    }
                    if (numOutputs == 0)
                    {
                        numOutputs = caps.nOutputNums;
                    }
                }
                pseudoCommPort = caps.eComType;
                IPPort = caps.nIPPort;
                Username = caps.bstrDefaultUserName;
                Password = caps.bstrDefaultPassword;
            }
        }

        /// <summary>
        /// Applies the same channel-count and port-kind refresh as DeviceType, but leaves IPPort
        /// and the credentials untouched.
        /// </summary>
        public EnumCproDIOBoardType MasterDevice
        {
            get => masterDevice;
            set
            {
                masterDevice = value;
                var caps = ipCam.GetDIOCapabilities(dioDeviceType, masterDevice);
                if (caps.bSupportVariableChannels == 0)
                {
                    numInputs = caps.nInputNums;
                    numOutputs = caps.nOutputNums;
                }
                else
                {
                    if (numInputs == 0)
                    {
                        numInputs = caps.nInputNums;
                    }
                    if (numOutputs == 0)
                    {
                        numOutputs = caps.nOutputNums;
                    }
                }
                pseudoCommPort = caps.eComType;
            }
        }

        /// <summary>
        /// An in-range channel with a null or empty name gets the generated default stored instead
        /// of the given text.
        /// </summary>
        public void SetOutputName(int n, string name)
        {
            if (n > 0 && n <= NumOutputs && !string.IsNullOrEmpty(name))
            {
                outputNames[n - 1] = name;
            }
            else
            {
                outputNames[n - 1] = DefaultName(n, false);
            }
        }

        public string GetOutputName(int n)
        {
            var name = "";
            if (n > 0 && n <= NumOutputs)
            {
                name = outputNames[n - 1] ?? "";
            }
            if (name.Length == 0 || IsDefaultName(name))
            {
                name = DefaultName(n, false);
            }
            return name;
        }

        /// <summary>
        /// Out-of-range channels report latched, matching the constructor default.
        /// </summary>
        public EnumDOMode GetOutputMode(int n)
        {
            if (n > 0 && n <= NumOutputs)
            {
                return outputMode[n - 1];
            }
            return EnumDOMode.eDOLatched;
        }

        public void SetOutputMode(int n, EnumDOMode mode)
        {
            if (n > 0 && n <= NumOutputs)
            {
                outputMode[n - 1] = mode;
            }
        }

        public int GetOutputDwell(int n)
        {
            return n > 0 && n <= NumOutputs ? outputDwell[n - 1] : Global.DEFAULT_DO_DWELL;
        }

        public void SetOutputDwell(int n, int dwell)
        {
            if (n > 0 && n <= NumOutputs)
            {
                outputDwell[n - 1] = dwell;
            }
        }

        /// <summary>
        /// Because of short-circuit evaluation, any channel outside 1..NumOutputs reads as normally
        /// open (true).
        /// </summary>
        public bool GetOutputNormalOpen(int n)
        {
            return n <= 0 || n > NumOutputs || outputNormalOpen[n - 1];
        }

        public void SetOutputNormalOpen(int n, bool normalOpen)
        {
            if (n > 0 && n <= NumOutputs)
            {
                outputNormalOpen[n - 1] = normalOpen;
            }
        }

        /// <summary>
        /// Out-of-range channels get the same string the constructor places in every slot.
        /// </summary>
        public string GetOutputCameras(int n)
        {
            if (n > 0 && n <= NumOutputs)
            {
                return outputCameras[n - 1];
            }
            return "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF";
        }

        public void SetOutputCameras(int n, string cameras)
        {
            if (n > 0 && n <= NumOutputs)
            {
                outputCameras[n - 1] = cameras;
            }
        }

        /// <summary>
        /// Declaration order fixes the stored integers: eDOMomentary is 0 and eDOLatched is 1.
        /// These are the OutputMode values that DIOSettings writes and reads.
        /// </summary>
        public enum EnumDOMode
        {
            eDOMomentary,
            eDOLatched
        }
    }
}
