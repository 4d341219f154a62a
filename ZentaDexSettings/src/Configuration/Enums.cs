/*
 * Named integer choices used by the settings model, covering video, audio, serial ports, drives,
 * destinations, schedules, e-mail, point-of-sale input, still shots and channel resolution.
 * Members with explicit numbers keep their integer value whatever their declaration order. The few
 * enums without explicit numbers count members from zero in declaration order, so inserting a
 * member there shifts every later value. EnumChannelResolution is the one the shown code branches
 * on, in Hardware's bitrate and resolution-list methods.
 */
namespace ZentaDex.Settings.Configuration
{
    public enum EnumAnalyticsDisplayType
    {
        Never = 0,
        Always = 1,
        Alarmed = 2,
    }
    public enum EnumVideoCodecType
    {
        Unknown = 0,
        MJPG = 1,
        Zeus = 2,
        MLJPEG = 3,
        MPEG4 = 4,
        JPEG = 5,
        JPEG2K = 6,
        HIK264 = 7,
        H264 = 8,
        IPP264 = 9,
        MPEG2 = 10,
        H263 = 11,
    }
    public enum EnumAudioCompression
    {
        PCM = 0,
        ADPCM = 1,
        GSM610 = 2,
        MPEG = 3,
        G722_32 = 4,
        G722_16 = 5,
    }
    public enum EnumAudioRecordMode
    {
        Idle = 0,
        Active = 1,
        Alarmed = 2,
    }
    public enum EnumAutoRestartPTZMode
    {
        /// <summary>
        /// Disabled is -1 so that 0 stays Pattern; a default-initialized value of this type is
        /// therefore Pattern, not Disabled.
        /// </summary>
        Disabled = -1,
        Pattern = 0,
        Preset = 1,
        Tour = 2,
    }
    /// <summary>
    /// This enum and the two after it have no explicit numbers, so e7DataBits is 0 and e8DataBits
    /// is 1: the integer value is a position, not the bit count.
    /// </summary>
    public enum EnumCOMDataBits
    {
        e7DataBits,
        e8DataBits
    }
    public enum EnumCOMParity
    {
        eNone,
        eEven,
        eOdd,
        eMark,
        eSpace
    }
    public enum EnumCOMStopBits
    {
        e1StopBits,
        e1_5StopBits,
        e2StopBits
    }
    public enum EnumDriveType
    {
        Local = 0,
        VFSDest = 1,
        Network = 2,
        Removeable = 3,
        Optical = 4,
    }
    public enum EnumDestinationType
    {
        Video = 0,
        Audio = 1,
        BackupVideo = 2,
        BackupAudio = 3,
        Export = 4,
        ExportDefault = 5,
        ExportSilentSend = 6,
        ExportSnapshot = 7,
        /// <summary>
        /// Deactivated is 10, not 8, so the values are not contiguous and a range check of 0 to 7
        /// excludes it.
        /// </summary>
        Deactivated = 10,
    }
    public enum EnumUserAuditCriteriaTimeSpan
    {
        Daily = 0,
        Weekly = 1,
        Monthly = 2,
    }
    public enum EnumScheduleType
    {
        VideoRecording = 0,
        MotionAlarm = 1,
        InputAlarm = 2,
        AudioRecording = 3,
        VAMin = 100,
    }
    public enum EnumEmailNotificationType
    {
        Unknown = 0,
        VideoLoss = 1,
        MotionAlarm = 2,
        POS = 3,
        DIO = 4,
        VPOS = 5,
        VideoAnalytics = 6,
        EmployeeExceptions = 7,
        VPOSAlarmFlag = 8,
        ScheduledStillShots = 9
    }
    public enum EnumEmailRecipientType
    {
        To = 0,
        CC = 1,
        BCC = 2,
    }
    /// <summary>
    /// Numbering starts at 1, so the enum's default value 0 is not a named member.
    /// </summary>
    public enum EnumPOSConnectionType
    {
        Serial = 1,
        TCPServer = 2,
        UDPListener = 3,
    }
    public enum EnumPOSIgnoreTextField
    {
        Item = 0,
        Code = 1,
    }

    public enum EnumPOSPurgeMethodType
    {
        MaxRecords = 0,
        MaxDays = 1,
        MatchVideo = 2,
    }
    public enum EnumPOSFilterCompareType
    {
        None = 0,
        LessThanEqualTo = 1,
        EqualTo = 2,
        GreaterThanEqualTo = 3,
        Between = 4
    }
    public enum EnumAlarmAudioNotifyType
    {
        None,
        SystemBeep,
        WaveFile
    }

    public enum EnumScheduledStillShotsImageSize
    {
        Original = 0,
        Thumbnail = 1,
        Small = 2,
        Medium = 3,
        Large = 4,
    }
    public enum EnumScheduledStillShotsScheduleType
    {
        Daily = 0,
        Weekly = 1,
        Minutes = 2,
    }
    /// <summary>
    /// Disable makes Hardware.HikBitRate and HikSubBitRate return 0, and the resolution factors in
    /// those methods are keyed on these members.
    /// </summary>
    public enum EnumChannelResolution
    {
        Disable = 0,    //Off: Recording is OFF
        Full = 1,       //704x480(NTSC) 704x576(PAL)
        FullQuad = 2,   //704x240(NTSC) 704x288(PAL)
        Quad = 3,       //352x240(NTSC) 352x288(PAL)
        QCIF = 4,       //176x120(NTSC) 176x144(PAL)
        DCIF = 5,       //528x320(NTSC) 528x384(PAL)
        Half1080P = 6,  //960x540
        Full1080P = 7,  //1920x1080
        Full720P = 8,   //1280x720
        VGASize = 9,    //640x480
        QVGASize = 10,  //320x240
        HVGASize = 11,  //656x496
    }
}
