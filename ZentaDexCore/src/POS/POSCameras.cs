using System;
using Vigil.Utils;

namespace ZentaDex.Core.POS;

internal class POSCameras
{
    private readonly string[] m_vPOSPriorityCamsMaps;

    public POSCameras()
    {
        ATLVIGILLib.Settings tmpSettings = new ATLVIGILLib.Settings();
        // One map string per terminal, indexed by nTerm. An nTerm past the end of the array
        // throws.
        m_vPOSPriorityCamsMaps = tmpSettings.POSPriorityCamerasToRegistersMap;
    }

    /// <summary>
    /// Returns a zero-based camera index. A valid register with no map entry gets 0 from the
    /// lookup, so this returns -1.
    /// </summary>
    public int GetPriorityCamera(int nTerm, int nRegNum = -1)
    {
        // If the register is valid
        if(nTerm >= 0 &&
           nRegNum >= 0)
        {
            // Find the priority cam based on the priority camera map
            return GetCameraFromRegister(nTerm, nRegNum) - 1;
        }

        // By default return camera 0
        return 0;
    }

    // Given a Term and register number, returns the camera that is supposed to be with that register
    // returns 0 if none
    private int GetCameraFromRegister(int nTerm, int nRegNum)
    {
        // Format is "register:camera;register:camera", with one-based cameras; the first matching
        // entry wins. For example, "2:5" gives camera 5 for register 2, which GetPriorityCamera
        // returns as 4.
        string[] saPriorityCamMap = m_vPOSPriorityCamsMaps[nTerm].Split(';');
        foreach(var map in saPriorityCamMap)
        {
            string[] mapColumns = map.Split(':');
            if(mapColumns.Length >= 2 && NoneExceptionConvert.ToInt32WithDefault(mapColumns[0], 0) == nRegNum)
            {
                return NoneExceptionConvert.ToInt32WithDefault(mapColumns[1], 0);
            }
        }
        return 0;
    }
}
