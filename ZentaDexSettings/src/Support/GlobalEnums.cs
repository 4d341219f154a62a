/*
 * Defines the integer codes that settings use for schedules, record modes, drives, codecs, serial
 * ports, POS, audio, destinations, e-mail notifications, multiplexer layouts and license modules.
 * Many members are aliases sharing one value, so those names compare equal and hit the same switch
 * case. Enum.ToString for such a value may return any of its aliases. Numbering is implicit from 0
 * unless a member sets it, and explicit values leave gaps in places.
 */
namespace ZentaDex.Settings.Support
{
    /// <summary>
    /// The first four members take 0 to 3. VAMin jumps to 100, so AlarmZone and AlarmAlert both
    /// equal 100, and 4 to 99 are unnamed.
    /// </summary>
    public enum EnumScheduleType
    {
        VideoRecording,
        MotionAlarm,
        InputAlarm,
        AudioRecording,
        VAMin = 100,
        Record = VideoRecording,
        RecordSchedule = VideoRecording,
        DSP = VideoRecording,
        AlarmSchedule = MotionAlarm,
        AlarmRecording = MotionAlarm,
        DIOSchedule = InputAlarm,
        Audio = AudioRecording,
        AudioSchedule = AudioRecording,
        AlarmZone = VAMin,
        AlarmAlert = VAMin,
    }
    public enum EnumAudioRecordMode
    {
        Idle,
        Active,
        Alarmed,
        RECORD_MODE_CONTINUOUS = Idle,
        RECORD_MODE_MOTION = Active,
        RECORD_MODE_ALARM = Alarmed,
    }
    /// <summary>
    /// This is separate from the System.IO.DriveType used by VigilDiskDriveCaps, and the two number
    /// their members differently.
    /// </summary>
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
        RunDaily = Daily,
        RunWeekly = Weekly,
        RunInterval = Minutes,
        Min = Daily,
    }
    /// <summary>
    /// Disabled is -1, so implicit numbering restarts at 0: Pattern 0, Preset 1, Tour 2. A default
    /// value of this enum is therefore Pattern, not Disabled.
    /// </summary>
    public enum EnumAutoRestartPTZMode
    {
        Disabled = -1,
        Pattern,
        Preset,
        Tour,
        DISABLED = Disabled,
        NONE = Disabled,
        PATTERNS = Pattern,
        Patterns = Pattern,
        PRESETS = Preset,
        Presets = Preset,
        TOURS = Tour,
        Tours = Tour,
    }
    public enum EnumAlarmAudioNotifyType
    {
        None,
        SystemBeep,
        WaveFile,
        Off = None,
        SystemBeeps = SystemBeep,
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
        /// <summary>
        /// The explicit -1 and 12 sit outside the 0 to 11 used by Disable through HVGASize. Without
        /// the explicit 12, Network would follow -1 as 0 and collide with Disable.
        /// </summary>
        NotApplicable = -1,
        Network = 12,
        RESOLUTION_CIF = Quad,
        RESOLUTION_QCIF = QCIF,
    }
    /// <summary>
    /// Runs from Unknown at 0 to H263 at 11. AZTech shares 3 with MLJPEG, and Hardware shares 7
    /// with HIK264.
    /// </summary>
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
        H263,
        AZTech = MLJPEG,
        Hardware = HIK264,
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
    /// Values are powers of two so directions combine as bits, for example North | East = 3. With
    /// no Flags attribute, such a combination prints as "3".
    /// </summary>
    public enum EnumMotionVectorMask
    {
        North = 1,
        East = 2,
        South = 4,
        West = 8,
    }
    /// <summary>
    /// Numbering starts at 1, so 0, the value of an unset field, matches no member.
    /// </summary>
    public enum EnumPOSConnectionType
    {
        Serial = 1,
        TCPServer = 2,
        UDPListener = 3,
        SerialPort = Serial,
        POS_SERIAL = Serial,
        POS_TCP_SERVER = TCPServer,
        POS_UDP_SERVER = UDPListener,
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
        Records = MaxRecords,
        Days = MaxDays,
    }
    public enum EnumAudioVolumeType
    {
        Capture,
        Detection,
        Live,
        DETECTION_VOLUME = Detection,
        LIVE_VOLUME = Live,
    }
    public enum EnumAudioCompression
    {
        PCM,
        ADPCM,
        GSM610,
        MPEG,
        G722_32,
        G722_16,
        G711U = 6,
        G711A = 7,
        G726 = 8,
        Default = PCM,
        GSM6_10 = GSM610,
        G711uLaw = G711U,
    }   
    public enum EnumUserAuditCriteriaTimeSpan
    {
        Daily,
        Weekly,
        Monthly,
        Day = Daily,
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
        /// Set to 10, which leaves 8 and 9 unnamed. ExportDefaultOff and ExportDefaultOn alias
        /// Export (4) and ExportDefault (5).
        /// </summary>
        Deactivated = 10,
        Data = Video,
        Recordings = Audio,
        Backup = BackupVideo,
        ExportDisk = Export,
        ExportNetwork = ExportDefault,
        ExportUSB = ExportSilentSend,
        ExportDefaultOff = Export,
        ExportDefaultOn = ExportDefault,
        ExportSilent = ExportSilentSend,
    }
    /// <summary>
    /// Ten base codes run from Unknown at 0 to ScheduledStillShots at 9. Every later name aliases
    /// one of them; for example, VP_POS_PATTERN_NOTIFICATION is 3.
    /// </summary>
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
        Motion = MotionAlarm,
        VideoMotionAlarm = MotionAlarm,
        VP_MOTION_ALARM_NOTIFICATION = MotionAlarm,
        VP_VIDEOLOSS_NOTIFICATION = VideoLoss,
        POSData = POS,
        POSTransactionSetup = POS,
        VP_POS_PATTERN_NOTIFICATION = POS,
        DIOInput = DIO,
        DigitalInput = DIO,
        VP_DIGITAL_INPUT_NOTIFICATION = DIO,
        VPOSException = VPOS,
        VP_VPOS_EXCEPTION_NOTIFICATION = VPOS,
        AnalyticRule = VideoAnalytics,
        AlarmAlert = VideoAnalytics,
        VP_VIDEO_ANALYTICS_NOTIFICATION = VideoAnalytics,
        VP_EMPLOYEE_EXCEPTIONS = EmployeeExceptions,
        VP_VPOS_EVENT_FLAG = VPOSAlarmFlag,
        ScheduledStillShot = ScheduledStillShots,
        ScheduledStillshots = ScheduledStillShots,
        VP_SCHEDULED_STILL_COUNT = ScheduledStillShots,
    }
    public enum EnumEmailRecipientType
    {
        To,
        CC,
        BCC,
        Cc = CC,
        Bcc = BCC,
        RECIPIENT_TYPE_TO = To,
        RECIPIENT_TYPE_CC = CC,
        RECIPIENT_TYPE_BCC = BCC,
    }
    public enum EnumAnalyticsDisplayType
    {
        Never,
        Always,
        Alarmed,
    }
    /// <summary>
    /// The numbers are not contiguous: 1, 3 and 9 are unnamed, so casting those integers gives a
    /// value with no member. The Single, Quad and Multi_ names alias Layout members, and
    /// Layout7Chan has no alias.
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
        Layout16Chan = 11,
        Single = Layout1Chan,
        Quad = Layout4Chan,
        Multi_6 = Layout6Chan,
        Multi_8 = Layout8Chan,
        Multi_9 = Layout9Chan,
        Multi_10 = Layout10Chan,
        Multi_13 = Layout13Chan,
        Multi_16 = Layout16Chan,
    }
    public enum EnumAnalogMultiplexerOutputType
    {
        Unkown,
        CVBS,
        HDMI
    }
    /// <summary>
    /// Codes are explicit: 9, 11, 13, 15, 18 and 20. Instances shares 13 with MediaDrives, so both
    /// names key the same VigilLicensing entry.
    /// </summary>
    public enum EnumLicenseModule
    {
        IPCameras = 9,
        AnalogCameras = 11,
        MediaDrives = 13,
        HybridCameras = 15,
        AlarmStation = 18,
        SubstreamMotionDetect = 20,
        ipcamera = IPCameras,
        analogcamera = AnalogCameras,
        camera = HybridCameras,
        alarmstation = AlarmStation,
        Instances = MediaDrives,
    }
    /// <summary>
    /// Settings-side names of camera type codes; each value is its code in ATLIPCAMERALib.EnumIPCameraType.
    /// </summary>
    public enum EnumIPCameraType
    {
        CSD = 73, // ipCpro
    }
}
