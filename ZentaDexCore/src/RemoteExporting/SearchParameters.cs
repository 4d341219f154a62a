/*
 * Holds the camera number and the time strings that bound an export's search; the camera number is
 * clamped whenever it is assigned.
 */
using System;
using System.Linq;

namespace ZentaDex.Core.RemoteExporting
{
    class SearchParameters
    {
        private Int32 m_nCameraNumber;
        public Int32 CameraNumber
        {
            get
            {
                return m_nCameraNumber;
            }
            set
            {
                // Clamps into 0..256: for example -5 stores 0, 300 stores 256, and 12 stays 12.
                m_nCameraNumber = Math.Max(0, Math.Min(256, value));
            }
        }
        public string RequestedStartTime { get; set; }
        public string RequestedEndTime { get; set; }
        public string CueTime { get; set; }
    }
}
