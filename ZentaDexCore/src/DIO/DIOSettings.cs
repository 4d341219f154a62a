/*
 * Loads and saves the list of digital I/O devices under a registry key in HKLM, with one subkey
 * per device named Device0, Device1 and so on. LoadSettings rebuilds the list from those subkeys,
 * creating a DIOInfo for each and filling its per-channel input and output settings. SaveSettings
 * deletes the whole key and writes the current list back in the same layout. GetDeviceList and
 * SetDeviceList exchange the list with callers. The devices field is null until LoadSettings or
 * SetDeviceList has run, so one of them must come first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZentaDex.Core.Utils;
using ATLIPCAMERALib;
using Vigil.PInvoke;

namespace ZentaDex.Core.DIO
{
    internal class DIOSettings
    {
        private List<DIOInfo> devices;

        /// <summary>
        /// Returns a new array, so callers cannot change the list's membership. The DIOInfo objects
        /// are the same instances, though, so edits to them show up in the next save.
        /// </summary>
        public DIOInfo[] GetDeviceList()
        {
            return devices.ToArray();
        }

        /// <summary>
        /// Copies the array into a new list, so later changes to the caller's array do not affect
        /// it; the DIOInfo objects themselves are shared.
        /// </summary>
        public void SetDeviceList(DIOInfo[] devices)
        {
            this.devices = devices.ToList();
        }

        public void LoadSettings(string dioKey)
        {
            devices = new List<DIOInfo>();
            var key = dioKey + "\\Device0";
            var deviceNum = 0;
            // Global channel numbers run across devices, each device starting where the previous
            // one ended.
            var startInputNum = 1;
            var startOutputNum = 1;

            // Enumeration stops at the first DeviceN subkey whose Type is missing (read as -1) or
            // negative. Subkey numbering must therefore be contiguous, or later devices are never
            // loaded.
            while (RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, key, "Type", -1) >= 0)
            {
                // Initializer assignments run in written order, and that order matters. DeviceType
                // queries capabilities and overwrites IPPort, Username and Password, so the
                // registry values assigned after it win. That query still sees the default board,
                // and MasterDevice later re-queries with the stored board. Start numbers are set
                // first so default names generated in the channel loops use them.
                var info = new DIOInfo()
                {
                    StartInputNum = startInputNum,
                    StartOutputNum = startOutputNum,

                    DeviceType = (EnumDIODeviceType)
                        RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, key, "Type", 0),
                    NumInputs = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, key, "InputNumber", 1),
                    NumOutputs = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, key, "OutputNumber", 1),
                    IP = RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, key, "IP", "127.0.0.1"),
                    Username = RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, key, "Username", ""),
                    Password = RegistryUtil.ReadEncryptedStringValue(RegistryHive.LocalMachine, key, "Password", ""),
                    IPPort = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, key, "IPPort", 80),
                    Timeout = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, key, "Timeout", 2000),
                    COMPort = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, key, "COMPort", 1),
                    COMAddress = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, key, "COMAddress", 1),
                    COMDuplex = RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, key, "COMDuplex", false),
                    COMBaud = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, key, "COMBaud", 9600),
                    COMDataBits = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, key, "COMDataBits", 8),
                    COMStopBits = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, key, "COMStopBits", 1),
                    COMParity = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, key, "COMParity", 0),
                    MasterDevice = (EnumCproDIOBoardType)
                        RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, key, "MasterDevice", 0),
                    BeepOnEvent = RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, key, "BeepOnEvent", false),
                    DeviceNumber = deviceNum,
                    CameraType = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, key, "CameraType", 0),
                };

                // Names are read as InputName1..InputNameN, and an empty value makes SetInputName
                // store the generated default. Only custom devices carry per-input alarm texts and
                // IDs.
                for (var j = 1; j <= info.NumInputs; j++)
                {
                    info.SetInputName(j, RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, key,
                        ("InputName" + j), ""));
                    if (info.DeviceType == EnumDIODeviceType.eDIOCustom)
                    {
                        info.SetAlarmMessage(j, RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, key,
                            ("AlarmMessage" + j), ""));
                        info.SetAlarmID(j, RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, key,
                            ("AlarmID" + j), ""));
                    }
                }
                for (var j = 1; j <= info.NumOutputs; j++)
                {
                    info.SetOutputName(j,
                        RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, key,
                            ("OutputName" + j), ""));
                    // The fallback value 1 casts to eDOLatched, matching the constructor default.
                    info.SetOutputMode(j,
                        (DIOInfo.EnumDOMode)RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, key,
                            ("OutputMode" + j), 1));
                    info.SetOutputDwell(j,
                        RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, key,
                            ("OutputDwell" + j), Global.DEFAULT_DO_DWELL));
                    info.SetOutputNormalOpen(j,
                        RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, key,
                            ("OutputNormalOpen" + j), true));
                    info.SetOutputCameras(j,
                        RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, key,
                            ("OutputCameras" + j), "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF"));
                }

                // Example: if device 0 has 8 inputs, device 1 gets a StartInputNum of 9.
                startInputNum += info.NumInputs;
                startOutputNum += info.NumOutputs;
                devices.Add(info);
                deviceNum++;
                key = dioKey + "\\Device" + deviceNum;
            }
        }

        /// <summary>
        /// Deleting the whole key first removes subkeys of devices no longer in the list, so the
        /// next load stops at the right place. Devices are renumbered from 0 in list order,
        /// whatever their DeviceNumber holds.
        /// </summary>
        public void SaveSettings(string dioKey)
        {
            RegistryUtil.DeleteKey(RegistryHive.LocalMachine, dioKey);
            var n = 0;
            foreach (var device in devices)
            {
                var key = $"{dioKey}\\Device{n}";
                RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, key, "Type", (int)device.DeviceType);
                RegistryUtil.WriteStringValue(RegistryHive.LocalMachine, key, "IP", device.IP);
                RegistryUtil.WriteStringValue(RegistryHive.LocalMachine, key, "Username", device.Username);
                RegistryUtil.WriteEncryptedStringValue(RegistryHive.LocalMachine, key, "Password", device.Password);
                RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, key, "IPPort", device.IPPort);
                RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, key, "Timeout", device.Timeout);
                RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, key, "COMPort", device.COMPort);
                RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, key, "COMAddress", device.COMAddress);
                RegistryUtil.WriteBoolValue(RegistryHive.LocalMachine, key, "COMDuplex", device.COMDuplex);
                RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, key, "COMBaud", device.COMBaud);
                RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, key, "COMDataBits", device.COMDataBits);
                RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, key, "COMStopBits", device.COMStopBits);
                RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, key, "COMParity", device.COMParity);
                RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, key, "MasterDevice", (int)device.MasterDevice);
                RegistryUtil.WriteBoolValue(RegistryHive.LocalMachine, key, "BeepOnEvent", device.BeepOnEvent);
                RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, key, "InputNumber", device.NumInputs);
                RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, key, "OutputNumber", device.NumOutputs);
                // CameraType is written only for custom devices; on load, every other device type
                // falls back to 0.
                if (device.DeviceType == EnumDIODeviceType.eDIOCustom)
                {
                    RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, key, "CameraType", device.CameraType);
                }
                // GetInputName returns generated defaults for unnamed channels, so the registry
                // holds names such as "<device name> - 3". On reload these are recognised as
                // defaults and regenerated with the current start number.
                for (var i = 1; i <= device.NumInputs; i++)
                {
                    RegistryUtil.WriteStringValue(RegistryHive.LocalMachine, key, ("InputName" + i),
                        device.GetInputName(i));
                    if (device.DeviceType == EnumDIODeviceType.eDIOCustom)
                    {
                        RegistryUtil.WriteStringValue(RegistryHive.LocalMachine, key, ("AlarmMessage" + i),
                            device.GetAlarmMessage(i));
                        RegistryUtil.WriteStringValue(RegistryHive.LocalMachine, key, ("AlarmID" + i),
                            device.GetAlarmID(i));
                    }
                }
                // Keys carry the 1-based channel number as a suffix, and the mode is written as
                // its enum integer, matching exactly what LoadSettings reads back.
                for (var j = 1; j <= device.NumOutputs; j++)
                {
                    RegistryUtil.WriteStringValue(RegistryHive.LocalMachine, key, ("OutputName" + j),
                        device.GetOutputName(j));
                    RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, key, ("OutputMode" + j),
                        (int)device.GetOutputMode(j));
                    RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, key, ("OutputDwell" + j),
                        device.GetOutputDwell(j));
                    RegistryUtil.WriteBoolValue(RegistryHive.LocalMachine, key, ("OutputNormalOpen" + j),
                        device.GetOutputNormalOpen(j));
                    RegistryUtil.WriteStringValue(RegistryHive.LocalMachine, key, ("OutputCameras" + j),
                        device.GetOutputCameras(j));
                }
                n++;
            }
        }
    }
}
