/*
 * Interfaces for an analog monitor sequencer and an AVI exporter. The exporter takes a time range,
 * a camera and an alarm mask and runs the export. It reports progress through CurrentFrame and
 * TotalFrame, reports its state through ExportRunning and ExportStatus, and ends a run through
 * Stop.
 */
using System;

namespace ATLVIGILLib
{
	//
	// Interfaces
	//

	// IAnalogSequencer ---------------------------------------------------------
    public interface IAnalogSequencer
	{
		void StartSequence(int Monitor, int Wnd);
		/// <summary>
		/// StopSequence takes only Monitor, so a running sequence is addressed by its monitor
		/// number alone.
		/// </summary>
		void StopSequence(int Monitor);
		int StatusWnd{get; set;}
	};

    public interface IAVIExporter
    {
        void Export(string strStartTime, string strEndTime, Int64 Camera, IntPtr pDestCollection, Int64 AlarmMask, string strDigitalPresetSourceInfo, Int64 OverlayTextType);
        IntPtr hWnd { set; }
        Int64 CurrentFrame { get; }
        Int64 TotalFrame { get; }
        void Stop();
        /// <summary>
        /// These setters take IntPtr, so callers pass pointer-sized native values rather than
        /// managed strings or ints.
        /// </summary>
        IntPtr SiteName { set; }
        IntPtr CameraName { set; }
        IntPtr AviExportWidth { set; }
        IntPtr AviExportHeight { set; }
        Boolean ExportRunning();
        IntPtr ChooseCodec { get; }
        eExportThreadStatus ExportStatus { get; }
        /* MJPEG2 support */
        Int64 MPEGViewChannel { get; set;}
        eMPEGFieldType MPEGFieldType { get; set; }
        /* end of MJPEG2 support */
        Int64 AudioChannel { get; set;}
        /// <summary>
        /// Same arguments as Export, except the fourth is the native arrFiles pointer.
        /// </summary>
        void Export2(string strStartTime, string strEndTime, Int64 Camera, IntPtr arrFiles, Int64 AlarmMask, string strDigitalPresetSourceInfo, Int64 OverlayTextType);
    }
}
