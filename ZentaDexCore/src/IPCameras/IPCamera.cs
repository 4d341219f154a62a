/*
 * Looks up display names for IP camera types from two parallel arrays that IPCam.GetIPCamTypes
 * fills once and then caches in static fields, and decides whether a camera counts as MPEG-4 from
 * its type or its stream type value.
 */
using ATLIPCAMERALib;
using System;

namespace ZentaDex.Core.IPCameras
{
    internal static class IPCamera
    {
        private static Array c_vIPCameraDisplayNames = null;
        private static Array c_vIPCameraTypes = null;

        public static string GetIPCameraTypeName(EnumIPCameraType eType)
        {
            if (c_vIPCameraDisplayNames == null)
            {
                new IPCam().GetIPCamTypes(out object ppvNames, out object ppvNums);
                c_vIPCameraDisplayNames = (Array)ppvNames;
                c_vIPCameraTypes = (Array)ppvNums;
            }

            // Both arrays are read at the same index, so a type's name sits at its type's
            // position; a type with no match yields an empty string.
            for (int idx = 1; idx <= c_vIPCameraTypes.GetUpperBound(0); idx++)
            {
                if ((EnumIPCameraType)c_vIPCameraTypes.GetValue(idx) == eType)
                {
                    return (string)c_vIPCameraDisplayNames.GetValue(idx);
                }
            }
            return "";
        }

        public static bool IsMPEG4Camera(EnumIPCameraType eType, eIPCameraStreamType eStreamType = 0)
        {
            if (eType == EnumIPCameraType.IPCam_Vigil) return true;

            int nStreamType = (int)eStreamType;
            // In range from 0x10000000 up to but not including 0x30000000; the default stream type
            // of 0 falls outside it.
            return  (nStreamType >= 0x10000000 && nStreamType < 0x30000000);
        }
    }
}
