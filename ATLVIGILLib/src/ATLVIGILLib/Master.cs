/*
 * Wraps a native CMaster object so that managed code can query and drive it through the IMaster
 * interface. The base class holds the native handle in m_oNativeHandle, and every member passes
 * that handle to a matching MasterPInvoke function. No value is cached, so each property read goes
 * to the native side again. Only AudioDevices and GetDriveFreeSpace reshape the native result;
 * every other member passes arguments and return values through as they are. The wrapper enforces
 * no call order: Initialize and FinishInitialize are passed through like any other call.
 */
using Vigil.PInvoke;
using Vigil.PInvoke.Common;

namespace ATLVIGILLib
{
    /// <summary>
    /// Holds no managed state of its own. Everything, including settings written through the
    /// setters, lives in the native object behind m_oNativeHandle.
    /// </summary>
    public class Master : AbstractNativeObjectWrapper, IMaster
    {
        /// <summary>
        /// The base receives two delegates: one creates the native object and returns its pointer,
        /// and the other takes that pointer and deletes the object. This class never frees the
        /// handle itself.
        /// </summary>
        public Master()
            : base(() => MasterPInvoke.CMaster__new(), (ptr) => MasterPInvoke.CMaster__delete(ptr))
        {
        }

        /// <summary>
        /// Read-only hardware and capacity queries like this one return the native value unchanged.
        /// They add no range checks or fallbacks here.
        /// </summary>
        public int CameraCount { get { return MasterPInvoke.CMaster__get_CameraCount(m_oNativeHandle); } }
        public int AudioChannelCount { get { return MasterPInvoke.CMaster__get_AudioChannelCount(m_oNativeHandle); } }
        /// <summary>
        /// Returns an empty array instead of null when the native side yields nothing usable.
        /// </summary>
        public string[] AudioDevices()
        {
            // The deserializer reports the enum types of the value through these out parameters.
            // They are required by its signature but not used here.
            VariantEnum enumType, subEnumType;
            // If the deserialized object is not a string[], for example null or another type, the
            // as-cast gives null and the ?? falls back to a new empty array.
            return VariantSerializer.Deserialize(MasterPInvoke.CMaster__AudioDevices(m_oNativeHandle), out enumType, out subEnumType) as string[] ?? new string[0];
        }
        public eLanlanexBoard DVRBoard { get { return MasterPInvoke.CMaster__get_DVRBoard(m_oNativeHandle); } }
        public int Banks { get { return MasterPInvoke.CMaster__get_Banks(m_oNativeHandle); } }

        public int MaxFPSPerBank { get { return MasterPInvoke.CMaster__get_MaxFPSPerBank(m_oNativeHandle); } }
        public int MaxFPSHiResPerBank { get { return MasterPInvoke.CMaster__get_MaxFPSHiResPerBank(m_oNativeHandle); } }

