/*
 * Holds a drive's identity details and a sliding window of its most recent temperature readings.
 * Assigning Temperature appends a reading and drops the oldest once the window is longer than
 * TemperatureSamples. Reading Temperature returns the newest reading. InTempError reports
 * overheating only when the window is full and every reading in it is at or above the limit.
 */
using System.Collections.Generic;
using System.Linq;

namespace ZentaDex.Core.SystemHealth
{
    internal class HardDrive
    {
        public int TemperatureSamples { 
            get { return tempSamples; }
            // Clamped to at least 1. Lowering it does not trim the window at once: each later set
            // removes only one old reading.
            set { tempSamples = System.Math.Max(1, value); }
        }
        public int Index { get; set; }
        public string Firmware { get; set; }
        public string Model { get; set; }
        public string Serial { get; set; }
        public int Temperature
        {
            get
            {
                if (tempReadings.Count > 0)
                    return tempReadings.Last();
                // Returns 0 until a first reading is recorded.
                return 0;
            }
            set
            {
                tempReadings.Add(value);
                // With 3 samples and readings [60,62,65], setting 70 gives [62,65,70].
                if (tempReadings.Count > TemperatureSamples)
                    tempReadings.RemoveAt(0);
            }
        }
        public bool InTempError(int nMaxTemp)
        {
            bool inError = false;
            // Limit 70: [72,75,71] sets the error. With [72,69,75] the loop breaks at 69 and
            // returns false. With fewer readings than TemperatureSamples it is always false.
            if (tempReadings.Count >= TemperatureSamples)
            {
                for (int i = 0; i < tempReadings.Count; i++)
                {
                    if (tempReadings[i] < nMaxTemp)
                    {
                        break;
                    }
                    else if (i == tempReadings.Count - 1)
                    {
                        inError = true;
                    }
                }
            }
            return inError;
        }

        private readonly List<int> tempReadings = new List<int>();
        /// <summary>
        /// Default window size used until TemperatureSamples is assigned.
        /// </summary>
        private int tempSamples = 3;
    }
}
