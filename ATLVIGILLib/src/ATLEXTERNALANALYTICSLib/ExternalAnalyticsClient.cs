/*
 * Exposes one native external-analytics client as a managed object. Settings such as camera
 * number, ports, credentials, collection flags and device type are properties, and each get or set
 * calls a native getter or putter. The methods forward rule mapping, the event listener, the video
 * player and status queries. Nothing is cached on the managed side, so every read returns whatever
 * the native object currently holds. The static import of ExternalAnalyticsClientPInvoke lets each
 * member call its entry point by bare name.
 */
using Vigil.PInvoke;
using Vigil.PInvoke.Common;
using Variant = Vigil.PInvoke.Common.Variant;
using static ATLEXTERNALANALYTICSLib.ExternalAnalyticsClientPInvoke;

namespace ATLEXTERNALANALYTICSLib {
    /// <summary>
    /// Wraps one native external-analytics client; every member forwards to it.
    /// </summary>
    public class ExternalAnalyticsClient : AbstractNativeObjectWrapper, IExternalAnalyticsClient {
        /// <summary>
        /// Hands the native create and delete functions to the base wrapper, which supplies
        /// m_oNativeHandle to every member below.
        /// </summary>
        public ExternalAnalyticsClient()
            : base(CExternalAnalyticsClient__new, CExternalAnalyticsClient__delete) { }

        public int VigilCameraNumber { get => CExternalAnalyticsClient__get_VigilCameraNumber(m_oNativeHandle); set => CExternalAnalyticsClient__put_VigilCameraNumber(m_oNativeHandle, value); }
        public int HTTPPort { get => CExternalAnalyticsClient__get_HTTPPort(m_oNativeHandle); set => CExternalAnalyticsClient__put_HTTPPort(m_oNativeHandle, value); }
        public bool UseHTTPS { get => CExternalAnalyticsClient__get_UseHTTPS(m_oNativeHandle); set => CExternalAnalyticsClient__put_UseHTTPS(m_oNativeHandle, value); }
        public int HTTPSPort { get => CExternalAnalyticsClient__get_HTTPSPort(m_oNativeHandle); set => CExternalAnalyticsClient__put_HTTPSPort(m_oNativeHandle, value); }
        public string Username { get => CExternalAnalyticsClient__get_Username(m_oNativeHandle); set => CExternalAnalyticsClient__put_Username(m_oNativeHandle, value); }
        public string Password { get => CExternalAnalyticsClient__get_Password(m_oNativeHandle); set => CExternalAnalyticsClient__put_Password(m_oNativeHandle, value); }
        public bool CollectCounters { get => CExternalAnalyticsClient__get_CollectCounters(m_oNativeHandle); set => CExternalAnalyticsClient__put_CollectCounters(m_oNativeHandle, value); }
        public bool CollectStatistics { get => CExternalAnalyticsClient__get_CollectStatistics(m_oNativeHandle); set => CExternalAnalyticsClient__put_CollectStatistics(m_oNativeHandle, value); }
        public bool CollectedDataIsPrivate { get => CExternalAnalyticsClient__get_CollectedDataIsPrivate(m_oNativeHandle); set => CExternalAnalyticsClient__put_CollectedDataIsPrivate(m_oNativeHandle, value); }
        public bool DiagnosticMode { get => CExternalAnalyticsClient__get_DiagnosticMode(m_oNativeHandle); set => CExternalAnalyticsClient__put_DiagnosticMode(m_oNativeHandle, value); }
        public string DataURL { get => CExternalAnalyticsClient__get_DataURL(m_oNativeHandle); set => CExternalAnalyticsClient__put_DataURL(m_oNativeHandle, value); }
        public bool DisplayCountersInVigil { get => CExternalAnalyticsClient__get_DisplayCountersInVigil(m_oNativeHandle); set => CExternalAnalyticsClient__put_DisplayCountersInVigil(m_oNativeHandle, value); }
        /// <summary>
        /// The native side stores the device type as an int; the getter casts it back to the enum
        /// without checking that it names a defined member.
        /// </summary>
        public eAnalyticsDeviceType DeviceType { get => (eAnalyticsDeviceType)CExternalAnalyticsClient__get_DeviceType(m_oNativeHandle); set => CExternalAnalyticsClient__put_DeviceType(m_oNativeHandle, (int)value); }
        public int AlarmEventSendDelay { get => CExternalAnalyticsClient__get_AlarmEventSendDelay(m_oNativeHandle); set => CExternalAnalyticsClient__put_AlarmEventSendDelay(m_oNativeHandle, value); }
        public bool UseUserSettings { get => CExternalAnalyticsClient__get_UseUserSettings(m_oNativeHandle); set => CExternalAnalyticsClient__put_UseUserSettings(m_oNativeHandle, value); }

        /// <summary>
        /// Each call sends one rule ID, its name and the Silent flag; the wrapper keeps no list of
        /// the mappings.
        /// </summary>
        public void AddRuleMapping(int VigilRuleID, string RuleName, bool Silent) => CExternalAnalyticsClient__AddRuleMapping(m_oNativeHandle, VigilRuleID, RuleName, Silent);
        /// <summary>
        /// NotificationHwnd is taken as an int, while StartVideoPlayer takes its window as an
        /// IntPtr.
        /// </summary>
        public void StartEventListener(int ClientID, int NotificationHwnd) => CExternalAnalyticsClient__StartEventListener(m_oNativeHandle, ClientID, NotificationHwnd);
        public void StopEventListener() => CExternalAnalyticsClient__StopEventListener(m_oNativeHandle);
        public string GetNotificationData() => CExternalAnalyticsClient__GetNotificationData(m_oNativeHandle);
        public bool IsEventListenerRunning() => CExternalAnalyticsClient__IsEventListenerRunning(m_oNativeHandle);
        public bool IsReceivingEvents() => CExternalAnalyticsClient__IsReceivingEvents(m_oNativeHandle);
        /// <summary>
        /// Returns true whenever the native call yields any string, even an empty one, and false
        /// only on null. For example, "" gives true with Rules set to "".
        /// </summary>
        public bool GetRules(out string Rules) {
            Rules = CExternalAnalyticsClient__GetRules(m_oNativeHandle);
            return Rules != null;
        }
        /// <summary>
        /// The device type is sent as its int value, the same form the DeviceType setter uses.
        /// </summary>
        public void Initialize(eAnalyticsDeviceType Type) => CExternalAnalyticsClient__Initialize(m_oNativeHandle, (int)Type);
        public void StartVideoPlayer(IntPtr wndVideo) => CExternalAnalyticsClient__StartVideoPlayer(m_oNativeHandle, wndVideo);
        public void StopVideoPlayer() => CExternalAnalyticsClient__StopVideoPlayer(m_oNativeHandle);
        public bool IsRecoveringCounterData() => CExternalAnalyticsClient__IsRecoveringCounterData(m_oNativeHandle);
        public bool IsOnboardLicenced() => CExternalAnalyticsClient__IsOnboardLicenced(m_oNativeHandle);
    }
}
