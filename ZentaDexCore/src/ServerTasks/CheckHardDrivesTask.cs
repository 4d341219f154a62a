/*
 * Watches hard drive temperatures when the HardDriveTemperatureCheckEnabled registry value is on.
 * Each run refreshes a cache of drives read through the ATLSYSTEMLib system object. It then
 * collects the cached drives that report a temperature error against the registry threshold and
 * replaces the context's TemperatureErrorDrives list with them; the list is empty when no drive
 * qualifies. The cache and the system object are created on the first enabled run and kept in
 * fields for later runs.
 */
using System.Collections.Generic;
using ATLSYSTEMLib;
using Vigil.PInvoke;
using Serilog;
using ZentaDex.Core.SystemHealth;
using ZentaDex.Core.Utils;

namespace ZentaDex.Core.ServerTasks
{
    internal class CheckHardDrivesTask : IntervalTask
    {
        public CheckHardDrivesTask(System.TimeSpan interval, ZentaDexContext serverContext)
            : base(interval)
        {
            this.serverContext = serverContext;
        }

        protected override void Run()
        {
            if (!RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR", "HardDriveTemperatureCheckEnabled", false))
            {
                // Just skip the rest if we are not monitoring this.
                return;
            }

            // Find all of the hard drives in the system and get their serial numbers and temperatures.
            UpdateDrives();

            // What is the maximum temperature from the registry?
            int maxTemp = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR", "HardDriveTemperatureThreshold", Global.DEFAULT_HARD_DRIVE_TEMP_THRESHOLD);

            // Are any drives above the maximum?
            List<HardDrive> tempErrorDrives = GetTempErrorDrives(maxTemp);

            serverContext.TemperatureErrorDrives = tempErrorDrives;
        }

        private void UpdateDrives()
        {
            // Both fields are created together on first use, so checking one covers the other.
            if (m_oSmartDrive == null)
            {
                m_oSmartDrive = new ATLSYSTEMLib.System();
                m_colDrives = new Dictionary<string, HardDrive>();
            }

            int nCount = m_oSmartDrive.DriveCount;
            int nMaxTemp = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR", "HardDriveTemperatureThreshold", Global.DEFAULT_HARD_DRIVE_TEMP_THRESHOLD);
            int nTempSamples = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR", "HardDriveTemperatureSamples", Global.DEFAULT_HARD_DRIVE_TEMP_SAMPLES);
            int nTestOverride = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR", "HardDriveTemperatureTestOverride", -1);

            for (int i = 0; i < nCount; i++)
            {
                var driveInfo = m_oSmartDrive.DriveStatus[i];
                // The key joins index and serial as text, so index 1 with serial ABC gives "1ABC";
                // an existing entry is updated in place, and a new key adds an entry.
                string id = driveInfo.nDriveIndex.ToString() + driveInfo.sDriveSerial;
                HardDrive hardDrive;
                m_colDrives.TryGetValue(id, out hardDrive);

                if (hardDrive == null)
                {
                    hardDrive = new HardDrive();
                    m_colDrives[id] = hardDrive;
                }

                // These values are refreshed on each run, so the cache follows changes to the
                // sample count setting and to drive details.
                hardDrive.TemperatureSamples = nTempSamples;
                hardDrive.Index = driveInfo.nDriveIndex;
                hardDrive.Firmware = driveInfo.sDriveFirmware;
                hardDrive.Model = driveInfo.sDriveModel;
                hardDrive.Serial = driveInfo.sDriveSerial;

                // A HardDriveTemperatureTestOverride of zero or more replaces every drive's
                // reading, while the default of -1 keeps the real temperature.
                if (nTestOverride >= 0)
                {
                    hardDrive.Temperature = nTestOverride;
                }
                else
                {
                    hardDrive.Temperature = driveInfo.nTemperature;
                }

                Log.Debug($"HARD DRIVE TEMPERATURE {i} = {hardDrive.Temperature}");
            }
        }

        private List<HardDrive> GetTempErrorDrives(int maxTemp)
        {
            var tempErrorDrives = new List<HardDrive>();
            // Entries are only ever added to the cache, so a drive that is no longer reported
            // keeps its last values and is still checked here.
            foreach (HardDrive hardDrive in m_colDrives.Values)
            {
                if (hardDrive.InTempError(maxTemp))
                {
                    tempErrorDrives.Add(hardDrive);
                }
            }
            return tempErrorDrives;
        }

        private readonly ZentaDexContext serverContext;
        private ATLSYSTEMLib.System m_oSmartDrive;
        private Dictionary<string, HardDrive> m_colDrives;
    }
}