        /// <summary>
        /// The setter writes straight into the native object, so a later get reads back whatever
        /// the native side stored.
        /// </summary>
        public string AppPath
        {
            get { return MasterPInvoke.CMaster__get_AppPath(m_oNativeHandle); }
            set { MasterPInvoke.CMaster__put_AppPath(m_oNativeHandle, value); }
        }
        public void CancelTestServerPushSettings() { MasterPInvoke.CMaster__CancelTestServerPushSettings(m_oNativeHandle); }
        public string HardwareId { get { return MasterPInvoke.CMaster__get_HardwareId(m_oNativeHandle); } }
        public string BoardRevisionId { get { return MasterPInvoke.CMaster__get_BoardRevisionId(m_oNativeHandle); } }
        public int OverlayBoard { get { return MasterPInvoke.CMaster__get_OverlayBoard(m_oNativeHandle); } }
        public bool TVOutBoard { get { return MasterPInvoke.CMaster__get_TVOutBoard(m_oNativeHandle); } }
        public bool VoiceBoard { get { return MasterPInvoke.CMaster__get_VoiceBoard(m_oNativeHandle); } }
        public bool VFSCacheError { get { return MasterPInvoke.CMaster__get_VFSCacheError(m_oNativeHandle); } }
        public bool IsOverlayLightInstalled { get { return MasterPInvoke.CMaster__get_IsOverlayLightInstalled(m_oNativeHandle); } }
        public bool IsHeraInstalled { get { return MasterPInvoke.CMaster__get_IsHeraInstalled(m_oNativeHandle); } }
        public string FPGARevID { get { return MasterPInvoke.CMaster__get_FPGARevID(m_oNativeHandle); } }
        public int MaxVCapChannels { get { return MasterPInvoke.CMaster__get_MaxVCapChannels(m_oNativeHandle); } }
        public int CamerasPerBank { get { return MasterPInvoke.CMaster__get_CamerasPerBank(m_oNativeHandle); } }
        public int HikChannelCount { get { return MasterPInvoke.CMaster__get_HikChannelCount(m_oNativeHandle); } }
        public string GUID { get { return MasterPInvoke.CMaster__get_GUID(m_oNativeHandle); } }
        public bool HikSupportNonRealTime { get { return MasterPInvoke.CMaster__get_HikSupportNonRealTime(m_oNativeHandle); } }
        public bool HikNonRealTime
        {
            get
            {
                return MasterPInvoke.CMaster__get_HikNonRealTime(m_oNativeHandle);
            }
        }
        public bool FinishInitialize() { return MasterPInvoke.CMaster__FinishInitialize(m_oNativeHandle); }
        /// <summary>
        /// Reports drive sizes as decimal although the native call fills 64-bit integers. The bool
        /// result of the native call is returned unchanged, with no check on whether the sizes were
        /// filled.
        /// </summary>
        public bool GetDriveFreeSpace(string strDrive, out decimal lpFreeBytesAvailableToCaller, out decimal lpTotalNumberOfBytes, bool bAsync)
        {
            // Both locals start at 0 because ref arguments must be definitely assigned. If the
            // native call leaves them untouched, the caller receives 0 for both sizes.
            long freeBytes = 0;
            long totalBytes = 0;
            bool result = MasterPInvoke.CMaster__GetDriveFreeSpace(m_oNativeHandle, strDrive, ref freeBytes, ref totalBytes, bAsync);
            // Converting long to decimal is exact. For example, 500000000000 free bytes becomes
            // 500000000000m.
            lpFreeBytesAvailableToCaller = System.Convert.ToDecimal(freeBytes);
            lpTotalNumberOfBytes = System.Convert.ToDecimal(totalBytes);
            return result;
        }
        public int GetVersion(int MinVersion) { return MasterPInvoke.CMaster__GetVersion(m_oNativeHandle, MinVersion); }
        public void Initialize() { MasterPInvoke.CMaster__Initialize(m_oNativeHandle); }
        public bool IsDriveWriteable(string strDrive, bool Async) { return MasterPInvoke.CMaster__IsDriveWriteable(m_oNativeHandle, strDrive, Async); }
        public int MaxMonitors { get { return MasterPInvoke.CMaster__get_MaxMonitors(m_oNativeHandle); } }
        public int ExBanks { get { return MasterPInvoke.CMaster__get_ExBanks(m_oNativeHandle); } }
        public int RegIPCameraCount { get { return MasterPInvoke.CMaster__get_RegIPCameraCount(m_oNativeHandle); } }
        public int RegALCameraCount { get { return MasterPInvoke.CMaster__get_RegALCameraCount(m_oNativeHandle); } }
        public int HWCameraCount { get { return MasterPInvoke.CMaster__get_HWCameraCount(m_oNativeHandle); } }
        public int Hik43xxCardSlotNum { get { return MasterPInvoke.CMaster__get_Hik43xxCardSlotNum(m_oNativeHandle); } }
        public int MDITVOutNumbers { get { return MasterPInvoke.CMaster__get_MDITVOutNumbers(m_oNativeHandle); } }
        public int Hik43xxCardChannelTotalNum { get { return MasterPInvoke.CMaster__get_Hik43xxCardChannelTotalNum(m_oNativeHandle); } }
        public int RegCSCameraCount { get { return MasterPInvoke.CMaster__get_RegALCameraCount(m_oNativeHandle); } }
        /// <summary>
        /// SaveMonitorState defaults to true, so callers that omit it still ask the native side to
        /// save the monitor state.
        /// </summary>
        public void LiveMonitor(int Channel, string szCameraName, int MonitorNumber, bool SaveMonitorState = true) { MasterPInvoke.CMaster__LiveMonitor(m_oNativeHandle, Channel, szCameraName, MonitorNumber, SaveMonitorState); }
        public void LiveMonitorOSD(bool On, int Channel, string szCameraName, int MonitorNumber) { MasterPInvoke.CMaster__LiveMonitorOSD(m_oNativeHandle, On, Channel, szCameraName, MonitorNumber); }
        public bool IsV250AnalogUtilityRunning
        {
            get { return MasterPInvoke.CMaster__get_IsV250AnalogUtilityRunning(m_oNativeHandle); }
            set { MasterPInvoke.CMaster__put_IsV250AnalogUtilityRunning(m_oNativeHandle, value); }
        }
        public string WindowsVersion { get { return MasterPInvoke.CMaster__get_WindowsVersion(m_oNativeHandle); } }
        public int Ram { get { return MasterPInvoke.CMaster__get_Ram(m_oNativeHandle); } }
        public string CPUInfo { get { return MasterPInvoke.CMaster__get_CPUInfo(m_oNativeHandle); } }
        public string SerialNo { get { return MasterPInvoke.CMaster__get_SerialNo(m_oNativeHandle); } }
        public string ModelNo { get { return MasterPInvoke.CMaster__get_ModelNo(m_oNativeHandle); } }
        public void Reboot(bool ShutDown) { MasterPInvoke.CMaster__Reboot(m_oNativeHandle, ShutDown); }
        /// <summary>
        /// Async defaults to true. Pass false for the native refresh to receive a false flag.
        /// </summary>
        public void RefreshDrives(bool Async = true) { MasterPInvoke.CMaster__RefreshDrives(m_oNativeHandle, Async); }
        public void ResetWatchdog() { MasterPInvoke.CMaster__ResetWatchdog(m_oNativeHandle); }
        public void SetUserLoginEvent() { MasterPInvoke.CMaster__SetUserLoginEvent(m_oNativeHandle); }
        public void Shutdown(bool pbDisableWatchdog) { MasterPInvoke.CMaster__Shutdown(m_oNativeHandle, pbDisableWatchdog); }
        public void StopWatchdog() { MasterPInvoke.CMaster__StopWatchdog(m_oNativeHandle); }
        /// <summary>
        /// sErrorDesc is filled directly by the native call. Its content when the result is true
        /// depends on the native side.
        /// </summary>
        public bool TestServerPushSettings(string strPath, string strUserName, string strPassword, int Timeout, out string sErrorDesc)
        {
            return MasterPInvoke.CMaster__TestServerPushSettings(m_oNativeHandle, strPath, strUserName, strPassword, Timeout, out sErrorDesc);
        }
        public void TestWatchdog() { MasterPInvoke.CMaster__TestWatchdog(m_oNativeHandle); }
    }   
}
