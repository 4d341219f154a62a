namespace ZentaDex.Settings.Support
{
    /// <summary>
    /// VAMin = 100 leaves room below it; keep the values below 100 in order, since they are stored
    /// as numbers.
    /// </summary>
    public enum EnumScheduleType
    {
        VideoRecording,
        MotionAlarm,
        InputAlarm,
        AudioRecording,
        VAMin = 100
    }
    public enum EnumAudioRecordMode
    {
        Idle,
        Active,
        Alarmed,
    }
    public enum EnumDriveType
    {
        Local,
        VFSDest,
        Network,
        Removeable,
        Optical
    }
    public enum EnumScheduledStillShotsScheduleType
    {
        Daily,
        Weekly,
        Minutes,
    }
    public enum EnumAutoRestartPTZMode
    {
        /// <summary>
        /// Disabled is -1 so Pattern stays 0.
        /// </summary>
        Disabled = -1,
        Pattern,
        Preset,
        Tour
    }
    public enum EnumAlarmAudioNotifyType
    {
        None,
        SystemBeep,
        WaveFile,
    }
    public enum EnumChannelResolution
    {
        Disable,
        Full,
        FullQuad,
        Quad,
        QCIF,
        DCIF,
        Half1080P,
        Full1080P,
        Full720P,
        VGASize,
        QVGASize,
        HVGASize,
    }
    public enum EnumVideoCodecType
    {
        Unknown,
        MJPG,
        Zeus,
        MLJPEG,
        MPEG4,
        JPEG,
        JPEG2K,
        HIK264,
        H264,
        IPP264,
        MPEG2,
        H263
    }
    public enum EnumCOMParity
    {
        eNone,
        eEven,
        eOdd,
        eMark,
        eSpace,
    }
    public enum EnumCOMDataBits
    {
        e7DataBits,
        e8DataBits,
    }
    public enum EnumCOMStopBits
    {
        e1StopBits,
        e1_5StopBits,
        e2StopBits,
    }
    /// <summary>
    /// Bit flags: combine with |, for example North | East = 3.
    /// </summary>
    public enum EnumMotionVectorMask
    {
        North = 1,
        East = 2,
        South = 4,
        West = 8,
    }
    /// <summary>
    /// Starts at 1, so 0 is not a valid connection type.
    /// </summary>
    public enum EnumPOSConnectionType
    {
        Serial = 1,
        TCPServer = 2,
        UDPListener = 3,
    }
    public enum EnumPOSIgnoreTextField
    {
        Item,
        Code,
    }
    public enum EnumPOSFilterCompareType
    {
        None,
        LessThanEqualTo,
        EqualTo,
        GreaterThanEqualTo,
        Between,
    }
    public enum EnumPOSPurgeMethodType
    {
        MaxRecords,
        MaxDays,
        MatchVideo,
    }
    public enum EnumAudioVolumeType
    {
        Capture,
        Detection,
        Live,
    }
    public enum EnumAudioCompression
    {
        PCM,
        ADPCM,
        GSM610,
        MPEG,
        G722_32,
        G722_16,
    }   
    public enum EnumUserAuditCriteriaTimeSpan
    {
        Daily,
        Weekly,
        Monthly,
    }
    public enum EnumScheduledStillShotsImageSize
    {
        Original,
        Thumbnail,
        Small,
        Medium,
        Large,
    }
    public enum EnumDestinationType
    {
        Video,
        Audio,
        BackupVideo,
        BackupAudio,
        Export,
        ExportDefault,
        ExportSilentSend,
        ExportSnapshot,
        /// <summary>
        /// Deactivated is fixed at 10, leaving 8 and 9 unused; new values must not take 10.
        /// </summary>
        Deactivated = 10,
    }
    public enum EnumEmailNotificationType
    {
        Unknown,
        VideoLoss,
        MotionAlarm,
        POS,
        DIO,
        VPOS,
        VideoAnalytics,
        EmployeeExceptions,
        VPOSAlarmFlag,
        ScheduledStillShots,
    }
    public enum EnumEmailRecipientType
    {
        To,
        CC,
        BCC,
    }
    public enum EnumAnalyticsDisplayType
    {
        Never,
        Always,
        Alarmed,
    }
    /// <summary>
    /// The values skip numbers (1, 3, 9) and are not channel counts; Layout4Chan is 2, not 4.
    /// </summary>
    public enum EnumAnalogMultiplexerLayout
    {
        Layout1Chan = 0,
        Layout4Chan = 2,
        Layout6Chan = 4,
        Layout7Chan = 5,
        Layout8Chan = 6,
        Layout9Chan = 7,
        Layout10Chan = 8,
        Layout13Chan = 10,
        Layout16Chan = 11
    }
    public enum EnumAnalogMultiplexerOutputType
    {
        Unkown,
        CVBS,
        HDMI
    }
    /// <summary>
    /// Values are fixed module IDs, not a sequence; they are the keys used in VigilLicensing.
    /// </summary>
    public enum EnumLicenseModule
    {
        IPCameras = 9,
        AnalogCameras = 11,
        MediaDrives = 13,
        HybridCameras = 15,
        AlarmStation = 18,
        SubstreamMotionDetect = 20
    }
}
