/*
 * Describes what one IP camera type offers: flags for which fields and features are enabled, the
 * protocols it supports, its stream types keyed by integer, and the starting values for a new
 * camera of this type. Two nested classes hold a single stream type and the default settings.
 * Plain settable properties carry all the data, so ZentaDexCaps.ToJson and FromJson move it
 * unchanged, except for the computed stream flags.
 */
using System;
using System.Collections.Generic;


namespace ZentaDex.Settings.Capabilities
{
    public class VigilIPCameraCaps
    {
        /// <summary>
        /// IsJPEG and IsH264Ex are computed from Name with case-insensitive substring tests, so
        /// they always follow Name. Having only getters, they are written to JSON but ignored when
        /// it is read back.
        /// </summary>
        public class VigilStreamType
        {
            public int TypeID { get; set; }
            public bool SupportsRTSP { get; set; }
            public string Name { get; set; } = "";
            public string DisplayName { get; set; } = "";
            /// <summary>
            /// "MJPEG" and "jpeg" both give true; a new instance gives false because Name starts
            /// empty.
            /// </summary>
            public bool IsJPEG { get { return (Name.ToLower().Contains("jpeg")); } }
            /// <summary>
            /// The two substrings may appear anywhere in Name: "H264Ex" and "h264 ex" give true,
            /// while a plain "H264" gives false.
            /// </summary>
            public bool IsH264Ex { get { return ((Name.ToLower().Contains("h264")) && (Name.ToLower().Contains("ex"))); } }
        }

        public class VigilIPCameraDefaultSettings
        {
            public string DefaultUserName { get; set; } = "";
            public string DefaultPassword { get; set; } = "";
            public int DataPort { get; set; }
            public int RTSPPort { get; set; }
            public int CameraNumber { get; set; }
            public int DefaultTimeout { get; set; }
            public bool DIO { get; set; }
            public bool CameraControl { get; set; }
            public bool Audio { get; set; }
            public bool AudioTalk { get; set; }
            public bool SubStream { get; set; }
            public bool FastDecompress { get; set; }
            public bool Recompress { get; set; }
            public bool VerifyURL { get; set; }
            public bool RTSPOverTCP { get; set; }
        }

        public int TypeID { get; set; }
        public string Name { get; set; } = "";
        public string DisplayName { get; set; } = "";
        public string WebCaption { get; set; } = "";
        public string URLCaption { get; set; } = "";
        public bool URLEnabled { get; set; }
        public bool CmdURLEnabled { get; set; }
        public bool CmdWebEnabled { get; set; }
        public bool TimeoutEnabled { get; set; }
        public bool StreamTypeEnabled { get; set; }
        public bool RecompressEnabled { get; set; }
        public bool FastDecompressEnabled { get; set; }
        public bool PasswordEnabled { get; set; }
        public bool AddressEnabled { get; set; }
        public bool ChannelEnabled { get; set; }
        public bool DIOEnabled { get; set; }
        public bool AudioEnabled { get; set; }
        public bool CameraControlEnabled { get; set; }
        public bool AudioTalkEnabled { get; set; }
        public bool SubStreamEnabled { get; set; }
        public bool IsJPEG { get; set; }
        public bool IsMPEG4 { get; set; }
        public bool SupportHTTP { get; set; }
        public bool SupportRTSP { get; set; }
        public bool SupportAudioRTSP { get; set; }
        public bool SupportWebInterface { get; set; }
        public Dictionary<int, VigilStreamType> StreamTypes { get; set; } = new Dictionary<int, VigilStreamType>();
        /// <summary>
        /// Both collections are created up front, so a new instance never has a null
        /// DefaultSettings or StreamTypes. JSON that holds an explicit null for either one replaces
        /// it with null.
        /// </summary>
        public VigilIPCameraDefaultSettings DefaultSettings { get; set; } = new VigilIPCameraDefaultSettings();
        public int AudioType { get; set; }
        public int AudioTalkType { get; set; }
        public int CameraControlType { get; set; }
        public int DIODeviceType { get; set; }
        public bool SupportsDetectCameras { get; set; }

        // Analytics:
        public int AnalyticsDeviceType { get; set; }				    // ID of what analytic device type this IP camera device uses
        public bool SupportsOnboardAnalytics { get; set; }			    // Whether this IP camera type supports onboard analytics

        /// <summary>
        /// Any code that formats the object as text shows DisplayName, which is empty until set.
        /// </summary>
        public override string ToString()
        {
            return (DisplayName);
        }
    }
}
