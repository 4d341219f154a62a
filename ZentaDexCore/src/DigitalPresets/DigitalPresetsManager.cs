/*
 * Loads per-camera digital presets from the registry into a dictionary keyed by camera number,
 * whose values are dictionaries of presets keyed by preset number. LoadDigitalPresets first clears
 * the previous contents. It then reads, for cameras 1 to CameraCount, the preset count and each
 * preset's name and source string, padding legacy source strings with the recorder's capture
 * resolution.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZentaDex.Core.Utils;
using Vigil.PInvoke;

namespace ZentaDex.Core.DigitalPresets
{
    internal class DigitalPreset
    {
        public int No { get; set; }
        public string Name { get; set; }
        public string DigitalPresetSourceInfo { get; set; }

        /// <summary>
        /// A preset counts as saved only when its source text is non-blank and contains at least
        /// one comma.
        /// </summary>
        public bool IsSaved => (DigitalPresetSourceInfo.Trim().Length > 0) && (DigitalPresetSourceInfo.Contains(","));
    }

    internal class DigitalPresetsManager
    {
        private readonly ZentaDexContext serverContext;
        /// <summary>
        /// Outer keys are 1-based camera numbers as strings; inner keys are 1-based preset numbers
        /// as strings.
        /// </summary>
        public Dictionary<string, Dictionary<string, DigitalPreset>> DigitalPresets { get; set; } = new();

        public DigitalPresetsManager(ZentaDexContext serverContext)
        {
            this.serverContext = serverContext;
        }

        /// <summary>
        /// A null dictionary is ignored, and an existing entry for the camera is replaced.
        /// </summary>
        public void AddCamDigitalPreset(int nCamNoByOne, Dictionary<string, DigitalPreset> cDigitalPresets)
        {
            if (cDigitalPresets != null)
                DigitalPresets[nCamNoByOne.ToString()] = cDigitalPresets;
        }

        private void ClearAll()
        {
            DigitalPresets.Clear();
        }

        public void LoadDigitalPresets()
        {
            // Load the saved digital preset from registry
            ClearAll();
            for(var i = 1; i <= serverContext.CameraCount; i++)
            {
                var numOfPreset = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR\\Channel" + i + "\\DigitalPresets", "Count", 0);
                var cDigitalPresets = new Dictionary<string, DigitalPreset>();
                // A missing Count reads as 0, so the loop body does not run.
                for (var j = 1; j <= numOfPreset; j++)
                {
                    var cDigitalPreset = new DigitalPreset
                    {
                        No = j,
                        Name = RegistryUtil.ReadStringValue(RegistryHive.LocalMachine,
                            "Software\\ZENLELIX Tech\\Vigil DVR\\Channel" + i + "\\DigitalPresets\\DigitalPreset" + j,
                            "Name", "Digital Preset - " + j),
                        DigitalPresetSourceInfo = RegistryUtil.ReadStringValue(RegistryHive.LocalMachine,
                            "Software\\ZENLELIX Tech\\Vigil DVR\\Channel" + i + "\\DigitalPresets\\DigitalPreset" + j,
                            "DigitalPresetSourceInfo", ""),
                    };

                    // For legacy backup value support with 6 values of point
                    if (cDigitalPreset.DigitalPresetSourceInfo.Count(c => (c == ',')) == 5)
                    {
                        // The recorder indexes channels from 0, hence i - 1. Example:
                        // "1,2,3,4,5,6" with resolution "704x480" becomes "1,2,3,4,5,6,704,480".
                        var strCaptureResolution = serverContext.Recorder.get_CaptureResolution(i - 1); // parse with x
                        if (!String.IsNullOrEmpty(strCaptureResolution))
                        {
                            cDigitalPreset.DigitalPresetSourceInfo += "," + strCaptureResolution.Replace("x", ",");
                        }
                    }
                    
                    cDigitalPresets[j.ToString()] = cDigitalPreset;
                }

                // Cameras with no presets get no entry, so lookups must allow for a missing key.
                if (cDigitalPresets.Count > 0)
                    AddCamDigitalPreset(i, cDigitalPresets);
            }
        }
    }
}
